namespace Zalledor.UI.Dialogs.Interfaces.LegacyMode
{
    /// <summary>
    /// A managed dialog opened by name, the way the old core opened its dialogs; exported with
    /// <see cref="LegacyModeExportAttribute"/>.
    /// </summary>
    public interface ILegacyModeDialog
    {
        bool Execute(LegacyModeParams prms);
    }
}
