/*
 * Describes one report column to a UI grid. It takes its type, name and display kind from the
 * column location's property, registers the column for loading in PrepareContext, reads values
 * from list-report records, and styles cells from row and cell styles. PrepareContext has two
 * paths. If the context's data source is a ReportSource that has not read its rows, the location
 * goes into that source's column list. Otherwise the column joins a per-view cache, and the
 * cache's data context later loads the rows in one batch. GetValue and FillCell expect an
 * IListReportDataSourceRecord; any other component yields null or leaves the cell untouched.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Data
{
    public class ListReportColumnDescriptor : IColumnDescriptor
    {
        /// <summary>
        /// Fallback attributes, built lazily and used only when the property supplies none of its
        /// own.
        /// </summary>
        private IList<Attribute> _attributes;

        internal ReportViewColumnLocation Location { get; }

        public Type Type => Location.Property.Type;
        public string Name => Location.Property.Name;

        public UIColumnDisplayType DisplayType
        {
            get
            {
                // Icon-only metadata is checked first, so an image-typed property marked icon-only
                // is shown as an icon.
                if (Location.Property.Metadata.IsIconOnly)
                    return UIColumnDisplayType.Icon;

                var ptype = Location.Property.Type;
                // Only the direct base type's name is compared, so a class two levels below
                // "Image" falls through to Auto.
                if (typeof(UIImageSource).IsAssignableFrom(ptype) || ptype.BaseType?.Name == "Image" || ptype.BaseType?.Name == "ImageSource")
                    return UIColumnDisplayType.Image;
                return UIColumnDisplayType.Auto;
            }
        }

        /// <summary>
        /// The property's own attributes win; otherwise CreateAttributes runs once and its list is
        /// kept in _attributes.
        /// </summary>
        public IList<Attribute> Attributes => Location.Property.Attributes ?? _attributes ?? (_attributes = CreateAttributes());
        public IRemoteColumnDescriptor Remote => null;
        public ICustomItemTypeColumnsDescriptorProvider CustomColumnProvider => null;

        public ListReportColumnDescriptor(ReportViewColumnLocation location)
        {
            Location = location;
        }

        public void PrepareContext(DataSourceContext context)
        {
            if (context.DataSource is ReportSource reportSource)
            {
                // A source that has read its rows is not told (its next read, after a reset or a
                // sort, would take the column twice).
                if (reportSource.DataSource == null)
                    reportSource.Context.InternalDataForColumns.Add(Location);
            }
            else
            {
                // The cache is keyed by the root directory's current view, so all columns under
                // one root view share a single data context and DataSection.
                var c = ListReportColumnDescriptorCache.GetCache(context, Location.Directory.Root);
                c.Columns.Add(this);
                // Adding the location to the shared DataSection makes the batch query in
                // ReadEndAsync select this column.
                c.ReportContext.DataSection.Add(Location);
            }
        }
        public bool CanUse(DataSourceContext context) => true;
        public bool CanWrite(DataSourceContext context, object component) => false;
        public object GetValue(DataSourceContext context, object component)
        {
            if (!(component is IListReportDataSourceRecord record))
                return null;

            // A negative index means the record's source did not load this column, which gives
            // null rather than an error.
            var index = record.DataSource.GetPropertyIndex(Location);
            if (index < 0)
                return null;

            return record.DataSource.GetProperty(record.Index, index);
        }
        public void SetValue(DataSourceContext context, object component, object value)
        {
        }
        public void FillCell(DataSourceContext context, UICell cell)
        {
            if (cell.Component is IListReportDataSourceRecord l)
            {
                // The row style is applied first and replaces font and colors outright. The cell
                // style then overrides only its non-default values, so a red row background
                // survives a cell style whose back color is default.
                var rowStyle = l.DataSource.GetRowStyle(l.Index);
                if (rowStyle != null)
                {
                    cell.Font = rowStyle.Font;
                    cell.Color = rowStyle.ForeColor;
                    cell.BackgroundColor = rowStyle.BackColor;
                }

                var columnStyle = l.DataSource.GetCellStyle(l.Index, Location.FullPath);
                if (columnStyle != null)
                {
                    if (!columnStyle.Font.IsDefault)
                        cell.Font = columnStyle.Font;
                    if (!columnStyle.ForeColor.IsDefault)
                        cell.Color = columnStyle.ForeColor;
                    if (!columnStyle.BackColor.IsDefault)
                        cell.BackgroundColor = columnStyle.BackColor;
                    // Link, alignment and icon are assigned whenever a cell style exists, so a
                    // null value in the cell style clears them.
                    cell.Link = columnStyle.Hyperlink;
                    cell.Alignment = columnStyle.Alignment;
                    cell.Icon = columnStyle.Icon;
                    if (columnStyle.CustomCaption)
                        cell.Caption = columnStyle.Caption;
                }

                // Icon columns with no styled icon show the cell's own value as the icon.
                if (DisplayType == UIColumnDisplayType.Icon && cell.Icon == null)
                    cell.Icon = cell.Value;

                cell.DisplayFormat = Location.Property.Metadata.DisplayFormat;
            }
        }

        private IList<Attribute> CreateAttributes()
        {
            // The column starts hidden at order 0 with the metadata's display format; the capacity
            // of 2 leaves room for the optional browsable attribute.
            var result = new List<Attribute>(2)
            {
                new UIListColumnAttribute {Order = 0, Hidden = true, Format = Location.Property.Metadata.DisplayFormat}
            };

            if (!Location.Property.Metadata.IsBrowsable)
                result.Add(new UIBrowsableAttribute(false));

            return result;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
