namespace Zalledor.App.Commands
{
    /// <summary>
    /// A command of the app (AllarenAppCommand and the interfaces that extend it).
    /// </summary>
    public interface IAllarenAppCommand
    {
    }
}
