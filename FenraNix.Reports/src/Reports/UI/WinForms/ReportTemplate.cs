/*
 * Builds the control for a list property shown as a report. It creates a
 * ReportComponentForListReportView configured from the property's list attribute and exposes it
 * through a property descriptor. It then adds a placeholder control as a partial and binds the
 * view model's View to the host property. When the attribute names focused or selected properties,
 * their values are bound and list changes are written back to the host. The enter, add and delete
 * commands it names are looked up among the view's controllers and bound as actions.
 */
using System.Linq;
using FenraNix.Reports.UI.ViewModels;
using FenraNix.Reports.UI.Attributes;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Views;

namespace FenraNix.Reports.UI.WinForms
{
    public class ReportTemplate : IUITemplateResolver
    {
        public UIViewControl CreateControl(UIViewBuilder context, IPropertyDescriptor baseProperty)
        {
            // This is null when the property has no list attribute, and then all the optional
            // bindings below are skipped.
            var listAttribute = baseProperty.Attributes.OfType<UIListAttribute>().FirstOrDefault();
            // When the attribute is missing or is not the report subclass, records use keys as
            // values and filters stay hidden.
            var viewModel = new ReportComponentForListReportView
            {
                                                                                                     UseKeyAsRecordValue = ((listAttribute as UIListReportAttribute)?.KeyAsRowValue ?? true),
                                                                                                     IsFilersVisible = ((listAttribute as UIListReportAttribute)?.ShowFilters ?? false),
                                                                                                     ListAttribute = listAttribute
                                                                                                 };
            // The descriptor's getter always returns this same view model instance, and it has no
            // setter.
            var viewModelProperty = new DelegatePropertyDescriptor(baseProperty.ComponentType, viewModel.GetType(), baseProperty.Name, c => viewModel, null, baseProperty.Attributes);
            var result = context.Platform.ControlFactory.CreatePlaceholderControl();
            context.RegisterControl(result);

            var partial          = context.AddPartial(viewModelProperty, result);
            partial.AddBindingWithDifferentTarget(viewModel, nameof(ReportComponentForListReportView.View), baseProperty, true);

            if (listAttribute != null)
            {
                // FocusedItemProperty wins over FocusedRowProperty, but ?? only falls back on
                // null. An empty FocusedItemProperty therefore hides a set FocusedRowProperty, and
                // no binding is made.
                if (!string.IsNullOrEmpty(listAttribute.FocusedItemProperty ?? listAttribute.FocusedRowProperty))
                {
                    // CheckProperty resolves the named host property; the focused record binding
                    // is not two-way like the view binding: the list's focus changes write the
                    // host's member.
                    var foucedItemProperty = context.ContextDescriptor.Model.CheckProperty(listAttribute.FocusedItemProperty ?? listAttribute.FocusedRowProperty).BindingDescriptor;
                    partial.AddBindingWithDifferentTarget(viewModel, nameof(ReportComponentForListReportView.FocusedRecord), foucedItemProperty, false);
                    // The null-conditional call means a host member without a setter is simply
                    // left unwritten.
                    viewModel.FocusedRecordChanged += (s, e) => foucedItemProperty.Setter?.Invoke(partial.Model, viewModel.FocusedRecord);
                }
                if (!string.IsNullOrEmpty(listAttribute.SelectedItemsProperty ?? listAttribute.SelectedRowsProperty))
                {
                    // The same rules apply to selection as to focus: the Items name wins over the
                    // Rows name, and only a null value falls back.
                    var selectedItemsProperty = context.ContextDescriptor.Model.CheckProperty(listAttribute.SelectedItemsProperty ?? listAttribute.SelectedRowsProperty).BindingDescriptor;
                    partial.AddBindingWithDifferentTarget(viewModel, nameof(ReportComponentForListReportView.SelectedRecords), selectedItemsProperty, false);
                    viewModel.SelectedRecordsChanged += (s, e) => selectedItemsProperty.Setter?.Invoke(partial.Model, viewModel.SelectedRecords);
                }

                if (!string.IsNullOrEmpty(listAttribute.EnterCommand))
                {
                    // A command name that matches no controller item gives null, and no action is
                    // bound.
                    var command = CreateCommand(listAttribute.EnterCommand);
                    // Comparing with == true does not change the test, which is just command not
                    // null.
                    if (command != null == true)
                        context.AddActionBinding(viewModel, nameof(ReportComponentForListReportView.CustomRecordEnter), command);
                }
                if (!string.IsNullOrEmpty(listAttribute.AddCommand))
                {
                    var command = CreateCommand(listAttribute.AddCommand);
                    if (command != null == true)
                        context.AddActionBinding(viewModel, nameof(ReportComponentForListReportView.CustomAdd), command);
                }
                if (!string.IsNullOrEmpty(listAttribute.DeleteCommand))
                {
                    var command = CreateCommand(listAttribute.DeleteCommand);
                    if (command != null == true)
                        context.AddActionBinding(viewModel, nameof(ReportComponentForListReportView.CustomDelete), command);
                }
            }

            return partial;

            // This searches the items of every controller in order and takes the first with an
            // exact, case-sensitive name match. The result is null when nothing matches or the
            // matching item is not an IUICommand.
            IUICommand CreateCommand(string commandName)
            {
                return context.View.Logic.Controllers.SelectMany(x => x.Items).FirstOrDefault(x => x.Name == commandName)?.Item as IUICommand;
            }
        }
    }
}
