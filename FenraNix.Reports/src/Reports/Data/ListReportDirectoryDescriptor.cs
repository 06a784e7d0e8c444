/*
 * Represents a report directory as a grid column whose value is the row component itself. Its
 * child columns come through ICustomItemTypeColumnsDescriptorProvider. GetTypeColumnsDescriptor
 * lists child directories first, each as a nested ListReportDirectoryDescriptor, then the
 * directory's own columns as ListReportColumnDescriptor, so the grid can expand the tree one level
 * at a time. The remaining members are inert: nothing to prepare, nothing writable, no cell
 * styling.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;

namespace FenraNix.Reports.Data
{
    public class ListReportDirectoryDescriptor : IColumnDescriptor, ICustomItemTypeColumnsDescriptorProvider
    {
        public ReportViewExplorer Directory { get; }

        public Type Type => typeof(object);
        public string Name => Directory.Directory;
        public UIColumnDisplayType DisplayType => UIColumnDisplayType.Auto;
        public IList<Attribute> Attributes => Array.Empty<Attribute>();
        public IRemoteColumnDescriptor Remote => null;
        public ICustomItemTypeColumnsDescriptorProvider CustomColumnProvider => this;

        public ListReportDirectoryDescriptor(ReportViewExplorer directory)
        {
            this.Directory = directory ?? throw new ArgumentNullException(nameof(directory));
        }

        public void PrepareContext(DataSourceContext context)
        {
        }
        public bool CanUse(DataSourceContext context) => true;
        public bool CanWrite(DataSourceContext context, object component) => false;
        /// <summary>
        /// The component is returned unchanged, so the directory adds no value of its own to the
        /// row.
        /// </summary>
        public object GetValue(DataSourceContext context, object component) => component;
        public void SetValue(DataSourceContext context, object component, object value)
        {
        }
        public void FillCell(DataSourceContext context, UICell cell)
        {
        }

        public ITypeColumnsDescriptor GetTypeColumnsDescriptor()
        {
            var r = new TypeColumnsDescriptorBuilder();

            foreach (var child in Directory.GetChilds())
            {
                var childDescriptor = new ListReportDirectoryDescriptor(child);
                // Every directory reports type object; its caption comes from ReportDisplayHelper
                // and its description from the child's current view definition.
                r.Add(childDescriptor.Type, childDescriptor.Name, ReportDisplayHelper.GetDirectoryDisplayName(child), child.CurrentView.Definition.Description, childDescriptor);
            }

            foreach (var column in Directory.GetColumns())
            {
                var columnDescriptor = new ListReportColumnDescriptor(column);

                var columnPath = column.Property.DisplayName;
                // Foreign-key columns get " (ID)" appended, so a display name "Customer" becomes
                // "Customer (ID)".
                if (column.Property.Metadata.IsForeignKey)
                    columnPath += " (ID)";

                r.Add(columnDescriptor.Type, columnDescriptor.Name, columnPath, column.Property.Description, columnDescriptor);
            }

            return r;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
