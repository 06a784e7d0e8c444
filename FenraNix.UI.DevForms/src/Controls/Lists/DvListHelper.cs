/*
 * Picks and configures DevExpress repository editors for list columns from the column's type and
 * attributes. It also registers each new editor in the given DefaultEditorsRepository, so later
 * columns with the same needs reuse it. Two overloads run the same chain of checks, one for
 * IColumnDescriptor and one for IListColumn, and fall back to the repository's own editor for the
 * type. Dictionary columns get a popup-container editor from CreateDictionaryRepository. That
 * editor builds a grid or tree on its first popup, fills it from a fixed or per-row source on
 * every popup, and turns stored keys back into display text. Check editors get one shared handler
 * that posts each toggle to the owning grid or tree.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.WinForms;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Lists
{
    internal static class DvListHelper
    {
        /// <summary>
        /// The row whose cell text a grid is asking for, set only while it asks, so a dictionary
        /// whose list comes from each row looks the value up in that row's list.
        /// </summary>
        [ThreadStatic]
        internal static object DisplayTextRow;

        /// <summary>
        /// Tests run in this order: dictionary attribute, enum, numeric, DateTime, icon or bitmap
        /// display, nullable bool. The first match wins, and anything unmatched falls back to the
        /// repository's default editor for the underlying type. For example, an int? column unwraps
        /// to int, takes the numeric branch with precision 0, and reuses any calc edit already
        /// registered with precision 0.
        /// </summary>
        public static RepositoryItem GetColumnDefaultRepositoryItem(DefaultEditorsRepository defaultRepository, IColumnDescriptor column)
        {
            var attributes = column.Attributes;

            var columnType = (column?.Type ?? typeof(object));
            var columnTypeWithoutNullable = Nullable.GetUnderlyingType(columnType) ?? columnType;

            RepositoryItem repository = null;
            // Enum editors are cached in this hashtable keyed by enum type, so each enum type is
            // built into an image combo box only once.
            var hashtable = (Hashtable)defaultRepository.GetValue("EditorsHash", true);

            // If a column carries several dictionary attributes, only the first is used.
            if (column != null && column.Attributes?.OfType<UIDictionaryAttribute>().Any() == true)
            {
                var attr = column.Attributes.OfType<UIDictionaryAttribute>().First();
                var ds = attr.GetDataSource();

                // An existing lookup editor is reused only when its tree list is bound to the very
                // same data source object.
                repository = defaultRepository.Items.OfType<RepositoryItemTreeListLookUpEdit>().FirstOrDefault(x => x.TreeList.DataSource == ds);

                if (repository == null)
                {
                    repository = CreateDictionaryRepository(attr);

                    if (repository != null)
                        defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable.IsEnum)
            {
                repository = hashtable[columnTypeWithoutNullable] as RepositoryItem;
                if (repository == null)
                {
                    hashtable[columnTypeWithoutNullable] = repository = CreateEnumRepository(columnTypeWithoutNullable);
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable.IsNumericType())
            {
                // Integer types always get precision 0. Float types take the attribute's
                // DecimalPlaces when it is set and not negative, else the platform default. For
                // example, a decimal column with DecimalPlaces 2 gets precision 2, and
                // DecimalPlaces -1 falls back to the default.
                var precision = 0;
                if (columnTypeWithoutNullable.IsFloatNumericType())
                {
                    var attr = attributes != null ? attributes.OfType<UINumericAttribute>().FirstOrDefault() : null;
                    precision = attr != null && attr.HasDecimalPlaces && attr.DecimalPlaces >= 0 ? attr.DecimalPlaces : UIPlatformSettings.Current.DefaultDecimalPlaces;
                }

                // One calc edit is kept per precision value and shared by every column needing
                // that precision.
                repository = defaultRepository.Items.OfType<RepositoryItemCalcEdit>().FirstOrDefault(x => x.Precision == precision);
                if (repository == null)
                {
                    repository = new RepositoryItemCalcEdit { Precision = precision };
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable == typeof(DateTime))
            {
                var attr = attributes != null ? attributes.OfType<UIDateTimeAttribute>().FirstOrDefault() : null;
                // Time editing is on unless an attribute names one of the three date-only kinds,
                // so a DateTime column without the attribute edits date and time.
                var withTime = attr == null || !attr.DateTimeType.In(UIDateTimeType.Date, UIDateTimeType.ShortDate, UIDateTimeType.DateOnly) ? DefaultBoolean.True : DefaultBoolean.False;

                // The shared editor is matched on CalendarTimeEditing alone. Whichever column
                // creates it first therefore fixes its mask and UseMaskAsDisplayFormat for every
                // column that reuses it.
                repository = defaultRepository.Items.OfType<RepositoryItemDateEdit>().FirstOrDefault(x => x.CalendarTimeEditing == withTime);
                if (repository == null)
                {
                    // The mask is built from the current UI culture at creation time. Under en-US,
                    // for instance, the date-and-time mask is "M/d/yyyy h:mm tt".
                    var format = CultureInfo.CurrentUICulture.DateTimeFormat;
                    repository = new RepositoryItemDateEdit
                    {
                        CalendarTimeEditing = withTime,
                        Mask =
                        {
                            EditMask = withTime == DefaultBoolean.True ? format.ShortDatePattern + " " + format.ShortTimePattern : format.ShortDatePattern,
                            UseMaskAsDisplayFormat = attr != null
                        }
                    };

                    defaultRepository.Items.Add(repository);
                }
            }
            else if (column.DisplayType.In(UIColumnDisplayType.Icon, UIColumnDisplayType.Bitmap))
            {
                repository = defaultRepository.Items.OfType<RepositoryItemPictureEdit>().FirstOrDefault();
                if (repository == null)
                {
                    repository = new RepositoryItemPictureEdit();
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (column.Type == typeof(bool?))
            {
                repository = defaultRepository.Items.OfType<RepositoryItemCheckEdit>().FirstOrDefault(x => x.AllowGrayed);
                if (repository == null)
                {
                    repository = new RepositoryItemCheckEdit { AllowGrayed = true };
                    defaultRepository.Items.Add(repository);
                }
            }

            if (repository == null)
                repository = defaultRepository.GetRepositoryItem(columnTypeWithoutNullable, null);

            // This runs on every call, including for reused editors, so the settings hold whatever
            // branch produced the item. A single space as NullText makes null cells show blank.
            switch (repository)
            {
                case RepositoryItemImageEdit repositoryItemImageEdit: repositoryItemImageEdit.NullText = " "; break;
                case RepositoryItemPictureEdit repositoryItemPictureEdit: repositoryItemPictureEdit.NullText = " "; break;

                case RepositoryItemCheckEdit repositoryItemCheckEdit:
                    repositoryItemCheckEdit.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
                    // Detaching before attaching keeps exactly one handler on a check editor that
                    // is returned many times.
                    repositoryItemCheckEdit.EditValueChanged -= OnCheckEditValueChanged;
                    repositoryItemCheckEdit.EditValueChanged += OnCheckEditValueChanged;
                    break;
            }

            return repository;
        }
        /// <summary>
        /// Same chain as the other overload, but the numeric and date attributes come from the
        /// attributes argument while the dictionary attribute still comes from column.Attributes. A
        /// null column is treated as type object.
        /// </summary>
        public static RepositoryItem GetColumnDefaultRepositoryItem(DefaultEditorsRepository defaultRepository, IListColumn column, AttributeCollection attributes)
        {
            var columnType = (column?.ColumnType ?? typeof(object));
            var columnTypeWithoutNullable = Nullable.GetUnderlyingType(columnType) ?? columnType;

            RepositoryItem repository = null;
            var hashtable = (Hashtable)defaultRepository.GetValue("EditorsHash", true);

            if (column != null && column.Attributes?.OfType<UIDictionaryAttribute>().Any() == true)
            {
                var attr = column.Attributes.OfType<UIDictionaryAttribute>().First();
                var ds = attr.GetDataSource();

                repository = defaultRepository.Items.OfType<RepositoryItemTreeListLookUpEdit>().FirstOrDefault(x => x.TreeList.DataSource == ds);

                if (repository == null)
                {
                    repository = CreateDictionaryRepository(attr);

                    if (repository != null)
                        defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable.IsEnum)
            {
                repository = hashtable[columnTypeWithoutNullable] as RepositoryItem;
                if (repository == null)
                {
                    hashtable[columnTypeWithoutNullable] = repository = CreateEnumRepository(columnTypeWithoutNullable);
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable.IsNumericType())
            {
                var precision = 0;
                if (columnTypeWithoutNullable.IsFloatNumericType())
                {
                    var attr = attributes != null ? attributes.OfType<UINumericAttribute>().FirstOrDefault() : null;
                    precision = attr != null && attr.HasDecimalPlaces && attr.DecimalPlaces >= 0 ? attr.DecimalPlaces : UIPlatformSettings.Current.DefaultDecimalPlaces;
                }

                repository = defaultRepository.Items.OfType<RepositoryItemCalcEdit>().FirstOrDefault(x => x.Precision == precision);
                if (repository == null)
                {
                    repository = new RepositoryItemCalcEdit { Precision = precision };
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (columnTypeWithoutNullable == typeof(DateTime))
            {
                var attr = attributes != null ? attributes.OfType<UIDateTimeAttribute>().FirstOrDefault() : null;
                var withTime = attr == null || !attr.DateTimeType.In(UIDateTimeType.Date, UIDateTimeType.ShortDate, UIDateTimeType.DateOnly) ? DefaultBoolean.True : DefaultBoolean.False;

                repository = defaultRepository.Items.OfType<RepositoryItemDateEdit>().FirstOrDefault(x => x.CalendarTimeEditing == withTime);
                if (repository == null)
                {
                    var format = CultureInfo.CurrentUICulture.DateTimeFormat;
                    repository = new RepositoryItemDateEdit
                    {
                        CalendarTimeEditing = withTime,
                        Mask =
                        {
                            EditMask = withTime == DefaultBoolean.True ? format.ShortDatePattern + " " + format.ShortTimePattern : format.ShortDatePattern,
                            UseMaskAsDisplayFormat = attr != null
                        }
                    };

                    defaultRepository.Items.Add(repository);
                }
            }
            else if (column != null && column.IsIconOnly)
            {
                repository = defaultRepository.Items.OfType<RepositoryItemPictureEdit>().FirstOrDefault();
                if (repository == null)
                {
                    repository = new RepositoryItemPictureEdit();
                    defaultRepository.Items.Add(repository);
                }
            }
            else if (column?.ColumnType == typeof(bool?))
            {
                repository = defaultRepository.Items.OfType<RepositoryItemCheckEdit>().FirstOrDefault(x => x.AllowGrayed);
                if (repository == null)
                {
                    repository = new RepositoryItemCheckEdit { AllowGrayed = true };
                    defaultRepository.Items.Add(repository);
                }
            }

            if (repository == null)
                repository = defaultRepository.GetRepositoryItem(columnTypeWithoutNullable, null);

            switch (repository)
            {
                case RepositoryItemImageEdit repositoryItemImageEdit: repositoryItemImageEdit.NullText = " "; break;
                case RepositoryItemPictureEdit repositoryItemPictureEdit: repositoryItemPictureEdit.NullText = " "; break;

                case RepositoryItemCheckEdit repositoryItemCheckEdit:
                    repositoryItemCheckEdit.EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
                    repositoryItemCheckEdit.EditValueChanged -= OnCheckEditValueChanged;
                    repositoryItemCheckEdit.EditValueChanged += OnCheckEditValueChanged;
                    break;
            }

            return repository;
        }

        /// <summary>
        /// Posts the check editor's value as soon as it changes, to the grid's main view or to the
        /// tree list, depending on which control hosts the editor. Any other parent is ignored.
        /// </summary>
        private static void OnCheckEditValueChanged(object s, EventArgs e)
        {
            if (!(s is BaseEdit baseEdit))
                return;

            if (baseEdit.Parent is GridControl gc)
                gc.MainView?.PostEditor();
            else if (baseEdit.Parent is TreeList tl)
                tl.PostEditor();
        }

        /// <summary>
        /// Adds one combo item per value returned by Enum.GetValues, captioned with the value's
        /// display name.
        /// </summary>
        private static RepositoryItem CreateEnumRepository(Type enumType)
        {
            ImageCollection images = null;

            var repository = new RepositoryItemImageComboBox();
            foreach (var item in Enum.GetValues(enumType))
            {
                var display = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(item);
                var imageComboBoxItem = new ImageComboBoxItem(display.DisplayName, item);
                var image = WinFormsTypesConverter.ToImage(display.GetImage());
                if (image != null)
                {
                    // The image collection is created only when the first image turns up, so an
                    // enum with no images leaves SmallImages unset.
                    if (images == null)
                        repository.SmallImages = images = new ImageCollection();

                    // The index is the count before adding, so it points at the image added next.
                    // For example, with values A (no image), B and C (both with images), B gets
                    // index 0 and C gets index 1.
                    imageComboBoxItem.ImageIndex = images.Images.Count;
                    images.AddImage(image);
                }

                repository.Items.Add(imageComboBoxItem);
            }
            return repository;
        }
        /// <summary>
        /// All state lives in locals captured by the handlers, so each editor created here carries
        /// its own popup list, selection and cached data source.
        /// </summary>
        private static RepositoryItem CreateDictionaryRepository(UIDictionaryAttribute dictionaryAttribute)
        {
            var repository = new RepositoryItemPopupContainerEdit { ShowPopupCloseButton = true };
            object focusedRow = null;
            bool focusedRowSelected = false;
            IListBaseControl list = null;
            object dataSource = null;
            // Null means the attribute has not been asked yet, true means it gave a fixed source,
            // and false means the list is read from a row.
            bool? constDataSource = null;
            object dataSourceFor = null;
            EventHandler<UIItemEventArgs> itemClick = null;

            object GetDataSource(object row = null)
            {
                // The attribute is asked only once. A null answer switches the editor to per-row
                // mode for good.
                if (constDataSource == null)
                {
                    dataSource = dictionaryAttribute.GetDataSource();
                    constDataSource = dataSource != null;
                }

                if (constDataSource == true)
                    return dataSource;

                // With no fixed source, the list comes from a property of the given row, or else of
                // the row focused in the control stored in the repository Tag, named by
                // DataSourceProperty; null is returned while there is no such row.
                var focusedBase = row ?? ((IControlWithFocusedItem)(repository.Tag as IListBaseControl))?.FocusedItem;

                if (focusedBase == null)
                    return null;

                // The property is read again only when the row changes, so repeated popups and
                // display-text lookups for the same row reuse the last value.
                if (dataSourceFor != focusedBase)
                {
                    dataSourceFor = focusedBase;
                    dataSource = TypeDescriptorProvider.Default.CreateFromObject(dataSourceFor).Properties.FirstOrDefault(x => x.Name == dictionaryAttribute.DataSourceProperty)?.Getter(dataSourceFor);
                }

                return dataSource;
            }

            repository.PopupControl = new PopupContainerControl { Size = new Size(400, 400) };
            // Each popup clears the last selection, so closing without a click leaves the edit
            // value unchanged.
            repository.Popup += (s, e) =>
            {
                focusedRow = null;
                focusedRowSelected = false;

                // The list control is built only on the first popup, when the container is still
                // empty, and is then kept for later popups.
                if (repository.PopupControl != null && repository.PopupControl.Controls.Count == 0)
                {
                    if (!dictionaryAttribute.IsTreeMode)
                        list = new DvGridControl(GridViewType.LookUp) { OneClickMode = true };
                    else
                        list = new DvTreeControl();

                    // The popup list is read-only: items cannot be added, removed or edited, only
                    // picked.
                    list.AllowNewItem = false;
                    list.AllowEditCollection = false;
                    list.AllowEditItems = false;

                    if (list is DvTreeControl dvTreeControl)
                    {
                        dvTreeControl.ShowBorder = false;
                        dvTreeControl.ColumnHeadersVisible = false;
                        dvTreeControl.ChildNodesFieldName = dictionaryAttribute.ChildNodesMember;
                        dvTreeControl.ParentFieldName = dictionaryAttribute.ParentMember;
                        dvTreeControl.KeyFieldName = dictionaryAttribute.ValueMember;
                        dvTreeControl.AutoExpand = false;

                        // Without a DisplayMember the tree gets no explicit column.
                        if (!string.IsNullOrEmpty(dictionaryAttribute.DisplayMember))
                            ((ITreeListControl)dvTreeControl).Columns.Add(new ListColumn { FieldName = dictionaryAttribute.DisplayMember, Name = "DisplayName" });
                    }

                    if (list is DvGridControl dvGridControl)
                    {
                        if (dvGridControl is IControlWithBorder withBorder)
                            withBorder.ShowBorder = false;
                    }

                    // The click handler is created once and kept in itemClick. A click stores the
                    // ValueMember value of the clicked row, or the whole row when ValueMember is
                    // empty, marks a selection and closes the popup.
                    list.ItemClick += itemClick ?? (itemClick = (s2, e2) =>
                    {
                        focusedRow = list.FocusedItem;
                        if (focusedRow != null && !string.IsNullOrEmpty(dictionaryAttribute.ValueMember))
                            focusedRow = focusedRow.GetValue(dictionaryAttribute.ValueMember);

                        focusedRowSelected = true;
                        repository.PopupControl?.OwnerEdit?.ClosePopup();
                    });
                    ((Control)list).Dock = DockStyle.Fill;
                    repository.PopupControl.Controls.Add((Control)list);
                }

                // The data source is rebound on every popup, so a per-row list follows the row
                // focused at that moment.
                if (list is IGridControl listGrid)
                {
                    listGrid.ColumnHeadersVisible = false;

                    // With no DisplayMember the source is bound as it is. Otherwise it is wrapped
                    // so the grid shows only one "Name" column holding each item's DisplayMember
                    // value.
                    if (string.IsNullOrEmpty(dictionaryAttribute.DisplayMember))
                    {
                        listGrid.VisualController.Platform.DataSourceManager.SetDataSourceAdapter(listGrid, listGrid, GetDataSource(), null);
                    }
                    else
                    {
                        var listLayout = new ListLayoutModel
                        {
                            Columns = { new ListLayoutColumnModel { Name = DisplayNameListProvider.DisplayNameColumn } },
                        };

                        var provider = new DisplayNameListProvider(GetDataSource(), dictionaryAttribute.DisplayMember);
                        listGrid.VisualController.Platform.DataSourceManager.SetDataSourceAdapter(listGrid, listGrid, provider, listLayout);
                    }
                }
                else
                {
                    list.DataSource = GetDataSource();
                }
            };

            // The edit value is replaced only after a click in the popup; otherwise the editor
            // keeps its current value.
            repository.QueryResultValue += (s, e) =>
            {
                if (focusedRowSelected)
                    e.Value = focusedRow;
            };
            // A null value shows as null text. Without a DisplayMember the value's own ToString is
            // shown. Without a ValueMember the value is the row itself, so its DisplayMember is
            // read directly.
            repository.QueryDisplayText += (s, e) =>
            {
                if (e.EditValue == null)
                    e.DisplayText = null;
                else if (string.IsNullOrEmpty(dictionaryAttribute.DisplayMember))
                    e.DisplayText = e.EditValue.ToString();
                else if (string.IsNullOrEmpty(dictionaryAttribute.ValueMember))
                    e.DisplayText = e.EditValue.GetValue(dictionaryAttribute.DisplayMember)?.ToString();
                else
                {
                    // The value is a key, so the row is found by a linear scan comparing each
                    // row's ValueMember with Equals; a key not in the list shows as empty text.
                    // A grid asking for a cell's text gives that cell's row, whose list is used.
                    var items = GetDataSource(DisplayTextRow) as IEnumerable;
                    object item = null;
                    if (items != null)
                    {
                        foreach (var it in items)
                        {
                            // Static Equals compares boxed values by type as well, so a long key
                            // of 5 does not match an int 5 in the list. For example, with
                            // ValueMember "Id" and DisplayMember "Title", an edit value of 5 finds
                            // the row whose Id is 5 and shows its Title.
                            if (Equals(it.GetValue(dictionaryAttribute.ValueMember), e.EditValue))
                            {
                                item = it;
                                break;
                            }
                        }
                    }

                    if (item == null)
                        e.DisplayText = null;
                    else
                        e.DisplayText = item.GetValue(dictionaryAttribute.DisplayMember)?.ToString();
                }
            };

            return repository;
        }

        /// <summary>
        /// Wraps a dictionary source so the popup grid gets a single read column named "Name" whose
        /// cells hold each item's DisplayMember value.
        /// </summary>
        private class DisplayNameListProvider : IDataSourceWithGetSourceAsync, ICustomItemTypeColumnsDescriptorProvider
        {
            public const string DisplayNameColumn = "Name";

            private readonly object _dataSource;
            private string _displayMember;

            public DisplayNameListProvider(object dataSource, string displayMember)
            {
                _dataSource = dataSource;
                _displayMember = displayMember;
            }

            /// <summary>
            /// The source is already held, so it is returned as a completed task.
            /// </summary>
            public Task<object> GetSourceAsync()
            {
                return Task.FromResult(_dataSource);
            }
            /// <summary>
            /// Builds a descriptor with one column whose getter reads the display member from each
            /// item through TryGetPropertyValue, marked with the NoFilter and Read flags.
            /// </summary>
            public ITypeColumnsDescriptor GetTypeColumnsDescriptor()
            {
                var builder = new TypeColumnsDescriptorBuilder();
                {
                    var property = DelegatePropertyDescriptor.Create<object, object>(DisplayNameColumn, x => x.TryGetPropertyValue(_displayMember), null,
                        new UIListColumnAttribute(UIListColumnType.NoFilter | UIListColumnType.Read));
                    builder.Add(property);
                }

                return builder;
            }
        }
    }
}
