namespace FenraNix.UI.Design.ViewModels
{
    /// <summary>
    /// The visual model of a window. The view engine fills it in.
    /// </summary>
    public class UIWindowModel
    {
    }
}
