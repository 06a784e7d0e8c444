// Plain stand-in for DevExpress v19.2 WinForms (not served here): editor settings
// (DevExpress.XtraEditors.Repository, .Controls, .Mask). Settings are plain properties; an editor
// re-applies them when they change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.ListControls;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings shared by every editor, also used as a column editor in lists.</summary>
    public class RepositoryItem : Component
    {
        private int _updateCount;
        private bool _readOnly;
        private DefaultBoolean _allowNullInput = DefaultBoolean.Default;

        public event EventHandler EditValueChanged;
        public event CustomDisplayTextEventHandler CustomDisplayText;
        /// <summary>
        /// Only the ReadOnly, AllowNullInput and EditMask setters and EndUpdate raise this here.
        /// NullText, the formats and Mask's own members change without it, whereas DevExpress
        /// notifies its editors when such settings change too.
        /// </summary>
        internal event EventHandler PropertiesChanged;

        public object Tag { get; set; }
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnPropertiesChanged(); } }
        public bool Editable => !ReadOnly;
        public string NullText { get; set; } = "";
        public DefaultBoolean AllowNullInput { get => _allowNullInput; set { _allowNullInput = value; OnPropertiesChanged(); } }
        public bool AllowMouseWheel { get; set; } = true;
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public int EditValueChangedDelay { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public MaskProperties Mask { get; } = new MaskProperties();
        public string EditMask { get => Mask.EditMask; set { Mask.EditMask = value; OnPropertiesChanged(); } }

        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; OnPropertiesChanged(); } }

        /// <summary>Text shown for a value: the display format (the edit mask where it is used as
        /// one), then CustomDisplayText handlers.</summary>
        public virtual string GetDisplayText(object editValue)
        {
            var text = editValue == null || editValue is DBNull ? NullText
                : Mask.UseMaskAsDisplayFormat && !string.IsNullOrEmpty(Mask.EditMask) && editValue is IFormattable formattable ? formattable.ToString(Mask.EditMask, System.Globalization.CultureInfo.CurrentCulture)
                : DisplayFormat.GetDisplayText(editValue);
            return RaiseCustomDisplayText(editValue, text);
        }

        protected string RaiseCustomDisplayText(object editValue, string text)
        {
            var handler = CustomDisplayText;
            if (handler != null)
            {
                var e = new CustomDisplayTextEventArgs(editValue, text);
                handler(this, e);
                text = e.DisplayText;
            }
            return text ?? "";
        }

        protected internal void OnPropertiesChanged()
        {
            if (_updateCount == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raises the event at once, whatever EditValueChangedFiringMode and EditValueChangedDelay
        /// say; in DevExpress, Buffered mode holds the event back for that delay.
        /// </summary>
        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int _maxLength;
        private char _passwordChar;
        public int MaxLength { get => _maxLength; set { _maxLength = value; OnPropertiesChanged(); } }
        public char PasswordChar { get => _passwordChar; set { _passwordChar = value; OnPropertiesChanged(); } }
        public bool UseReadOnlyAppearance { get; set; } = true;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public event EventHandler Popup;
        public bool ShowPopupCloseButton { get; set; }
        internal void RaisePopup(object sender) => Popup?.Invoke(sender, EventArgs.Empty);
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
    }

    public class RepositoryItemCalcEdit : RepositoryItemPopupBase
    {
        public int Precision { get; set; } = 6;

        /// <summary>A number is shown with Precision decimals, unless a display format is set.</summary>
        public override string GetDisplayText(object editValue) =>
            DisplayFormat.FormatType == FormatType.None && editValue is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal
                ? RaiseCustomDisplayText(editValue, ((IFormattable)editValue).ToString("F" + Precision, System.Globalization.CultureInfo.CurrentCulture))
                : base.GetDisplayText(editValue);
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public DateTime MinValue { get; set; } = DateTime.MinValue;
        public DateTime MaxValue { get; set; } = DateTime.MinValue;
        public DefaultBoolean CalendarTimeEditing { get; set; } = DefaultBoolean.Default;
        public VistaCalendarViewStyle VistaCalendarViewStyle { get; set; } = VistaCalendarViewStyle.Default;
        public DateTime? NullDate { get; set; }
        public bool ShowClear { get; set; } = true;
    }

    public class RepositoryItemTimeSpanEdit : RepositoryItemPopupBase
    {
        public TimeSpan MinValue { get; set; } = TimeSpan.MinValue;
        public TimeSpan MaxValue { get; set; } = TimeSpan.MaxValue;
        public TimeSpan? NullTimeSpan { get; set; }
        public bool AllowEditDays { get; set; }
        public bool AllowEditHours { get; set; } = true;
        public bool AllowEditMinutes { get; set; } = true;
        public bool AllowEditSeconds { get; set; } = true;
        public bool AllowEditMilliseconds { get; set; }
    }

    /// <summary>
    /// Adds no settings of its own, unlike DevExpress's memo settings, which carry options such as
    /// word wrap and scroll bars.
    /// </summary>
    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public bool AllowGrayed { get; set; }
        public bool HotTrackWhenReadOnly { get; set; } = true;
        /// <summary>The editor is as wide as its caption.</summary>
        public bool AutoWidth { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem { }
    public class RepositoryItemImageEdit : RepositoryItemPopupBase { }
    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemImageComboBox : RepositoryItemPopupBase
    {
        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();
        public object SmallImages { get; set; }

        public override string GetDisplayText(object editValue)
        {
            var item = Items.Cast<ImageComboBoxItem>().FirstOrDefault(x => Equals(x.Value, editValue));
            if (item != null && !string.IsNullOrEmpty(item.Description))
                return RaiseCustomDisplayText(editValue, item.Description);
            return base.GetDisplayText(editValue);
        }
    }

    /// <summary>Settings of a lookup: a data source shown by DisplayMember and keyed by ValueMember.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        private object _dataSource;
        public object DataSource { get => _dataSource; set { _dataSource = value; OnPropertiesChanged(); } }
        public string ValueMember { get; set; } = "";
        public string DisplayMember { get; set; } = "";
        public bool ShowHeader { get; set; } = true;
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        // Read by name (reflection) by the project's combo box.
        internal LookUpListDataAdapter DataAdapter => new LookUpListDataAdapter(this);

        internal IList GetRows()
        {
            var ds = _dataSource is IListSource ls ? ls.GetList() : _dataSource;
            if (ds is IList list) return list;
            if (ds is IEnumerable en) return en.Cast<object>().ToList();
            return Array.Empty<object>();
        }

        internal static object GetMember(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            var p = TypeDescriptor.GetProperties(row).Find(member, true);
            return p != null ? p.GetValue(row) : null;
        }

        public object GetDataSourceRowByKeyValue(object keyValue)
        {
            if (keyValue == null || keyValue is DBNull) return null;
            foreach (var row in GetRows())
                if (Equals(GetMember(row, ValueMember), keyValue)) return row;
            return null;
        }

        public override string GetDisplayText(object editValue)
        {
            var row = GetDataSourceRowByKeyValue(editValue);
            if (row == null) return base.GetDisplayText(editValue);
            var shown = string.IsNullOrEmpty(DisplayMember) ? row : GetMember(row, DisplayMember);
            return RaiseCustomDisplayText(editValue, DisplayFormat.GetDisplayText(shown));
        }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }
        public event QueryDisplayTextEventHandler QueryDisplayText;
        public event QueryResultValueEventHandler QueryResultValue;
        /// <summary>The text QueryDisplayText gives the value.</summary>
        public override string GetDisplayText(object editValue) => RaiseQueryDisplayText(this, editValue, base.GetDisplayText(editValue)) ?? "";
        internal string RaiseQueryDisplayText(object sender, object value, string text)
        {
            var e = new QueryDisplayTextEventArgs(value, text);
            QueryDisplayText?.Invoke(sender, e);
            return e.DisplayText;
        }
        internal object RaiseQueryResultValue(object sender, object value)
        {
            var e = new QueryResultValueEventArgs { Value = value };
            QueryResultValue?.Invoke(sender, e);
            return e.Value;
        }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 10;
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 5;
        public bool ShowLabels { get; set; }
        public bool ShowLabelsForHiddenTicks { get; set; }
        public TrackBarLabelCollection Labels { get; } = new TrackBarLabelCollection();
    }

    public class TrackBarLabelCollection : List<TrackBarLabel> { }

    public class TrackBarLabel
    {
        public TrackBarLabel(string label, int value) { Label = label; Value = value; }
        public string Label { get; set; }
        public int Value { get; set; }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        public ProgressViewStyle ProgressViewStyle { get; set; }
    }

    public class RepositoryItemSearchControl : RepositoryItemButtonEdit
    {
        public int MaxItemCount { get; set; } = 10;
    }

    public class RepositoryItemTokenEdit : RepositoryItemTextEdit
    {
        public List<string> Separators { get; } = new List<string>();
        public TokenEditPopupFilterMode PopupFilterMode { get; set; }
        public TokenEditMode EditMode { get; set; }
        public int MaxExpandLines { get; set; }
        public TokenEditAutoHeightMode AutoHeightMode { get; set; }
        public TokenEditTokenCollection Tokens { get; } = new TokenEditTokenCollection();
        public event TokenEditValidateTokenEventHandler ValidateToken;
        internal bool Validate(object sender, TokenEditValidateTokenEventArgs e)
        {
            ValidateToken?.Invoke(sender, e);
            return e.IsValid;
        }
    }

    public class RepositoryItemCollection : CollectionBase, IEnumerable<RepositoryItem>
    {
        public RepositoryItem this[int index] => (RepositoryItem)List[index];
        public int Add(RepositoryItem item) => List.Add(item);
        public new IEnumerator<RepositoryItem> GetEnumerator() => InnerList.Cast<RepositoryItem>().GetEnumerator();
    }

    /// <summary>The default column editors of a list control, one per value type.</summary>
    public class DefaultEditorsRepository : Component
    {
        // Read by name (reflection): editors cached per type.
        private Hashtable EditorsHash { get; } = new Hashtable();
        public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();

        public RepositoryItem GetRepositoryItem(Type type, object columnTag)
        {
            var t = Nullable.GetUnderlyingType(type ?? typeof(string)) ?? type ?? typeof(string);
            if (EditorsHash[t] is RepositoryItem cached) return cached;
            RepositoryItem item;
            if (t == typeof(bool)) item = new RepositoryItemCheckEdit();
            else if (t == typeof(DateTime)) item = new RepositoryItemDateEdit();
            else if (t == typeof(TimeSpan)) item = new RepositoryItemTimeSpanEdit();
            else if (typeof(Image).IsAssignableFrom(t) || t == typeof(byte[])) item = new RepositoryItemPictureEdit();
            else if (t == typeof(decimal) || t == typeof(double) || t == typeof(float) || t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte))
                item = new RepositoryItemSpinEdit { IsFloatValue = t == typeof(decimal) || t == typeof(double) || t == typeof(float) };
            else item = new RepositoryItemTextEdit();
            EditorsHash[t] = item;
            Items.Add(item);
            return item;
        }
    }
}

namespace DevExpress.XtraEditors.ListControls
{
    public class LookUpListDataAdapter
    {
        private readonly DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit _owner;
        internal LookUpListDataAdapter(DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit owner) { _owner = owner; }
        public int ItemCount => _owner.GetRows().Count;
        public object GetListSourceRow(int index) => _owner.GetRows()[index];
        public object GetValueAtIndex(string fieldName, int index) =>
            DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit.GetMember(GetListSourceRow(index), fieldName);
    }
}
