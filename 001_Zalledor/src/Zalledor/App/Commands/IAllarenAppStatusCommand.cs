using FenraNix.UI.Components;

namespace Zalledor.App.Commands
{
    /// <summary>
    /// Lets a command be asked to refresh its state.
    /// </summary>
    public interface IAllarenAppCommandWithAutoRefresh
    {
        void Refresh();
    }
    interface IAllarenAppStatusCommand
    {
        void ShowMessage(DataStateType type, string messge);
    }
}
