/*
 * Renders navigation groups through named RenderTemplate entries for this type; each group has an
 * optional caption header and a list of clickable item links. Groups and items come from
 * CreateGroup and CreateItem, which set their Owner. Property changes go through Element.SetValue,
 * and changes to the group list or to a group's item list also reach the owner's OnDataChanged.
 * OnDataChanged asks for a re-render only while group notifications are not suspended, so
 * BeginUpdate and EndUpdate can bracket batch edits. The active item's link is bold, and clicks on
 * disabled items are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Navigators;

public class NavBarControl : WebControl, INavBarControl
{
    /// <summary>
    /// Each nested element of the markup has its own template, named by its path under this type;
    /// the link template defaults to an a element.
    /// </summary>
    internal static readonly RenderTemplate RenderTemplate = new(typeof(NavBarControl));
    internal static readonly RenderTemplate RenderGroupTemplate = new(typeof(NavBarControl), "Group");
    internal static readonly RenderTemplate RenderGroupHeaderTemplate = new(typeof(NavBarControl), "Group.Header");
    internal static readonly RenderTemplate RenderGroupItemsTemplate = new(typeof(NavBarControl), "Group.Items");
    internal static readonly RenderTemplate RenderItemTemplate = new(typeof(NavBarControl), "Item");
    internal static readonly RenderTemplate RenderItemLinkTemplate = new(typeof(NavBarControl), "Item.Link") { DefaultRootName = "a" };

    private readonly ObservableListCollection<INavBarGroup> _groups = new();
    private INavBarItem _activeItem = null;

    public IList<INavBarGroup> Groups => _groups;
    public INavBarItem ActiveItem
    {
        get => _activeItem;
        set => SetValue(ref _activeItem, value);
    }
    /// <summary>
    /// Always reads false and ignores writes, so no find panel is ever shown.
    /// </summary>
    public bool FindPanelVisible { get => false; set { } }

    public NavBarControl()
    {
        _groups.CollectionChanged += OnDataCollectionChanged;
    }

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        using (builder.Begin(RenderTemplate, GetAttributes()))
        {
            foreach (var group in builder.Iterate(RenderGroupTemplate, Groups))
            {
                // The header is emitted only when the caption has non-whitespace text, but the
                // region is opened either way.
                using (builder.BeginRegion())
                    if (!string.IsNullOrWhiteSpace(group.Caption))
                        using (builder.Begin(RenderGroupHeaderTemplate))
                            builder.AddContent(group.Caption);

                using (builder.Begin(RenderGroupItemsTemplate))
                    foreach (var item in builder.Iterate(RenderItemTemplate, group.Items))
                        using (builder.Begin(RenderItemLinkTemplate, GetItemLinkAttributes(item), x => RenderItemLinkAttributes(x, item)))
                            RenderItemLinkContent(builder, item);
            }
        }
    }
    private void RenderItemLinkContent(DynamicRenderTreeBuilder builder, INavBarItem item)
    {
        // The cast requires items created by CreateItem; any other INavBarItem throws
        // InvalidCastException.
        var i = (Item)item;

        BlazorRenderHelper.RenderImage(builder, i.BlazorIcon);

        builder.OpenElement("span");
        builder.AddContent(i.Caption);
        builder.CloseElement();
    }
    private BlazorWebControlAttributes GetItemLinkAttributes(INavBarItem item)
    {
        // Returns null for every item except ActiveItem (== on interfaces compares references),
        // whose link gets a bold font class and style.
        BlazorWebControlAttributes a = null;

        if (ActiveItem == item)
        {
            a = new BlazorWebControlAttributes();
            BlazorFormsTypeConverter.AppendTextFont(UIFont.Bold, ref a.Class, ref a.Style, true);
        }

        return a;
    }
    private void RenderItemLinkAttributes(DynamicRenderTreeBuilder builder, INavBarItem item)
    {
        var i = (Item)item;

        // A tabindex of -1 keeps links out of the tab order, and stopping propagation keeps the
        // click from reaching onclick handlers on enclosing elements.
        builder.AddAttribute("tabindex", "-1");
        builder.AddAttribute("style", "cursor: pointer;");
        builder.AddAttribute("onclick", i.OnClick);
        builder.AddEventStopPropagationAttribute("onclick");
    }

    public INavBarGroup CreateGroup()
    {
        // Owner must be set before any property changes, because SetValue and the item list
        // handler call Owner directly.
        return new Group { Owner = this };
    }
    public INavBarItem CreateItem()
    {
        return new Item { Owner = this };
    }

    public override void BeginUpdate()
    {
        base.BeginUpdate();
        _groups.SuspendCollectionChanged();
    }
    public override void EndUpdate(bool performUpdate)
    {
        // Resumes group notifications before the base EndUpdate runs, reversing the order used in
        // BeginUpdate.
        _groups.ResumeCollectionChanged(!performUpdate);
        base.EndUpdate(performUpdate);
    }

    private void OnDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnDataChanged();
    }
    private void OnDataChanged()
    {
        // Only the group list's suspension is checked, so property and item list changes are also
        // held back during an update.
        if (!_groups.IsCollectionChangedSuspended)
            StateHasChanged();
    }

    internal class Element
    {
        public NavBarControl Owner { get; set; }
        protected bool SetValue<T>(ref T field, T value)
        {
            // Equal values return false without notifying, so assigning the same value again
            // causes no re-render.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                Owner.OnDataChanged();
                return true;
            }

            return false;
        }
    }
    internal class Group : Element, INavBarGroup
    {
        public IList<INavBarItem> Items { get; } = new ObservableListCollection<INavBarItem>();

        private object _icon;
        private string _caption;
        private bool _isVisible = true;
        private bool _expanded = true;

        public object Icon { get => _icon; set => SetValue(ref _icon, value); }
        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public bool Expanded { get => _expanded; set => SetValue(ref _expanded, value); }
        public bool IsVisible { get => _isVisible; set => SetValue(ref _isVisible, value); }

        public Group()
        {
            ((ObservableListCollection<INavBarItem>)Items).CollectionChanged += (s, e) => Owner.OnDataCollectionChanged(s, e);
        }

        public override string ToString() => Caption;
    }
    internal class Item : Element, INavBarItem
    {
        public event EventHandler Click;

        private object _icon;
        private HtmlImage _blazorIcon;
        private string _caption;
        private UIColor _color;
        private bool _isVisible = true;
        private bool _isEnabled = true;

        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public UIColor Color { get => _color; set => SetValue(ref _color, value); }
        public object Icon { get => _icon; set => SetValue(ref _icon, value); }
        /// <summary>
        /// Each read passes the cached markup field, with the current Icon and Color, to the
        /// converter, which may replace the field through the ref.
        /// </summary>
        internal HtmlImage BlazorIcon => BlazorFormsTypeConverter.RefreshImageMarkup(ref _blazorIcon, Icon, Color);
        public bool IsVisible { get => _isVisible; set => SetValue(ref _isVisible, value); }
        public bool IsEnabled { get => _isEnabled; set => SetValue(ref _isEnabled, value); }

        internal void OnClick()
        {
            // Disabled items are still rendered; only their clicks are ignored.
            if (!IsEnabled)
                return;

            Click?.Invoke(this, EventArgs.Empty);
        }
        public override string ToString() => Caption;
    }
}
