// Plain stand-in for DevExpress v19.2 WinForms (not served here): header buttons of panels
// (DevExpress.XtraBars.Docking2010, DevExpress.XtraEditors.ButtonPanel).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum GroupElementLocation { Default, BeforeText, AfterText }
}

namespace DevExpress.XtraEditors.ButtonPanel
{
    using DevExpress.XtraBars.Docking2010;

    public class BaseButtonInfo
    {
        internal BaseButtonInfo(IButton button, Control control) { Button = button; Control = control; }
        public IButton Button { get; }
        internal Control Control { get; }
        public Rectangle Bounds => Control.Bounds;
    }

    public class ButtonsPanelViewInfo
    {
        public List<BaseButtonInfo> Buttons { get; } = new List<BaseButtonInfo>();
    }

    /// <summary>The buttons of one owner control and where they are drawn.</summary>
    public class ButtonsPanel
    {
        internal ButtonsPanel(object owner) { Owner = owner; }
        public object Owner { get; }
        public ButtonsPanelViewInfo ViewInfo { get; } = new ButtonsPanelViewInfo();
        public DevExpress.XtraBars.Docking2010.BaseButtonCollection Buttons { get; internal set; }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    using DevExpress.XtraEditors.ButtonPanel;

    public interface IButton
    {
        bool Visible { get; set; }
        bool Enabled { get; set; }
    }

    public enum ButtonStyle { Default, PushButton, CheckButton }
    public enum HorizontalImageLocation { Default, BeforeText, AfterText }

    public class BaseButtonCollection : CollectionBase
    {
        internal BaseButtonCollection(object owner) { Panel = new ButtonsPanel(owner) { Buttons = this }; }
        internal ButtonsPanel Panel { get; }
        internal event EventHandler CollectionChanged;
        public IButton this[int index] => (IButton)List[index];
        public int Add(IButton button) => List.Add(button);
        public void AddRange(IButton[] buttons) { foreach (var b in buttons) Add(b); }
        public void Remove(IButton button) => List.Remove(button);
        protected override void OnInsertComplete(int index, object value)
        {
            if (value is BaseButton b) b.Owner = Panel;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnRemoveComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnClearComplete() => CollectionChanged?.Invoke(this, EventArgs.Empty);
        internal void OnButtonChanged() => CollectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public class BaseButton : IButton
    {
        private bool _visible = true, _enabled = true;
        private Image _image;
        private string _caption;
        internal ButtonsPanel Owner { get; set; }
        public event EventHandler Click;
        public string Caption { get => _caption; set { _caption = value; Changed(); } }
        public Image Image { get => _image; set { _image = value; Changed(); } }
        public bool UseCaption { get; set; } = true;
        public bool Visible { get => _visible; set { _visible = value; Changed(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; Changed(); } }
        public ButtonStyle Style { get; set; }
        public object Tag { get; set; }
        public ButtonsPanel GetOwner() => Owner;
        protected void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
        private void Changed() => Owner?.Buttons?.OnButtonChanged();
    }

    /// <summary>A button in the header of a group or dock panel.</summary>
    public class CustomHeaderButton : BaseButton
    {
        public CustomHeaderButton() { }
        /// <summary>
        /// This stub ignores groupIndex, location and imageIndex, while the DevExpress button keeps
        /// them as its group index, image location and image index.
        /// </summary>
        public CustomHeaderButton(string caption, Image image, int groupIndex, HorizontalImageLocation location, ButtonStyle style, int imageIndex)
        {
            Caption = caption;
            Image = image;
            Style = style;
        }
    }

    public class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(IButton button) { Button = button; }
        public IButton Button { get; }
    }
    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);
}
