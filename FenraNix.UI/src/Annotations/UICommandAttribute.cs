/*
 * Declares the attributes and enums that mark members as view commands and place them in sections.
 * Each UICommandAttribute constructor sets only some of the get-only values and leaves the rest at
 * their defaults: section None, behaviour Default, order zero, image None. Shortcut and the three
 * method names are set only as named arguments. UICommandSectionAttribute gives a member or a
 * class one section, or None when it is used without arguments.
 */
using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Makes a method a command of its view: where it shows, its key, order and behaviour, and
    /// the methods that give its status and icon.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class UICommandAttribute : Attribute
    {
        /// <summary>
        /// Set only by the string constructor.
        /// </summary>
        public string Property { get; }
        public UICommandSection Section { get; }
        public UICommandBehavior Behavior { get; }
        public UIKey Key { get; }
        /// <summary>
        /// Zero unless a constructor is given an order.
        /// </summary>
        public int Order { get; }
        public UICommandImage Image { get; }
        /// <summary>
        /// Settable in the attribute usage, for example Shortcut = some key.
        /// </summary>
        public UIKey Shortcut { get; set; }
        /// <summary>
        /// This and the next two properties hold method names as plain strings; nothing here checks
        /// that such methods exist.
        /// </summary>
        public string StatusMethod { get; set; }
        public string IconMethod { get; set; }
        public string DisplayNameMethod { get; set; }

        public UICommandAttribute()
        {
        }
        public UICommandAttribute(int order)
        {
            Order = order;
        }
        public UICommandAttribute(UICommandImage image)
        {
            Image = image;
        }
        public UICommandAttribute(UIKey key, int order = 0)
        {
            Key = key;
            Order = order;
        }
        /// <summary>
        /// When only a section and 0 are passed, the (section, order) overload below is chosen,
        /// because 0 matches int exactly.
        /// </summary>
        public UICommandAttribute(UICommandSection section, UIKey key = UIKey.None, int order = 0)
        {
            Section = section;
            Key = key;
            Order = order;
        }
        public UICommandAttribute(UICommandSection section, int order)
        {
            Section = section;
            Order = order;
        }
        public UICommandAttribute(UICommandBehavior behavior, UIKey key, int order = 0)
        {
            Behavior = behavior;
            Key = key;
            Order = order;
        }
        public UICommandAttribute(UICommandSection section, UICommandBehavior behavior, UIKey key, int order)
        {
            Section = section;
            Behavior = behavior;
            Key = key;
            Order = order;
        }
        /// <summary>
        /// The only constructor that sets Property; the section defaults to None and the order to
        /// zero.
        /// </summary>
        public UICommandAttribute(string property, UICommandSection section = UICommandSection.None, int order = 0)
        {
            Property = property;
            Section = section;
            Order = order;
        }
    }

    /// <summary>
    /// Marks a member as the header of a command section, or sets the section of a controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class)]
    public class UICommandSectionAttribute : Attribute
    {
        public UICommandSection Section { get; }

        public UICommandSectionAttribute()
        {
        }
        public UICommandSectionAttribute(UICommandSection section)
        {
            Section = section;
        }
    }

    /// <summary>
    /// None is the first member and so the value 0 that an unset Section holds.
    /// </summary>
    public enum UICommandSection
    {
        None,
        Default,
        Main,
        Common,
        Menu,
        ListMenu,
        ContextMenu,
        InPanel,
        Top,
        Bottom,
        Right,
        Header,
        Footer,
        Toolbar,
        WindowToolbar,
        AppToolbar,
        CommandBar,
        Bar,
        Both,
        Tools,
        TabsHeader,
        System,
        StatusBar,
        Status,
        MainStatus,
        QuickAccess,
        SelectedItem,
        RecordInstance,
        Collection,
        Editor,
        File,
        Other,
        Custom
    }

    /// <summary>
    /// Each value is its own bit, so flags combine, for example Primary | Single gives 5.
    /// </summary>
    [Flags]
    public enum UICommandBehavior
    {
        /// <summary>
        /// Zero, meaning no flag is set.
        /// </summary>
        Default = 0,
        Primary = 1,
        Success = 2,
        Single = 4,
        NoEdit = 8
    }

    /// <summary>
    /// None is 0, the value of Image for every constructor but the image one.
    /// </summary>
    public enum UICommandImage
    {
        None,
        Settings,
        Preferences,
        Refresh,
        NewWindow
    }
}
