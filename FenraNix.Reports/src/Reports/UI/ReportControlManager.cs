/*
 * Builds WinForms filter editors for report view arguments, choosing the editor from where the
 * argument's values come from: dictionary arguments get an image combo box or a checkable combo
 * box filled from the unit's dictionary, record arguments get a search box that looks up rows of
 * another report view, and other arguments get a platform-created editor for their .NET type. When
 * binding is requested, each editor is seeded from a named property of the data source and writes
 * every change back through that property by reflection. The search box's selector queries the
 * view through the unit's source provider and caches the last key set with its joined display
 * text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenraNix.Reports.Data;
using FenraNix.Reports.Expressions;
using FenraNix.UI;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Platform;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Custom;
using FenraNix.UI.WinForms.Controls.Editors;
using FenraNix.Utils;

namespace FenraNix.Reports.UI
{
    public static class ReportControlManager
    {
        #region CreateFilterControl

        /// <summary>
        /// Passes true for onlyCustomWithoutBinding, so nothing is bound and plain-typed arguments
        /// return null; only dictionary and record arguments yield an editor here.
        /// </summary>
        public static Control CreateFilterControl(ReportUnit unit, ReportViewArgumentType valueType)
        {
            return CreateFilterControl(unit, valueType, null, null, true);
        }
        /// <summary>
        /// Binds the editor to dataMember of dataSource and falls back to the platform's built-in
        /// editors for plain types.
        /// </summary>
        public static Control CreateFilterControl(ReportUnit unit, ReportViewArgumentType valueType, object dataSource, string dataMember)
        {
            return CreateFilterControl(unit, valueType, dataSource, dataMember, false);
        }
        /// <summary>
        /// onlyCustomWithoutBinding both suppresses binding and skips the built-in editors for
        /// plain types, so the method returns null when it has no custom editor to offer.
        /// </summary>
        public static Control CreateFilterControl(ReportUnit unit, ReportViewArgumentType valueType, object dataSource, string dataMember, bool onlyCustomWithoutBinding)
        {
            switch (valueType.Source)
            {
                case ReportViewArgumentSource.Dictionary:
                    {
                        // An unknown dictionary name is a hard error here, while an unresolvable
                        // record view only yields null.
                        var dict = unit.DictionaryProvider[valueType.TypeName];
                        if (dict == null)
                            throw new Exception("Dictionary " + valueType.TypeName + " not found.");

                        // Collection arguments take several keys, so the bound value is read as
                        // object[]; any other value type, such as a List, becomes null through the
                        // 'as' cast.
                        if (valueType.IsCollection)
                        {
                            var combo = new CheckComboBox();
                            foreach (var path in dict)
                                combo.Items.Add(new CheckComboBoxItem(path.Key, path.DisplayName, WinFormsTypesConverter.ToImage(unit.ImageProvider?.GetImage(path.IconName))));

                            // The change handler is attached after seeding, so the initial
                            // assignment cannot trigger it.
                            if (!onlyCustomWithoutBinding)
                            {
                                combo.SelectedKeys = GetValue(dataSource, dataMember) as object[];
                                combo.SelectedKeysChanged += (s, e) => SetValue(dataSource, dataMember, combo.SelectedKeys);
                            }

                            return combo;
                        }
                        else
                        {
                            var combo = new ImageComboBox();
                            foreach (var path in dict)
                                combo.Items.Add(new ImageComboBoxItem(path.Key, path.DisplayName, WinFormsTypesConverter.ToImage(unit.ImageProvider?.GetImage(path.IconName))));

                            if (!onlyCustomWithoutBinding)
                            {
                                combo.SelectedKey = GetValue(dataSource, dataMember);
                                combo.SelectedKeyChanged += (s, e) => SetValue(dataSource, dataMember, combo.SelectedKey);
                            }

                            return combo;
                        }
                    }
                case ReportViewArgumentSource.Record:
                    // Returns null when the referenced view or its primary key cannot be resolved.
                    return TryCreateForeignKeyFilter(unit, valueType.TypeName, dataSource, dataMember, valueType.IsCollection, onlyCustomWithoutBinding);
                default:
                    {
                        if (!onlyCustomWithoutBinding)
                        {
                            // Date ranges get a dedicated range editor clamped to a fixed minimum
                            // and maximum.
                            if (valueType.NetBaseType == typeof(DateTimeRange))
                            {
                                var ctrl = UIPlatform.Current.ControlFactory.CreateDateTimeRangeEditControl();
                                ctrl.Minimum = new DateTime(2000, 1, 1);
                                ctrl.Maximum = new DateTime(2030, 1, 1);
                                ctrl.Value = (DateTimeRange)GetValue(dataSource, dataMember);
                                ctrl.ValueChanged += (s, e) => SetValue(dataSource, dataMember, ctrl.Value);
                                return (Control)ctrl.VisualController.Control;
                            }

                            // Collection arguments of plain types are edited as a single string.
                            return (Control)UIPlatform.Current.ControlFactory.CreateControl(valueType.IsCollection ? typeof(string) : valueType.NetBaseType, dataSource, dataMember);
                        }
                        else
                            return null;
                    }
            }
        }
        /// <summary>
        /// Resolves listName to a view, takes its primary key column, and uses that column's
        /// Directory, the referenced list, to choose key, search and display columns. The rows
        /// themselves are searched in the parent's CustomSearchListName view when the metadata sets
        /// one.
        /// </summary>
        private static Control TryCreateForeignKeyFilter(ReportUnit unit, string listName, object dataSource, string dataMember, bool selectMany, bool withoutBinding)
        {
            var parent = unit.ViewActivator.GetInstance(listName);
            if (parent == null)
                return null;

            var le = new ReportViewExplorer(parent);
            var pk = le.GetPrimaryKey();
            var ld = pk?.Directory;
            if (pk == null)
                return null;

            var parentMetadata = parent.Definition.Metadata;
            // Without metadata the search view is listName itself.
            var searchListName = parentMetadata == null ? listName : DataHelper.FirstNotNullOrEmpty(parentMetadata.CustomSearchListName, listName);
            if (string.IsNullOrEmpty(searchListName))
                return null;

            var view = unit.ViewActivator.GetInstance(searchListName);

            // Key, search and display columns come from the referenced directory's metadata, not
            // from the parent view.
            var metadata = ld.CurrentView.Definition.Metadata;
            var keyProperty = ld.GetPrimaryKey();
            var displayProperty = !string.IsNullOrEmpty(metadata.DefaultDisplayPropertyName) ? ld.GetColumn(metadata.DefaultDisplayPropertyName) : null;
            var searchProperty = !string.IsNullOrEmpty(metadata.DefaultSearchPropertyName) ? ld.GetColumn(metadata.DefaultSearchPropertyName) : null;

            // Each column falls back in turn: with only a display name such as "Name" configured,
            // searching and display both use Name, and with neither configured both use the key
            // column.
            var selector = new ListSearchBoxDataSelector(view, keyProperty, searchProperty ?? displayProperty ?? keyProperty, displayProperty ?? searchProperty ?? keyProperty, selectMany);

            var searchBox = new ListSearchBox { AcceptEmpty = true, DataSelector = selector, MinimumSize = new System.Drawing.Size(60, 20) };
            if (!withoutBinding)
            {
                searchBox.Value = GetValue(dataSource, dataMember);
                searchBox.ValueChanged += (s, e) => SetValue(dataSource, dataMember, searchBox.Value);
            }

            return searchBox;
        }

        /// <summary>
        /// When TypeUtils.GetProperty returns null, GetValue yields null and SetValue does nothing.
        /// </summary>
        private static object GetValue(object dataSource, string dataMember)
        {
            return TypeUtils.GetProperty(dataSource, dataMember, false)?.GetValue(dataSource);
        }
        private static void SetValue(object dataSource, string dataMember, object value)
        {
            TypeUtils.GetProperty(dataSource, dataMember, false)?.SetValue(dataSource, value);
        }

        private class ListSearchBox : SearchBox
        {
            /// <summary>
            /// Shows the joined display names of the selected keys instead of the raw key value.
            /// </summary>
            protected override string GetValueText()
            {
                return DataSelector is not ListSearchBoxDataSelector d ? base.GetValueText() : d.GetValueText(Value);
            }
        }
        private class ListSearchBoxDataSelector : SearchBoxDataSelector
        {
            /// <summary>
            /// Last resolved key set and its text; both GetValueText and the search paths refresh
            /// it through CreateCacheFromDataSource.
            /// </summary>
            private ListSearchBoxCache m_cache;

            private ReportViewInstance View { get; }
            private ReportViewColumnLocation KeyProperty { get; }
            private ReportViewColumnLocation SearchProperty { get; }
            private ReportViewColumnLocation DisplayProperty { get; }
            private bool SelectMany { get; }

            public ListSearchBoxDataSelector(ReportViewInstance view, ReportViewColumnLocation keyProperty, ReportViewColumnLocation searchProperty, ReportViewColumnLocation displayProperty, bool selectMany)
            {
                Guard.ArgumentNotNull(view, "list");
                Guard.ArgumentNotNull(keyProperty, nameof(keyProperty));
                Guard.ArgumentNotNull(searchProperty, nameof(searchProperty));
                Guard.ArgumentNotNull(displayProperty, nameof(displayProperty));

                View = view;
                KeyProperty = keyProperty;
                SearchProperty = searchProperty;
                DisplayProperty = displayProperty;
                SelectMany = selectMany;
            }

            public string GetValueText(object value)
            {
                if (value is null or DBNull)
                    return null;

                object[] keys;
                // A string is an IEnumerable of char, not of object, so a string key is wrapped as
                // one key instead of being split.
                if (value is Array || value is System.Collections.Generic.IEnumerable<object>)
                    keys = ((System.Collections.IEnumerable)value).Cast<object>().ToArray();
                else
                    keys = new[] { value };

                if (keys.Length == 0)
                    return null;

                // A key set matching the cached records reuses the stored text without querying
                // the view.
                if (m_cache != null && CollectionHelper.SequenceEqual(m_cache.Records, keys))
                    return m_cache.Text;

                using (var source = CreateDisplaySource(keys))
                    return CreateCacheFromDataSource(source)?.Text;
            }
            /// <summary>
            /// Blank input gives null; the trimmed code is matched as a substring, and exactly one
            /// hit is taken directly while several hits open the selection dialog. The data source
            /// is disposed before the dialog is shown.
            /// </summary>
            public override object Search(string code)
            {
                if (string.IsNullOrWhiteSpace(code))
                    return null;

                using (var source = CreateSearchSource(code.Trim()))
                {
                    if (source.RowCount == 0)
                        return null;
                    if (source.RowCount == 1)
                        return CreateValueFromDataSource(source);
                }

                return ShowSelectDialog(code);
            }
            public override object ShowSelectDialog(string filter)
            {
                System.Collections.IList selectedKeys = ReportViewManager.ShowReportSelectDialog(View.Unit, View.Name, SelectMany);

                if (selectedKeys == null || selectedKeys.Count == 0)
                    return null;

                // In single-select mode only the first returned key is kept.
                if (!SelectMany)
                    selectedKeys = new[] { selectedKeys[0] };

                // Reloads display rows for the chosen keys so the cache and the returned key array
                // match what the box will show.
                using (var source = CreateDisplaySource(selectedKeys))
                    return CreateValueFromDataSource(source);
            }

            /// <summary>
            /// Queries the key and display columns of rows whose key is in keys; the caller
            /// disposes the result.
            /// </summary>
            private ListReportDataSource CreateDisplaySource(System.Collections.IList keys)
            {
                var context = new ListReportDataContext(View);
                context.DataSection.Add(KeyProperty);
                context.DataSection.Add(DisplayProperty);
                context.FilterSection.Add(new FilterOperatorIn
                {
                    OperandTest = Filter.CreateOperand(KeyProperty.Filters.First()),
                    Operants = keys.Cast<object>().Select<object, Filter>(Filter.CreateOperand).ToArray()
                });
                return View.Unit.SourceProvider.CreateDataSource(context);
            }
            private ListReportDataSource CreateSearchSource(string code)
            {
                var context = new ListReportDataContext(View);
                context.DataSection.Add(KeyProperty);
                context.DataSection.Add(DisplayProperty);
                // Both sides are lowercased, so matching ignores case: code "ab" becomes pattern
                // "%ab%" and matches a value "Cab".
                context.FilterSection.Add(new FilterOperatorBinary
                {
                    OperatorType = BinaryOperatorType.Like,
                    OperandLeft = new FilterFunction("lower", Filter.CreateOperand(SearchProperty.Filters.First())),
                    OperandRight = new FilterFunction("lower", Filter.CreateOperand($"%{code}%"))
                });
                return View.Unit.SourceProvider.CreateDataSource(context);
            }

            /// <summary>
            /// Returns null with no rows and keeps the previous cache in that case. Otherwise joins
            /// one display text per distinct key: rows (1,"A"), (1,"A"), (2,null) give Records
            /// [1,2] and Text "A, ", because a null display becomes empty.
            /// </summary>
            private ListSearchBoxCache CreateCacheFromDataSource(ListReportDataSource source)
            {
                if (source.RowCount == 0)
                    return null;

                var sb = new System.Text.StringBuilder();

                var distinct = new System.Collections.Generic.HashSet<object>();
                var keyIndex = source.GetPropertyIndex(KeyProperty);
                var displayIndex = source.GetPropertyIndex(DisplayProperty);
                for (var row = 0; row < source.RowCount; row++)
                {
                    var key = source[row, keyIndex];
                    var display = source[row, displayIndex] ?? string.Empty;
                    var displayStyle = source.GetPropertyStyle(row, displayIndex);
                    // A style with a custom caption overrides the raw display value.
                    if (displayStyle != null && displayStyle.CustomCaption)
                        display = displayStyle.Caption;

                    // Duplicate keys are skipped after the first, keeping their first display
                    // text.
                    if (!distinct.Add(key))
                        continue;

                    if (sb.Length > 0)
                        sb.Append(", ");
                    if (display != null)
                        sb.Append(display);
                }

                m_cache = new ListSearchBoxCache
                {
                    Records = distinct.ToArray(),
                    Text = sb.ToString()
                };

                return m_cache;
            }
            /// <summary>
            /// The value handed to the search box is always the distinct key array, even in
            /// single-select mode, so the bound property receives object[].
            /// </summary>
            private object CreateValueFromDataSource(ListReportDataSource source)
            {
                var cache = CreateCacheFromDataSource(source);
                return cache?.Records;
            }
        }
        private class ListSearchBoxCache
        {
            public object[] Records { get; set; }
            public string Text { get; set; }
        }

        #endregion
    }
}
