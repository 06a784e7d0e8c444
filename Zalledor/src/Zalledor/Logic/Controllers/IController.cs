namespace Zalledor.Logic.Controllers
{
    /// <summary>
    /// A controller of the program's API: exported by MEF as IController, found by the URL of its
    /// ControllerUrl attribute; each public method is an action at "{url}/{method name}".
    /// </summary>
    public interface IController
    {
    }
}
