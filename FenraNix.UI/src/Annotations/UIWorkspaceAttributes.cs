using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Shows the member's list as workspaces; the named property holds the active one and the
    /// items are told apart by the named id property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIMultiWorkspaceAttribute : Attribute
    {
        public string ActiveProperty { get; }
        public string IdProperty { get; }

        public UIMultiWorkspaceAttribute(string activeProperty, string idProperty)
        {
            ActiveProperty = activeProperty;
            IdProperty = idProperty;
        }
    }

    /// <summary>
    /// Shows the member's list as the windows of a workspace: the active window, the item id,
    /// the active panel and the item property that tells panels apart.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIWorkspaceAttribute : Attribute
    {
        public string ActiveProperty { get; }
        public string IdProperty { get; }
        public string ActivePanelProperty { get; }
        public string IsPanelProperty { get; }
        public UIWorkspaceViewType ViewType { get; set; }

        public UIWorkspaceAttribute(string activeProperty, string idProperty, string activePanelProperty, string isPanelProperty)
        {
            ActiveProperty = activeProperty;
            IdProperty = idProperty;
            ActivePanelProperty = activePanelProperty;
            IsPanelProperty = isPanelProperty;
        }
    }

    /// <summary>
    /// How a workspace shows its windows: as tabs or as widgets.
    /// </summary>
    public enum UIWorkspaceViewType
    {
        Tabbed,
        Widget
    }

    /// <summary>
    /// Binds a property of the member's editor to the named model property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class UIEditorBindingAttribute : Attribute
    {
        public string EditorProperty { get; }
        public string ModelProperty { get; }

        public UIEditorBindingAttribute(string editorProperty, string modelProperty)
        {
            EditorProperty = editorProperty;
            ModelProperty = modelProperty;
        }
    }
}
