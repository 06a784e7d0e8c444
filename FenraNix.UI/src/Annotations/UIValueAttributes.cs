/*
 * Attributes that choose the editor or display for a single property value (string, number, date,
 * lookup, link, colour, file, progress, web page, crumb bar, tabs, buttons), plus the enums for
 * their settings. They only carry data: get-only values come from a constructor, others from named
 * arguments, and a string naming a member or method stays a name. UIDictionaryAttribute goes
 * furthest, deriving tree mode from its member names and offering the only virtual method,
 * GetDataSource.
 */
using System;

namespace FenraNix.UI.Annotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class UIStringAttribute : Attribute
    {
        public UIStringType Type { get; }
        public int MinimumLineCount { get; set; }
        public int MaximumLineCount { get; set; }
        public int MaximumLength { get; set; }
        public string CodeSyntax { get; set; }
        public UIStringAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Without arguments, Type is UIStringType.Default, the enum's zero value. The line counts
        /// and MaximumLength stay 0 unless set by name.
        /// </summary>
        public UIStringAttribute()
        {
        }
        public UIStringAttribute(UIStringType type)
        {
            Type = type;
        }
        public UIStringAttribute(UIStringType type, int minimumLineCount, int maximumLineCount)
        {
            Type = type;
            MinimumLineCount = minimumLineCount;
            MaximumLineCount = maximumLineCount;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UINumericAttribute : Attribute
    {
        /// <summary>
        /// This backing field lets the setter record the write. [UINumeric(DecimalPlaces = 0)]
        /// gives 0 with HasDecimalPlaces true, while a bare [UINumeric] gives 0 with it false.
        /// </summary>
        private int _decimalPlaces;

        /// <summary>
        /// HasDecimalPlaces tells whether it was set.
        /// </summary>
        public int DecimalPlaces { get => _decimalPlaces; set { _decimalPlaces = value; HasDecimalPlaces = true; } }
        public bool HasDecimalPlaces { get; private set; }
        public string Unit { get; set; }
        /// <summary>
        /// Unlike DecimalPlaces, these keep no set flag, so both read 0 when not given.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIDateTimeAttribute : Attribute
    {
        public UIDateTimeType Type { get; }
        /// <summary>
        /// Returns Type under a second name, so the two always agree.
        /// </summary>
        public UIDateTimeType DateTimeType => Type;

        public UIDateTimeAttribute(UIDateTimeType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Picks the value from a data source named by a view-model member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIDictionaryAttribute : Attribute
    {
        public string DataSource { get; }
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public string ParentMember { get; set; }
        public string ChildNodesMember { get; set; }
        public bool AllowNull { get; set; }
        /// <summary>
        /// The member of the component that holds the source.
        /// </summary>
        public string DataSourceProperty => DataSource;
        /// <summary>
        /// Items with parents or children are picked from a tree.
        /// </summary>
        public bool IsTreeMode => ParentMember != null || ChildNodesMember != null;

        /// <summary>
        /// A source fixed by the attribute itself; this one names a member (DataSourceProperty),
        /// so it has none and the source is read from the component.
        /// </summary>
        public virtual object GetDataSource() => null;

        /// <summary>
        /// Only DataSource is required; ValueMember and DisplayMember stay null unless given by
        /// name. IsTreeMode stays false until ParentMember or ChildNodesMember is set; for example,
        /// ParentMember alone makes it true.
        /// </summary>
        public UIDictionaryAttribute(string dataSource)
        {
            DataSource = dataSource;
        }
        public UIDictionaryAttribute(string dataSource, string valueMember, string displayMember)
        {
            DataSource = dataSource;
            ValueMember = valueMember;
            DisplayMember = displayMember;
        }
    }

    /// <summary>
    /// Shows the member as a link; LinkProperty names the member holding its target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UILinkAttribute : Attribute
    {
        public string Link { get; set; }
        public string LinkProperty { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class UIStaticAttribute : Attribute
    {
        public string TextProperty { get; set; }
        public string LinkCommandName { get; set; }
        public UIAlignment HorizontalAlignment { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UITextAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIColorPickerAttribute : Attribute
    {
    }

    /// <summary>
    /// Colours the member's control; the colour is read with UIColor.FromString.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class UIColorAttribute : Attribute
    {
        public string Color { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIFileAttribute : Attribute
    {
        public string Extensions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIProgressAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIWebSourceAttribute : Attribute
    {
        public UIWebSourceType Type { get; }

        public UIWebSourceAttribute(UIWebSourceType type)
        {
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UICrumbBarAttribute : Attribute
    {
        public string DisplayMember { get; set; }
        public string LinkMember { get; set; }

        /// <summary>
        /// The parameterless form leaves DisplayMember null, and LinkMember is only ever set by
        /// name.
        /// </summary>
        public UICrumbBarAttribute()
        {
        }
        public UICrumbBarAttribute(string displayMember)
        {
            DisplayMember = displayMember;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UITabsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIButtonsAttribute : Attribute
    {
        /// <summary>
        /// The four get-only names are fixed by the single constructor. Alignment, ButtonWidth and
        /// ButtonHeight are optional; left out, they read UIAlignment's zero value and 0.
        /// </summary>
        public UIButtonsViewType ViewType { get; }
        public string LinkMember { get; }
        public string IconMember { get; }
        public string CaptionMember { get; }
        public UIAlignment Alignment { get; set; }
        public int ButtonWidth { get; set; }
        public int ButtonHeight { get; set; }

        public UIButtonsAttribute(UIButtonsViewType viewType, string linkMember, string iconMember, string captionMember)
        {
            ViewType = viewType;
            LinkMember = linkMember;
            IconMember = iconMember;
            CaptionMember = captionMember;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class UIAutoRefreshAttribute : Attribute
    {
        public int Interval { get; set; }
        public string OnRefresh { get; set; }
    }

    public enum UIStringType
    {
        Default,
        MultiLine,
        Code,
        Password,
        Memo
    }

    public enum UIStringAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum UIDateTimeType
    {
        DateTime,
        Date,
        ShortDate,
        DateOnly,
        DateTimeInMinutes,
        Month,
        Day
    }

    public enum UIWebSourceType
    {
        Url,
        Html
    }

    /// <summary>
    /// With only one member, LinkIconCaptionBar is also the enum's zero value.
    /// </summary>
    public enum UIButtonsViewType
    {
        LinkIconCaptionBar
    }
}
