/*
 * Builds derived report units for the designer from one of three inputs: an in-memory list of
 * objects, a model type with a column descriptor and a query, or a query wrapped around an
 * existing view. Each public method fills one view definition through its builder, setting
 * columns, foreign keys, key and base query. For enum columns it also builds lookup dictionaries
 * and their images in local providers. All three hand the finished view to CreateUnitFromView,
 * which combines it with the base unit's views, dictionaries and images in a new unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using FenraNix.Reports.Data;
using FenraNix.Reports.Logic;
using FenraNix.Sql;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.Reports
{
    /// <summary>
    /// Helpers for Report Designer.
    /// </summary>
    internal static class ReportDesignHelper
    {
        /// <summary>
        /// Turns the rows of dataSource into a view whose base query is an inline SQL VALUES table,
        /// so the list can be browsed like a database view. A missing queryResolver is taken from
        /// the base unit's database source provider, or from ReportUnit.GlobalQueryResolver when
        /// there is none.
        /// </summary>
        public static ReportUnit CreateUnitFromDataSource(ReportUnit baseUnit, string viewName, IList dataSource, SqlQueryResolver queryResolver = null, IReportViewLogic viewLogic = null)
        {
            // Only properties with a UIListColumnAttribute are kept. A negative Order is mapped to
            // Int32.MaxValue so those columns follow all ordered ones, and ties sort by display
            // name. This order also fixes the value order inside every VALUES row built below.
            var columns = TypeDescriptorProvider.Default
                .CreateFromDataSource(dataSource)
                .Properties
                .Select(x => new
                {
                    Property = x,
                    Attribute = x.Attributes?.OfType<UIListColumnAttribute>().FirstOrDefault(),
                    DisplayName = UIMemberDisplayDescriptorProvider.GetDescriptor(x).DisplayName
                })
                .Where(x => x.Attribute != null)
                .OrderBy(x => x.Attribute.Order >= 0 ? x.Attribute.Order : Int32.MaxValue)
                .ThenBy(x => x.DisplayName)
                .ToList();

            // Dictionaries and images created for enum columns collect here and are passed on to
            // the new unit at the end.
            var dictionaryProvider = new ReportDictionaryProvider();
            var imageProvider = new DictionaryImageProvider();

            var viewBuilder = ReportViewDefinition.CreateBuilder();
            viewBuilder.Name = viewName;

            // Columns
            foreach (var column in columns)
            {
                var dictionaryName = (string)null;
                // Nullable types are unwrapped, so a nullable enum gets the same column type and
                // dictionary as the plain enum.
                var propertyType = Nullable.GetUnderlyingType(column.Property.Type) ?? column.Property.Type;
                // Enums marked with UIIconFontResourceAttribute get no dictionary.
                if (propertyType.IsEnum && propertyType.GetCustomAttribute<UIIconFontResourceAttribute>() == null)
                {
                    // Dictionary
                    dictionaryName = $"U{baseUnit.Level + 1}_{propertyType.Name}";
                    // The name carries the next unit level, e.g. level 0 and an enum named Color
                    // give U1_Color. The lookup stops two columns of the same enum from building
                    // the dictionary twice.
                    if (dictionaryProvider[dictionaryName] == null)
                    {
                        var dictionaryBuilder = ReportDictionary.CreateBuilder();
                        dictionaryBuilder.Name = dictionaryName;
                        dictionaryBuilder.DisplayName = new LocalizedString(() => UIMemberDisplayDescriptorProvider.GetDescriptor(propertyType).DisplayName);
                        // The public static fields of an enum are its members.
                        foreach (var fieldInfo in propertyType.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            var displayDescriptor = UIMemberDisplayDescriptorProvider.GetDescriptor(fieldInfo);
                            var value = fieldInfo.GetValue(null);
                            // The D format writes the member's numeric value, so entry ids match
                            // the numbers stored in the column. The image name uses the member
                            // name instead, e.g. Color_Red.
                            var id = String.Format("{0:D}", value);
                            var image = displayDescriptor.GetImage();
                            var imageName = $"{propertyType.Name}_{value}";
                            if (image != null)
                                imageProvider.Register(imageName, image);
                            dictionaryBuilder.AddEntry(id, image != null ? imageName : null, new LocalizedString(() => displayDescriptor.DisplayName));
                        }
                        dictionaryProvider.RegisterDictionary(dictionaryBuilder.Create());
                    }
                }

                // Both the column name and its source field are the lowercased property name,
                // which must match the aliases written after the VALUES table.
                var columnBuilder = ReportViewColumn.CreateBuilder(column.Property.Name.ToLower(), column.DisplayName, propertyType, column.Property.Name.ToLower());
                var foreignKeyViewName = column.Attribute.ForeignViewName;
                var isForeignKey = !String.IsNullOrEmpty(foreignKeyViewName);
                columnBuilder.Metadata.IsForeignKey = isForeignKey;
                columnBuilder.Metadata.IsBrowsable = !column.Attribute.Hidden;
                columnBuilder.Metadata.IsIconOnly = column.Attribute.ColumnType == UIListColumnType.IconOnly;
                columnBuilder.Metadata.DictionaryName = dictionaryName;
                columnBuilder.Metadata.HorizontalAlignment = column.Attribute.Alignment;
                columnBuilder.Attributes = column.Property.Attributes;
                var viewColumn = columnBuilder.Create();
                viewBuilder.Columns.Add(viewColumn);
                if (isForeignKey)
                {
                    var viewForeignKey = new ReportViewForeignKey(viewColumn, column.Attribute.ForeignViewName);
                    viewBuilder.ForeignKeys.Add(viewForeignKey);
                }
            }

            // Key
            if (viewBuilder.Key == null)
            {
                // A column named key is preferred over one named id, both compared
                // case-insensitively; with neither, the view has no key.
                viewBuilder.Key = viewBuilder.Columns.FirstOrDefault(x => String.Equals(x.Name, "key", StringComparison.OrdinalIgnoreCase))
                    ?? viewBuilder.Columns.FirstOrDefault(x => String.Equals(x.Name, "id", StringComparison.OrdinalIgnoreCase));
            }

            // Index
            var indexColumnBuilder = ReportViewColumn.CreateBuilder("IndexInternal", typeof(int), "_index_");
            // The hidden index column reads _index_, each row's position in dataSource, and is the
            // default sort, so rows appear in list order unless sorted otherwise.
            indexColumnBuilder.Metadata.IsBrowsable = false;
            var indexColumn = indexColumnBuilder.Create();
            viewBuilder.Columns.Add(indexColumn);
            viewBuilder.Metadata.DefaultSortColumn = indexColumn.Name;

            // Query resolver
            if (queryResolver == null)
                queryResolver = (baseUnit.SourceProvider as DbReportDataSourceProvider)?.LinkProvider.QueryResolver ?? ReportUnit.GlobalQueryResolver;

            // BaseQuery - Values
            var baseQuery = new StringBuilder();
            baseQuery.Append("SELECT * FROM (VALUES(");

            // The first row is a typed placeholder: -1, then CAST(NULL AS type) per column. This
            // gives every VALUES column a type even when real values are null or the list is
            // empty.
            baseQuery.Append("-1");
            baseQuery.Append(String.Concat(columns.Select(x => ", CAST(NULL AS " + queryResolver.GetTypeName(x.Property.Type) + ")")));

            baseQuery.Append(")");

            // Each real row starts with its index, then one literal per column, e.g. two columns
            // and two items give (-1, CAST…, CAST…), (0, a, b), (1, c, d).
            for (var rowIndex = 0; rowIndex < dataSource.Count; rowIndex++)
            {
                var row = dataSource[rowIndex];

                baseQuery.Append(", (");
                baseQuery.Append(rowIndex);

                for (var columnIndex = 0; columnIndex < columns.Count; columnIndex++)
                {
                    baseQuery.Append(", ");

                    // The property getter reads the value from the row, and the resolver renders
                    // it as a SQL literal.
                    var value = columns[columnIndex].Property.Getter(row);
                    baseQuery.Append(queryResolver.ToParameterString(value, true));
                }

                baseQuery.Append(')');
            }

            // column1 is the first VALUES column, the index. Sorting on it with OFFSET 1 drops the
            // -1 placeholder row and keeps the rest in list order.
            baseQuery.Append(" ORDER BY column1 OFFSET 1");
            // The alias list renames the columns to _index_ and the lowercased property names, the
            // source fields the column builders point at.
            baseQuery.Append(") as t(_index_" + String.Concat(columns.Select(x => "," + x.Property.Name.ToLower())) + ")");

            viewBuilder.BaseQuery = baseQuery.ToString();

            // Logic
            viewBuilder.Logic = viewLogic ?? ReportViewLogic.Default;

            // Create Report
            var view = viewBuilder.Create();
            // Passing the local providers makes the enum dictionaries and images reachable from
            // the new unit.
            return CreateUnitFromView(baseUnit, view, dictionaryProvider, imageProvider);
        }
        /// <summary>
        /// Builds a view over a caller-supplied query, taking its columns from modelDescriptor and
        /// storing modelType and modelFactory in the view metadata. Unlike the data-source variant,
        /// every enum column gets a dictionary, every column is marked as required for the root
        /// view, and no index column or default sort is added.
        /// </summary>
        public static ReportUnit CreateUnitFormQueryModel(ReportUnit baseUnit, string viewName, Type modelType, ITypeColumnsDescriptor modelDescriptor, Func<object> modelFactory, string query)
        {
            var dictionaryProvider = new ReportDictionaryProvider();
            var imageProvider = new DictionaryImageProvider();
            var viewBuilder = ReportViewDefinition.CreateBuilder();
            viewBuilder.Name = viewName;
            viewBuilder.BaseQuery = query;
            viewBuilder.Metadata.RecordModelType = modelType;
            viewBuilder.Metadata.RecordModelFactory = modelFactory;

            // The descriptor's column order becomes the view's column order.
            foreach (var property in modelDescriptor.Columns.ToList())
            {
                var propertyType = Nullable.GetUnderlyingType(property.Type) ?? property.Type;

                // Column
                var columnBuilder = ReportViewColumn.CreateBuilder(property.Name.ToLower(), property.DisplayName, propertyType, property.Name.ToLower());
                columnBuilder.Attributes = property.Column.Attributes;

                // Dictionary
                var dictionaryName = (string)null;
                if (propertyType.IsEnum)
                {
                    // Dictionary
                    dictionaryName = $"U{baseUnit.Level + 1}_{propertyType.Name}";
                    // Dictionary names and entries follow the same scheme as for data sources:
                    // numeric ids, and images named after the enum and its member.
                    if (dictionaryProvider[dictionaryName] == null)
                    {
                        var dictionaryBuilder = ReportDictionary.CreateBuilder();
                        dictionaryBuilder.Name = dictionaryName;
                        dictionaryBuilder.DisplayName = new LocalizedString(() => UIMemberDisplayDescriptorProvider.GetDescriptor(propertyType).DisplayName);
                        foreach (var value in Enum.GetValues(propertyType))
                        {
                            var displayDescriptor = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(value);
                            var id = String.Format("{0:D}", value);
                            var image = displayDescriptor.GetImage();
                            var imageName = $"{propertyType.Name}_{value}";
                            if (image != null)
                                imageProvider.Register(imageName, image);
                            dictionaryBuilder.AddEntry(id, image != null ? imageName : null, new LocalizedString(() => displayDescriptor.DisplayName));
                        }
                        dictionaryProvider.RegisterDictionary(dictionaryBuilder.Create());
                    }
                }

                var column = property.Column.Attributes.FirstOrDefault(x => x is UIListColumnAttribute);
                // A UIListColumnAttribute's ForeignViewName is used first. A
                // UIReportColumnAttribute's ViewName is used only when there is no list attribute
                // or its ForeignViewName is null. An empty ForeignViewName does not fall through,
                // so it gives no foreign key.
                var foreignKeyViewName = ((UIListColumnAttribute)column)?.ForeignViewName ?? ((UIReportColumnAttribute)property.Column.Attributes.FirstOrDefault(x => x is UIReportColumnAttribute))?.ViewName;
                var isForeignKey = !String.IsNullOrEmpty(foreignKeyViewName);
                columnBuilder.Metadata.IsForeignKey = isForeignKey;
                columnBuilder.Metadata.IsRequiredForRootView = true;
                columnBuilder.Metadata.RecordModelProperty = property.Column;
                columnBuilder.Metadata.IsIconOnly = column is UIListColumnAttribute @default ? @default.ColumnType == UIListColumnType.IconOnly : false;
                columnBuilder.Metadata.DictionaryName = dictionaryName;
                // Alignment is copied only when the list attribute reports HasAlignment; otherwise
                // it stays null.
                columnBuilder.Metadata.HorizontalAlignment = (column as UIListColumnAttribute)?.HasAlignment == true ? ((UIListColumnAttribute)column).Alignment : (UIAlignment?)null;
                var viewColumn = columnBuilder.Create();
                viewBuilder.Columns.Add(viewColumn);

                // ForeignKey
                if (isForeignKey)
                {
                    ReportViewForeignKey viewForeignKey = new ReportViewForeignKey(viewColumn, foreignKeyViewName);
                    viewBuilder.ForeignKeys.Add(viewForeignKey);
                }

                // Key
                if (viewBuilder.Key == null)
                {
                    // The first column with a data-annotations KeyAttribute becomes the key, later
                    // ones are ignored, and without any the view has no key.
                    if (property.Column.Attributes.Any(x => x is System.ComponentModel.DataAnnotations.KeyAttribute))
                        viewBuilder.Key = viewColumn;
                }
            }

            var view = viewBuilder.Create();
            return CreateUnitFromView(baseUnit, view);
        }
        /// <summary>
        /// Wraps a query as a derived table aliased t and registers baseViewName as the source
        /// under that alias. The brace tokens in the base query are left in place; only the inner
        /// query is inserted here.
        /// </summary>
        public static ReportUnit CreateUnitFromQuery(ReportUnit baseUnit, string baseViewName, string viewName, string query)
        {
            var viewBuilder = ReportViewDefinition.CreateBuilder();
            viewBuilder.Name = viewName;
            viewBuilder.BuildStructure.AddSource(baseViewName, "t", null);
            viewBuilder.BaseQuery = "SELECT {SELECT} FROM (" + query + ") AS t {JOIN} WHERE {WHERE} ORDER BY {ORDERBY}";

            // Set Report key column
            var baseView = baseUnit.ViewDefinitionProvider[baseViewName];
            // The key is copied only when the base view exists and has one; otherwise the new view
            // has no key.
            var baseKey = baseView?.Key;
            if (baseKey != null)
                viewBuilder.Key = baseKey;

            var view = viewBuilder.Create();
            return CreateUnitFromView(baseUnit, view);
        }

        /// <summary>
        /// Registers the view in its own provider and merges it with the base unit's views.
        /// Dictionaries and images are merged only when local providers are passed; otherwise the
        /// base unit's are reused as they are. The new unit is not hidden, gets an empty argument
        /// value collection and shares the base unit's source provider.
        /// </summary>
        private static ReportUnit CreateUnitFromView(ReportUnit baseUnit, ReportViewDefinition view, ReportDictionaryProvider dictionaryProvider = null, DictionaryImageProvider imageProvider = null)
        {
            var localViewProvider = new ReportViewDefinitionProvider();
            localViewProvider.RegisterList(view);

            var baseViewProvider = baseUnit.ViewDefinitionProvider;
            ReportViewDefinition rootView = null;
            var hidden = false;
            var viewProvider = new MergeReportViewDefinitionProvider(localViewProvider, baseViewProvider);
            var values = new ReportArgumentValueCollection();
            var dictionaryDesignerProvider = dictionaryProvider == null ? baseUnit.DictionaryProvider : new MergeReportDictionaryProvider(dictionaryProvider, baseUnit.DictionaryProvider);
            var imageDesignerProvider = imageProvider == null ? (IImageProvider)baseUnit.ImageProvider : new MergeReportImageProvider(imageProvider, baseUnit.ImageProvider);

            return new ReportUnit(baseUnit, hidden, baseUnit.SourceProvider, values, viewProvider, dictionaryDesignerProvider, imageDesignerProvider);
        }
    }
}
