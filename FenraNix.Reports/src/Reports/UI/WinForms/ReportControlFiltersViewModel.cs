/*
 * Describes a list report's filter arguments as dynamic, grouped properties so a UI platform can
 * render one editor per visible argument. GetTypeDescriptor snapshots the visible arguments into
 * _visibleFilters, then emits a header property for each group followed by one property per
 * argument; each property reads argument.Value and writes through ArgumentSetter. If building an
 * argument's editor throws, a red "error" label linked to a command that shows the exception takes
 * its place. RecreateLayoutIfNeeded compares that snapshot with the current visible set and raises
 * PropertyChanged when they differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Settings;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.WinForms
{
    [UIView(HideGroupBorder = true)]
    class ReportControlFiltersViewModel : ICustomTypeDescriptorProvider, INotifyPropertyChanged
    {
        [UIInject]
        public UIPlatform Platform { get; set; }
        /// <summary>
        /// Every argument property's setter goes through this delegate, so replacing it changes how
        /// edits reach the arguments; the default assigns Value directly.
        /// </summary>
        public Action<ListReportContextArgument, object> ArgumentSetter { get; set; } = (x, v) => x.Value = v;

        private readonly ListReportContext _context;
        /// <summary>
        /// Set by each GetTypeDescriptor call; it orders arguments within groups and is the
        /// baseline for change detection.
        /// </summary>
        private IList<ListReportContextArgument> _visibleFilters;

        public ReportControlFiltersViewModel(ListReportContext context)
        {
            _context = context;
        }

        public IEnumerable<ListReportContextArgument> GetVisibleFilters()
        {
            // An argument needs to be visible, typed and have a non-blank display name to get a
            // property.
            return _context.Arguments.Where(i => i.Visible && i.Type != null && !String.IsNullOrWhiteSpace(i.DisplayName));
        }

        public ITypeDescriptor GetTypeDescriptor()
        {
            var builder = new TypeDescriptorBuilder(GetType(), false, false);
            _visibleFilters = GetVisibleFilters().ToList();

            // Arguments sharing GroupDisplayName share a header; an empty or null key falls back
            // to the fixed label below.
            foreach (var groupFilters in _visibleFilters.GroupBy(x => x.GroupDisplayName))
            {
                // Names and Order both come from the current property count, so they stay unique
                // and follow insertion order: header G_0, its arguments p_1 and p_2, next header
                // G_3.
                var groupProperty = DelegatePropertyDescriptor.Create<ReportControlFiltersViewModel>(
                    $"G_{builder.Properties.Count}",
                    typeof(string),
                    c => null,
                    null,
                    new Attribute[]
                    {
                        new UIGroupAttribute(),
                        new UILayoutAttribute(44) {Order = builder.Properties.Count},
                        new System.ComponentModel.DisplayNameAttribute(DataHelper.FirstNotNullOrEmpty(groupFilters.Key, "Inne"))
                    });
                builder.Properties.Add(groupProperty);

                // Sorted by snapshot position, so arguments keep their source order inside a
                // group.
                foreach (var argument in groupFilters.OrderBy(x => _visibleFilters.IndexOf(x)))
                {
                    var name = $"p_{builder.Properties.Count}";
                    var attributes = new List<Attribute>
                    {
                        new UIGroupAttribute(groupProperty.Name),
                        new UILayoutAttribute(61) {Order = builder.Properties.Count},
                        new System.ComponentModel.DisplayNameAttribute(argument.DisplayName)
                    };
                    try
                    {
                        // A null editor leaves the default editor for the argument's .NET type; a
                        // non-null one makes the property typed as object.
                        var editor = ReportControlManager.CreateFilterControl(argument.GetUnit(), argument.Type);
                        if (editor != null)
                            attributes.Add(UIEditorAttribute.FromInstance(editor));

                        // Date ranges get fixed bounds and an interval for the editor's infinity
                        // setting.
                        if (argument.Type.NetType == typeof(DateTimeRange))
                        {
                            attributes.Add(new UIControlSettingAttribute("Minimum", new DateTime(1900, 1, 1)));
                            attributes.Add(new UIControlSettingAttribute("Maximum", new DateTime(2050, 1, 1)));
                            attributes.Add(new UIControlSettingAttribute("InfinityInterval", new DateTimeRangeValue(new DateTime(2000, 1, 1), new DateTime(2050, 1, 1))));
                        }

                        var property = DelegatePropertyDescriptor.Create<ReportControlFiltersViewModel>(
                            name,
                            editor != null ? typeof(object) : argument.Type.NetType,
                            x => argument.Value,
                            (x, v) => ArgumentSetter(argument, v),
                            attributes);
                        builder.Properties.Add(property);
                    }
                    catch(Exception e)
                    {
                        // Methods.Count keeps command names unique; the lambda captures the
                        // exception so the command reports it when invoked.
                        var errCommandName = $"_errorCommand{builder.Methods.Count}";
                        var errMethod = DelegateMethodDescriptor.Create<IUICommandResult>(errCommandName, () => UIMessage.CreateFromException(e), new List<Attribute>
                        {
                            new UICommandAttribute()
                        });
                        builder.Methods.Add(errMethod);

                        attributes.Add(new UITextAttribute());
                        attributes.Add(new UILabelAttribute(true));
                        attributes.Add(new UIColorAttribute {Color = "Danger"});
                        attributes.Add(new UILinkAttribute() {Link = errCommandName});
                        // Keeps the argument's name, group and layout order so the error label
                        // fills its slot; the null setter makes it read-only.
                        var errProperty = DelegatePropertyDescriptor.Create<ReportControlFiltersViewModel>(
                            name,
                            typeof(string), 
                            c => "error",
                            null,
                            attributes);
                        builder.Properties.Add(errProperty);
                    }
                }
            }

            return builder.Create();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void RecreateLayoutIfNeeded()
        {
            // A null property name signals that all properties changed.
            if (!CollectionHelper.SequenceEqual(_visibleFilters, GetVisibleFilters().ToList()))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
