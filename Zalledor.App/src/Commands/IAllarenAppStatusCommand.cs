/*
 * Declares one method that shows a message tagged with a DataStateType.
 */
using FenraNix.UI.Components;

namespace Zalledor.App.Commands
{
    interface IAllarenAppStatusCommand
    {
        void ShowMessage(DataStateType type, string messge);
    }
}
