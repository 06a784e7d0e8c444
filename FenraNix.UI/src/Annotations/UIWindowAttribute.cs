using System;

namespace FenraNix.UI.Annotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UIWindowAttribute : Attribute
    {
        public UIWindowType Type { get; }

        public UIWindowAttribute(UIWindowType type)
        {
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UIWindowLayoutAttribute : Attribute
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int MinWidth { get; set; }
        public int MinHeight { get; set; }
        public UILayoutEngineType LayoutType { get; set; }
    }

    /// <summary>
    /// Names the view-model methods called when its window closes; naming none, the model's
    /// methods named OnShowing, OnClosing and OnClosed are called when its window shows and closes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIWindowEventsAttribute : Attribute
    {
        public string OnClosing { get; set; }
        public string OnClosed { get; set; }
        internal bool NamesNone => OnClosing == null && OnClosed == null;
    }

    /// <summary>
    /// Names the view-model methods called around the life of its view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIViewEventsAttribute : Attribute
    {
        public string OnViewCreating { get; set; }
        public string OnViewCreated { get; set; }
        public string OnViewDestroyed { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UIControllerEventsAttribute : Attribute
    {
        public string OnMenuAttaching { get; set; }
        public string OnMenuAttached { get; set; }
        public string OnMenuDetached { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class UIViewAttribute : Attribute
    {
        public string ViewInstanceProperty { get; set; }
        public bool HideGroupBorder { get; set; }
    }

    public enum UIWindowType
    {
        Window,
        Dialog,
        Modal,
        NonModal,
        Designer,
        WindowWithControlBox,
        Tab,
        PopupWindow,
        Form
    }

    public enum UILayoutEngineType
    {
        Default,
        VerticalLayout
    }
}
