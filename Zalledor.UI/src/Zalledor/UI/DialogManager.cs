using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Components;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;

namespace Zalledor.UI
{
    /// <summary>
    /// Opens dialogs by name, the way the old core did. A name is served by the managed dialog
    /// exported under it (<see cref="LegacyModeExportAttribute"/>) in the app's exports; the old
    /// core's own dialogs are not here, so a name no managed dialog serves gets a message that
    /// the dialog is not available. The exports are those of the catalog the app composes
    /// (<see cref="ApplicationComponentManager"/>).
    /// </summary>
    public static class DialogManager
    {
        public static ObjectDetailsDialogProvider DefaultObjectDetailsDialogProvider { get; } = new ObjectDetailsDialogProvider();

        /// <summary>
        /// Runs the dialog of the name with its main parameter; true when it ran and succeeded.
        /// </summary>
        public static bool ShowDialog(string name, string mainParam = null)
        {
            var dialog = FindDialog(name);
            if (dialog == null)
            {
                ShowNotAvailable(name);
                return false;
            }

            return dialog.Execute(new LegacyModeParams(mainParam));
        }
        /// <summary>
        /// Opens the dialog of the name; a managed dialog decides itself how it is shown.
        /// </summary>
        public static void Show(string name) => ShowDialog(name);

        /// <summary>
        /// Opens the dialog of a record. Record dialogs are dialogs of the old core.
        /// </summary>
        public static void ShowRecordDialog(eDataType dataType, int id) => ShowNotAvailable(dataType.ToString());

        internal static ILegacyModeDialog FindDialog(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            return ApplicationComponentManager.GetExports<ILegacyModeDialog>(name).FirstOrDefault()?.CreateInstance();
        }
        internal static void ShowNotAvailable(string name)
        {
            AllarenUIManager.ShowMessage(null, DataStateType.Warning, $"The dialog \"{name}\" is not available.", Names.Warning);
        }

        /// <summary>
        /// Runs a dialog that gives a value back (a text, a chosen object...).
        /// </summary>
        public class ObjectDetailsDialogProvider
        {
            /// <summary>
            /// The value the dialog gave, or null when it was cancelled or is not available.
            /// </summary>
            public object ShowDialog(string name, string mainParam, IDictionary<string, string> prms)
            {
                var dialog = FindDialog(name);
                if (dialog == null)
                {
                    ShowNotAvailable(name);
                    return null;
                }

                var parameters = new LegacyModeParams(mainParam, prms);
                return dialog.Execute(parameters) ? parameters.Result : null;
            }
        }
    }
}
