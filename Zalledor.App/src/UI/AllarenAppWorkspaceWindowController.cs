/*
 * Provides commands for workspace windows. Only document windows get a command provider, whose
 * contract names come from the content's contract type and a variant id. The variant id used last
 * is kept so that a later change forces the commands to be rebuilt. When the content hosts a
 * native view container, each native command becomes a set of delegate methods named after its
 * position: execute, status, icon, caption, and checked for check-type commands. Each command's
 * group is either an existing group matched by caption or a group created on first use.
 */
using System;
using System.Linq;
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Controls;
using Zalledor.UI.Views.Native;
using FenraNix.Reports.UI;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.WinForms.Controls.Views;
using ELMEVEX.App.Windows;

namespace Zalledor.App.UI
{
    internal class AllarenAppWorkspaceWindowController : AppCommandController
    {
        /// <summary>
        /// Variant id used by the most recent GetCommandProvider call; NeedRebuildCommands compares
        /// the current one against it.
        /// </summary>
        private string _lastVariantId;

        private AllarenAppWorkspaceWindowVM WindowModel => (AllarenAppWorkspaceWindowVM)base.WindowModel;

        public AllarenAppWorkspaceWindowController(AllarenAppWorkspaceWindowVM model) : base(model)
        {
        }

        protected override void OnMenuAttachedCore()
        {
            base.OnMenuAttachedCore();
        }

        protected override AllarenAppCommandProvider GetCommandProvider()
        {
            // Non-document windows get no command provider.
            if (WindowModel.Identity.Definition.WindowType != AppWindowType.Document)
                return null;

            var contractType = GetContractType(WindowModel.Content);
            var variantId = GetContractVariantId(WindowModel.Identity.Definition, WindowModel.Content);

            _lastVariantId = variantId;
            return new AllarenAppCommandProvider(AllarenAppElementExportAttribute.GetContractNames(contractType, variantId).ToArray());
        }

        protected override bool NeedRebuildCommands()
        {
            // String inequality treats two nulls as equal, so only a real change of variant, such
            // as a different report view, triggers a rebuild here.
            if (_lastVariantId != GetContractVariantId(WindowModel.Identity.Definition, WindowModel.Content))
                return true;
            return base.NeedRebuildCommands();
        }

        private static Type GetContractType(object content)
        {
            // A DynamicView maps to its view model type, or to null when it has no ViewContext;
            // other content maps to its runtime type.
            var contractType = content switch
            {
                NativeViewContainer => typeof(NativeViewContainer),
                DynamicView dynamicView => dynamicView.ViewContext?.ViewModel.GetType(),
                _ => content.GetType()
            };
            // Report page controls share the contracts registered for ReportPage.
            if (contractType == typeof(ReportPageControl))
                contractType = typeof(ReportPage);

            return contractType;
        }

        private static string GetContractVariantId(IAppWindowDefinition definition, object content)
        {
            var t = definition.VariantId;

            // The definition's variant id wins; only when it is null and the content is a report
            // component with a context is one derived from the unit manager's type and the view
            // name. Otherwise the result stays null.
            if (t == null)
            {
                var reportContext = content is ReportComponent r ? r.Context : null;
                if (reportContext != null)
                {
                    var unitManager = ListReportManager.GetUnitManager(reportContext);
                    var reportName = reportContext.ViewName;

                    t = ListReportManager.GetCommandContractName(unitManager.Manager.GetType(), reportName);
                }
            }

            return t;
        }

        protected override void BuildTypeDescriptor(TypeDescriptorBuilder builder)
        {
            base.BuildTypeDescriptor(builder);

            // Native commands are read only from the first control of a top container, after the
            // base descriptors are built.
            if (WindowModel.Content is NativeViewTopContainer scn && scn.Controls.Count > 0 && scn.Controls[0] is NativeViewContainer nvc)
            {
                if (nvc.CommandInfoCollection?.Count > 0)
                    AddNativeCommand(builder, nvc.CommandInfoCollection);
            }
        }

        private void AddNativeCommand(TypeDescriptorBuilder builder, NativeCommandInfoCollection commandInfoCollection)
        {
            // Existing groups are keyed by caption; DistinctBy keeps the first of any duplicate
            // captions so ToDictionary cannot throw.
            var groups = Groups.Where(x => !string.IsNullOrEmpty(x.Caption)).DistinctBy(x => x.Caption).ToDictionary(x => x.Caption);
            // Captions of groups created in this pass, so each new group property is added only
            // once.
            var definedGroupNames = new System.Collections.Generic.HashSet<string>();

            for (var index = 0; index < commandInfoCollection.Count; index++)
            {
                var command = commandInfoCollection[index];

                // For index 2 the members are "NC2", "NC2_Icon", "NC2_Display", "NC2_Status" and
                // "NC2Checked"; the checked name has no underscore.
                var commandName = $"NC{index}";
                var iconPropertyName = $"{commandName}_Icon";
                var displayPropertyName = $"{commandName}_Display";
                var statusPropertyName = $"{commandName}_Status";
                var checkedPropertyName = $"{commandName}Checked";

                var attributes = new System.Collections.Generic.List<Attribute>
                {
                    new UICommandAttribute(UICommandSection.None, UIKey.None, index * 100)
                    {
                        StatusMethod = statusPropertyName,
                        IconMethod = iconPropertyName,
                        DisplayNameMethod = displayPropertyName
                    }
                };

                if (!string.IsNullOrEmpty(command.GroupName))
                {
                    // A known caption maps to the existing group's id in the form "G" plus the
                    // Guid without dashes.
                    var group = groups.TryGetValueDefault(command.GroupName);
                    if (group != null)
                        attributes.Add(new UIGroupAttribute("G" + group.Id.ToString("N")));
                    else if (!string.IsNullOrEmpty(command.GroupName))
                    {
                        if (definedGroupNames.Add(command.GroupName))
                        {
                            // A new group is nested under the existing group whose caption equals
                            // the page name, or under no parent if none matches.
                            var container = groups.TryGetValueDefault(command.PageName);
                            var containerId = container != null ? "G" + container.Id.ToString("N") : null;

                            AddCommandGroup(builder, command.GroupName, command.GroupName, 10, containerId);
                        }

                        attributes.Add(new UIGroupAttribute(command.GroupName));
                    }
                }

                // The collection is refreshed before and after running, so the command sees
                // current state and status queries afterwards do too.
                var method = DelegateMethodDescriptor.Create(commandName, new Action(() =>
                {
                    commandInfoCollection.Refresh();
                    command.Execute();
                    commandInfoCollection.Refresh();
                }), attributes.ToArray());
                builder.Methods.Add(method);

                // Status, icon and caption are read from the command on every query rather than
                // captured once.
                method = DelegateMethodDescriptor.Create(statusPropertyName, new Func<IUICommandStatus>(() =>  command.Status));
                builder.Methods.Add(method);

                method = DelegateMethodDescriptor.Create(iconPropertyName, new Func<object>(() =>  command.Image));
                builder.Methods.Add(method);

                method = DelegateMethodDescriptor.Create(displayPropertyName, new Func<string>(() => command.Caption));
                builder.Methods.Add(method);
                
                if (command.IsCheckedType)
                {
                    // Any value other than true reads as unchecked.
                    method = DelegateMethodDescriptor.Create(checkedPropertyName, new Func<bool>(() => command.IsChecked == true));
                    builder.Methods.Add(method);
                }
            }
        }

        private void AddCommandGroup(TypeDescriptorBuilder builder, string groupName, string groupCaption, int order, string parentGroupName)
        {
            // The group is declared as a string property returning its caption; order 10 from
            // AddNativeCommand becomes 1000 here.
            var property = DelegatePropertyDescriptor.Create<AppCommandController, string>(groupName, x => groupCaption, attributes: new Attribute[]
            {
                new UIOrderAttribute(order * 100),
                new UIGroupAttribute(parentGroupName, true),
                new UICommandSectionAttribute(UICommandSection.File)
            });

            builder.Properties.Add(property);
        }
    }
}
