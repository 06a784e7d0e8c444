/*
 * Lets a form pick a payroll plugin type. PluginComponenetHelper.GetPlugins returns a list of
 * every IPluginPayrollComponent export from the application component manager.
 * PluginComponenetFormView shows a PluginTypeName field whose editor command opens
 * PluginComponenetListView as a dialog and copies the chosen row's TypeName back. The command is
 * hidden whenever IsEditable is false.
 */
using System.ComponentModel;
using Zalledor.Services;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.Helpers;
using Allaren.ViewModels.Common.Controllers;
using System.Collections.Generic;
using System.Linq;
using FenraNix.ComponentModel.Composition;
using Allaren.Providers;

namespace Allaren.Helpers
{
    public static class PluginComponenetHelper
    {
        public static List<ExportComponent<IPluginPayrollComponent>> GetPlugins()
        {
            return Zalledor.ApplicationComponentManager
                .GetExports<IPluginPayrollComponent>()
                .ToList();
        }
    }

    public class PluginComponenetFormView : BaseViewModel
    {
        public PluginComponenetFormView()
        {
            
        }

        public bool IsEditable { get; set; }

        [UILayout(27, ColumnSizeMode = SizeMode.AutoSize)]
        [UILabel(Show = false)]
        public string PluginTypeName { get; set; }
        /// <summary>
        /// The field is never directly writable, so the name changes only through SelectAction.
        /// </summary>
        public bool PluginTypeNameCanWrite => false;

        [UICommand(nameof(PluginTypeName), section: UICommandSection.Editor, order: 32)]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.FolderOpen))]
        [DisplayName("Słownik")]
        public void SelectAction()
        {
            PluginComponenetListView viewModel = new PluginComponenetListView();

            bool? result = AllarenUIManager.ShowViewDialog(viewModel);

            // Only a dialog result of true applies the choice; if no row was focused, null is
            // written to PluginTypeName.
            if (result.HasValue && result.Value)
                this.SetValue(() => PluginTypeName, v => PluginTypeName = v, viewModel.SelectedItem?.TypeName);
        }

        public IUICommandStatus CanSelectAction()
        {
            if (IsEditable)
                return UICommandStatus.Available;
            else
                return UICommandStatus.UnavailableHidden;
        }

    }
}
