namespace Zalledor.UI.Dialogs.Interfaces
{
    /// <summary>
    /// A managed standard dialog of a data type, exported with <see cref="StandardDialogExportAttribute"/>.
    /// </summary>
    public interface IStandardDialog
    {
    }
}
