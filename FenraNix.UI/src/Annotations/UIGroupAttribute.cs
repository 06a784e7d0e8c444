using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Puts a member into a named group; a path such as "Tabs/General" nests groups, and a tab
    /// group shows its children as pages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Class)]
    public class UIGroupAttribute : Attribute
    {
        public string Name { get; }
        public bool IsTab { get; }

        public UIGroupAttribute()
        {
        }
        public UIGroupAttribute(string name, bool isTab = false)
        {
            Name = name;
            IsTab = isTab;
        }
    }

    /// <summary>
    /// Orders the groups of a view by their paths.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIGroupOrderAttribute : Attribute
    {
        public string[] Groups { get; }

        public UIGroupOrderAttribute(params string[] groups)
        {
            Groups = groups;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class)]
    public class UIOrderAttribute : Attribute
    {
        public int Order { get; }

        public UIOrderAttribute(int order)
        {
            Order = order;
        }
    }
}
