// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraEditors.Controls
// and the editor enums of DevExpress.XtraEditors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Imitates the XtraEditors editor enums and the token, editor button, lookup column and image
    /// combo item classes. An EditorButton raises an internal Changed event only when a value
    /// really changes, and EditorButtonCollection passes that on as CollectionChanged, as it also
    /// does after inserts, removals and clears.
    /// </summary>
    [Flags]
    public enum VistaCalendarViewStyle { Default = 0, MonthView = 1, YearView = 2, YearsGroupView = 4, CenturyView = 8, All = 15 }
    public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
    public enum TokenEditPopupFilterMode { Default, StartWith, Contains }
    public enum TokenEditMode { Default, Manual, TokenList }
    public enum TokenEditAutoHeightMode { Default, RestrictedExpand, MinLinesMaxExpandLines }

    public class TokenEditToken
    {
        public TokenEditToken(string description, object value) { Description = description; Value = value; }
        public string Description { get; set; }
        public object Value { get; set; }
    }

    public class TokenEditTokenCollection : List<TokenEditToken>
    {
        public void AddToken(string description, object value) => Add(new TokenEditToken(description, value));
    }

    public class TokenEditValidateTokenEventArgs : EventArgs
    {
        public TokenEditValidateTokenEventArgs(string description) { Description = description; Value = description; }
        public string Description { get; set; }
        public object Value { get; set; }
        public bool IsValid { get; set; }
    }
    public delegate void TokenEditValidateTokenEventHandler(object sender, TokenEditValidateTokenEventArgs e);
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ProgressViewStyle { Solid, Broken }
    public enum EditValueChangedFiringMode { Default, Buffered }
    public enum ButtonPredefines { Ellipsis, Delete, Down, Close, Right, Left, Up, OK, Plus, Minus, Redo, Undo, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, Clear, Search, Separator, DropDown, Glyph }

    /// <summary>A button shown inside a button editor.</summary>
    public class EditorButton
    {
        private bool _visible = true, _enabled = true;
        private ButtonPredefines _kind;
        private string _caption;
        private Image _image;

        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { _kind = kind; }

        public event EventHandler Click;
        internal event EventHandler Changed;

        public ButtonPredefines Kind { get => _kind; set => Set(ref _kind, value); }
        public string Caption { get => _caption; set => Set(ref _caption, value); }
        public Image Image { get => _image; set => Set(ref _image, value); }
        public DevExpress.XtraEditors.ImageLocation ImageLocation { get; set; }
        public bool IsLeft { get; set; }
        public int Width { get; set; } = -1;
        public bool Visible { get => _visible; set => Set(ref _visible, value); }
        public bool Enabled { get => _enabled; set => Set(ref _enabled, value); }
        public object Tag { get; set; }

        internal void RaiseClick(object sender) => Click?.Invoke(sender, EventArgs.Empty);
        // A change is raised only for a change (an editor sets its buttons when its properties change).
        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Buttons here show text: the caption if one is set, else one character chosen by kind;
        /// DevExpress paints skin glyphs for predefined kinds instead.
        /// </summary>
        internal string GetText()
        {
            if (!string.IsNullOrEmpty(Caption)) return Caption;
            switch (Kind)
            {
                case ButtonPredefines.Delete: case ButtonPredefines.Clear: case ButtonPredefines.Close: return "×";
                case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "+";
                case ButtonPredefines.Down: case ButtonPredefines.SpinDown: case ButtonPredefines.DropDown: case ButtonPredefines.Combo: return "▾";
                case ButtonPredefines.Search: return "⌕";
                case ButtonPredefines.Glyph: return "";
                default: return "…";
            }
        }
    }

    public class ClearButton : EditorButton { public ClearButton() : base(ButtonPredefines.Clear) { } }
    public class PickerButton : EditorButton { public PickerButton() : base(ButtonPredefines.Ellipsis) { } }

    /// <summary>The close button of an editor's popup form.</summary>
    public class CloseButton : SimpleButton { }

    public class EditorButtonCollection : CollectionBase
    {
        internal event EventHandler CollectionChanged;
        public EditorButton this[int index] => (EditorButton)List[index];
        public int Add(EditorButton button) => List.Add(button);
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        public void Insert(int index, EditorButton button) => List.Insert(index, button);
        public void Remove(EditorButton button) => List.Remove(button);
        public int IndexOf(EditorButton button) => List.IndexOf(button);
        protected override void OnInsertComplete(int index, object value)
        {
            ((EditorButton)value).Changed += OnItemChanged;
            OnItemChanged(this, EventArgs.Empty);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            ((EditorButton)value).Changed -= OnItemChanged;
            OnItemChanged(this, EventArgs.Empty);
        }
        protected override void OnClearComplete() => OnItemChanged(this, EventArgs.Empty);
        private void OnItemChanged(object sender, EventArgs e) => CollectionChanged?.Invoke(this, e);
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; }
        public string DisplayText { get; set; }
    }
    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public class QueryResultValueEventArgs : EventArgs
    {
        public object Value { get; set; }
    }
    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() { }
        public LookUpColumnInfo(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : CollectionBase
    {
        public LookUpColumnInfo this[int index] => (LookUpColumnInfo)List[index];
        public int Add(LookUpColumnInfo column) => List.Add(column);
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(string description, object value) { Description = description; Value = value; }
        public ImageComboBoxItem(string description, object value, int imageIndex) : this(description, value) { ImageIndex = imageIndex; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public override string ToString() => Description;
    }

    public class ImageComboBoxItemCollection : CollectionBase
    {
        public ImageComboBoxItem this[int index] => (ImageComboBoxItem)List[index];
        public int Add(ImageComboBoxItem item) => List.Add(item);
    }
}
