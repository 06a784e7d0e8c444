/*
 * Dialog that lists the available payroll plugins for selection. The constructor builds Items once
 * from PluginComponenetHelper.GetPlugins, pairing each export's display name with its
 * ValueTypeFullName. The focused row is bound to SelectedItem, which PluginComponenetFormView
 * reads after the dialog closes.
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
    [UIWindow(UIWindowType.Dialog)]
    [UIWindowLayout(MinWidth = 700, MinHeight = 500)]
    public class PluginComponenetListView : BaseViewModel
    {
        public PluginComponenetListView()
        {
            List<ExportComponent<IPluginPayrollComponent>> externList = PluginComponenetHelper.GetPlugins();
            Items = new List<PluginComponenetItemView>();
            foreach(ExportComponent<IPluginPayrollComponent> el in externList)
            {
                var services = el.Instance?.GetType()?.GetCustomAttributesData();
                // The attribute is matched by its simple type name, so any attribute class with
                // that name counts; with no such attribute or a null Instance, name stays null and
                // the row is still added.
                var service = services?.Where(a => (a.AttributeType.Name == "PayrollComponentExportAttribute"))?.FirstOrDefault();
                // The name is the attribute's first constructor argument; First throws if the
                // attribute was applied with no constructor arguments.
                string name = service?.ConstructorArguments.First().Value?.ToString();
                Items.Add(new PluginComponenetItemView
                {
                    Name = name,
                    TypeName = el.ValueTypeFullName,
                });
            }
        }

        [UILayout(71)]
        [UIList(EnterCommand = nameof(Ok), FocusedItemProperty = nameof(SelectedItem), Editable = false, ReadOnly = true)]
        public List<PluginComponenetItemView> Items { get; set; }

        public PluginComponenetItemView SelectedItem { get; set; }

        public void Ok()
        {
        }

        public override string ToString()
        {
            return "Pluginy z wyliczeniem dla składników";
        }
    }
}
