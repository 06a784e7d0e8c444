/*
 * Builds a tabbed ribbon menu in a Blazor render tree: pages hold groups, groups hold links, and
 * each link wraps an item whose visibility, enablement and check state decide what is drawn.
 * Pages, groups and items are made through the Create methods, which give each one an owner and an
 * id. Their property setters and every observed list call back into the control, which reselects a
 * page if needed and asks for a re-render. Status bar links are drawn by a separate
 * RibbonStatusBarContainer that shares these notifications, so edits to status bar items refresh
 * only that container. Only the selected page's content is emitted; the other pages appear as tab
 * headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Menus;

public class RibbonControl : ContainerControl, IRibbonControlWithMenuButton
{
    /// <summary>
    /// Counter behind GetNextId, so ids are unique only within this control instance.
    /// </summary>
    private int _nextRibbonId;
    private IRibbonPage _selectedPage;
    /// <summary>
    /// Set by Render and cleared by StateHasChangedCore, so at most one re-render request gets
    /// through between two renders.
    /// </summary>
    private bool _rendered;
    /// <summary>
    /// Stays true while every collection change since the last Render was a removal;
    /// StateHasChangedCore then waits before re-rendering.
    /// </summary>
    private bool _lastChangeIsRemoveOnly;

    public IList<IRibbonPage> Pages { get; } = new ObservableListCollection<IRibbonPage>();
    public IList<IRibbonItem> Items { get; } = new ObservableListCollection<IRibbonItem>();
    public IList<IRibbonItemLink> QuickToolbarItemLinks { get; } = new ObservableListCollection<IRibbonItemLink>();
    public IList<IRibbonItemLink> PageHeaderItemLinks { get; } = new ObservableListCollection<IRibbonItemLink>();
    public IList<IRibbonItemLink> StatusItemLinks { get; } = new ObservableListCollection<IRibbonItemLink>();
    public RibbonStatusBarContainer StatusBarContainer { get; }

    public IRibbonPage SelectedPage
    {
        get => _selectedPage;
        set => SetValue(ref _selectedPage, value);
    }

    public RibbonControl()
    {
        // The five lists below share one handler, so any insert, remove or replace on them
        // reselects the page if needed and refreshes both the ribbon and the status bar.
        StatusBarContainer = new RibbonStatusBarContainer(this);

        ((ObservableListCollection<IRibbonPage>)Pages).CollectionChanged += OnCollectionChanged;
        ((ObservableListCollection<IRibbonItem>)Items).CollectionChanged += OnCollectionChanged;
        ((ObservableListCollection<IRibbonItemLink>)QuickToolbarItemLinks).CollectionChanged += OnCollectionChanged;
        ((ObservableListCollection<IRibbonItemLink>)PageHeaderItemLinks).CollectionChanged += OnCollectionChanged;
        ((ObservableListCollection<IRibbonItemLink>)StatusItemLinks).CollectionChanged += OnCollectionChanged;
    }
    /// <summary>
    /// Marks the control as rendered and resets the removal-only flag, so both describe changes
    /// made since this render. Nothing is emitted with no pages and no MenuButtonClicked handler.
    /// The header strip appears only with two or more pages or with a handler, so a single page
    /// without a menu shows only its content.
    /// </summary>
    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        _rendered = true;
        _lastChangeIsRemoveOnly = true;

        if (Pages.Count == 0 && MenuButtonClicked is null)
            return;

        builder.OpenElement("div");
        RenderAttributes(builder);

        if (Pages.Count > 1 || MenuButtonClicked is not null)
            RenderPageHeaders(builder);

        RenderPages(builder);

        builder.CloseElement();
    }
    private void RenderPageHeaders(DynamicRenderTreeBuilder builder)
    {
        builder.OpenElement("div");
        builder.AddAttribute("class", "nav nav-tabs");
        builder.AddAttribute("role", "tablist");

        // The Menu link takes six builder calls before its close. In the else branch Skip(6)
        // stands in for them, so the page headers that follow keep the same builder positions
        // whether or not a handler is attached.
        if (MenuButtonClicked is not null)
        {
            builder.OpenElement("a");
            builder.AddAttribute("class", "nav-item nav-link");
            builder.AddAttribute("style", "cursor: pointer;");
            builder.AddAttribute("onclick", new Action(OnMenu));
            builder.AddEventStopPropagationAttribute("onclick");
            builder.AddContent("Menu");
            builder.CloseElement();
        }
        else
            builder.Skip(6);

        // Pages without any visible item get no header.
        builder.Foreach(Pages, RenderPageHeader);

        builder.CloseElement();
    }
    private void RenderPageHeader(DynamicRenderTreeBuilder builder, IRibbonPage page)
    {
        // The cast to Page means pages must come from CreatePage; the DOM id is derived from the
        // page's generated id.
        var id = GetChildId(((Page)page).Id);
        var selected = ReferenceEquals(page, SelectedPage);
        // A page whose groups hold no visible item gets no tab, even if it is the selected page.
        if (!page.Groups.SelectMany(x => x.ItemLinks).Any(x => x.Item.Visible))
            return;

        builder.OpenElementWithKey("a", page);
        builder.AddAttribute("class", "nav-item nav-link" + (selected ? " active" : ""));
        builder.AddAttribute("id", id + "-tab");
        builder.AddAttribute("aria-controls", id);
        builder.AddAttribute("aria-selected", selected ? "true" : "false");
        builder.AddAttribute("data-toggle", "tab");
        builder.AddAttribute("role", "tab");
        builder.AddAttribute("style", "cursor: pointer;");
        // A tab click goes through Page.OnClick to OnPageClick, which sets SelectedPage.
        builder.AddAttribute("onclick", new Action(((Page)page).OnClick));
        builder.AddEventStopPropagationAttribute("onclick");
        builder.AddContent(page.Caption);
        builder.CloseElement();
    }
    private void RenderPages(DynamicRenderTreeBuilder builder)
    {
        // Only the selected page is rendered. A single page with no visible items draws nothing
        // here, but with several pages the content panel is still emitted even if the selected
        // page has no visible items.
        var page = SelectedPage;
        if (page is null || Pages.Count == 1 && !page.Groups.SelectMany(x => x.ItemLinks).Any(x => x.Item.Visible))
            return;

        builder.OpenElement("div");
        builder.AddAttribute("class", "tab-content");
        RenderPage(builder, page);
        builder.CloseElement();
    }
    private void RenderPage(DynamicRenderTreeBuilder builder, IRibbonPage page)
    {
        var id = GetChildId(((Page)page).Id);
        // RenderPage is only called with SelectedPage, so selected is true here and the pane
        // always gets "active show".
        var selected = ReferenceEquals(page, SelectedPage);

        builder.OpenElement("div");

        builder.AddAttribute("class", "tab-pane fade" + (selected ? " active show" : ""));
        builder.AddAttribute("id", id ?? "");
        builder.AddAttribute("aria-labelledby", id + "-tab");
        builder.AddAttribute("role", "tabpanel");
        RenderPageContent(builder, page);
        builder.CloseElement();
    }
    private void RenderPageContent(DynamicRenderTreeBuilder builder, IRibbonPage page)
    {
        builder.OpenElement("div");
        builder.AddAttribute("class", "fluid-container text-left");

        builder.OpenElement("div");
        builder.AddAttribute("class", "row mr-0");
        builder.Foreach(page.Groups, RenderPageGroup);
        builder.CloseElement();

        builder.CloseElement();
    }
    private void RenderPageGroup(DynamicRenderTreeBuilder builder, IRibbonPageGroup group) // https://www.w3schools.com/bootstrap/bootstrap_ref_comp_navs.asp
    {
        // A group with no visible item is left out entirely, caption included.
        if (!group.ItemLinks.Any(x => x.Item.Visible))
            return;

        builder.OpenElementWithKey("div", group);
        builder.AddAttribute("class", "col-md-auto");

        RenderPageGroupLinks(builder, group);

        builder.OpenElement("div");
        builder.AddAttribute("class", "section-label text-center");
        builder.AddContent(group.Caption);
        builder.CloseElement();

        builder.CloseElement();
    }
    private void RenderPageGroupLinks(DynamicRenderTreeBuilder builder, IRibbonPageGroup group)
    {
        builder.OpenElement("div");
        builder.AddAttribute("class", "elements text-center");
        builder.Foreach(group.ItemLinks, RenderLink);
        builder.CloseElement();
    }
    private void RenderLink(DynamicRenderTreeBuilder builder, IRibbonItemLink link)
    {
        // Items must come from CreateItem; any other IRibbonItem implementation makes this cast
        // throw InvalidCastException.
        var item = (Item)link.Item;
        if (!link.Item.Visible)
            return;

        builder.OpenElementWithKey("div", link);
        builder.AddAttribute("class", "one-element large-element");

        builder.OpenElement("a");
        builder.AddAttribute("tabindex", "-1");

        // The checked class is added only for a CheckedItem whose Checked is true.
        if (link.Item.ItemType == RibbonItemType.CheckButton && link.Item is CheckedItem checkedItem && checkedItem.Checked)
            builder.AddAttribute("class", "checked");

        // Disabled items get no click handler. Together with the class attribute, Skip(2) makes
        // the disabled branch as many builder steps as the three calls of the enabled branch, so
        // the icon and caption keep their positions.
        if (item.Enabled)
        {
            builder.AddAttribute("style", "cursor: pointer;");
            builder.AddAttribute("onclick", new Action(item.OnClick));
            builder.AddEventStopPropagationAttribute("onclick");
        }
        else
        {
            builder.AddAttribute("class", "text-muted disabled");
            builder.Skip(2);
        }

        BlazorRenderHelper.RenderImage(builder, item.BlazorIcon, null);

        builder.OpenElement("div");
        builder.AddContent(link.Item.Caption);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Reachable only from the Menu link, which is drawn only when a handler exists.
    /// </summary>
    private void OnMenu()
    {
        MenuButtonClicked?.Invoke(this, EventArgs.Empty);
    }
    private void OnPageClick(Page page)
    {
        SelectedPage = page;
    }
    /// <summary>
    /// Also receives changes from every page's Groups and every group's ItemLinks. The &amp;= keeps
    /// the flag true only while every change since the last Render is a Remove: a page removal
    /// followed by an item insert makes it false until the next Render. If the selected page was
    /// removed, or none was selected, the first page is chosen, or null when Pages is empty.
    /// Writing the field directly bypasses the setter's notification, so OnDataChanged(null) does
    /// the refresh.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _lastChangeIsRemoveOnly &= e.Action == NotifyCollectionChangedAction.Remove;

        if (_selectedPage is null || !Pages.Contains(_selectedPage))
            _selectedPage = Pages.FirstOrDefault();
        OnDataChanged(null);
    }
    /// <summary>
    /// Routes refreshes. Null, from a collection change, refreshes both the ribbon and the status
    /// bar. A status bar item refreshes only the status bar. Any other element, such as a page
    /// caption or a page item's Visible, refreshes only the ribbon.
    /// </summary>
    private void OnDataChanged(RibbonElement ribbonElement)
    {
        var isStatusBarItem = (ribbonElement as Item)?.IsStatusBarItem ?? false;
        if (ribbonElement is null || !isStatusBarItem)
            StateHasChanged();

        if ((ribbonElement is null || isStatusBarItem))
            StatusBarContainer.OnDataChanged();
    }

    /// <summary>
    /// Forwarded so that batched updates also hold back the status bar.
    /// </summary>
    public override void BeginUpdate()
    {
        base.BeginUpdate();
        StatusBarContainer.BeginUpdate();
    }
    public override void EndUpdate(bool performUpdate)
    {
        base.EndUpdate(performUpdate);
        StatusBarContainer.EndUpdate(performUpdate);
    }

    /// <summary>
    /// Requests made before the first render, or repeated before the next Render, are dropped
    /// because _rendered is false. When _lastChangeIsRemoveOnly holds, the re-render waits 125 ms.
    /// Property changes never touch that flag, so after a render it stays true and they are delayed
    /// too.
    /// </summary>
    protected override async void StateHasChangedCore()
    {
        if (!_rendered)
            return;
        _rendered = false;

        if (_lastChangeIsRemoveOnly)
            await Task.Delay(125); // Workaround: https://github.com/dotnet/aspnetcore/issues/10142

        base.StateHasChangedCore();
    }

    /// <summary>
    /// Whether a handler is attached decides if the Menu link and header strip are drawn;
    /// subscribing does not itself request a render.
    /// </summary>
    public event EventHandler MenuButtonClicked;

    /// <summary>
    /// The new element is not added anywhere: the caller places it in Pages or in a group. Owner
    /// must stay set because the element's setters call back into it.
    /// </summary>
    public IRibbonPageGroup CreatePageGroup()
    {
        return new PageGroup
        {
            Owner = this,
            Id = GetNextId()
        };
    }
    /// <summary>
    /// Page's constructor hooks Groups, but the handler reads Owner only when it fires, so the
    /// initializer's later Owner assignment is enough.
    /// </summary>
    public IRibbonPage CreatePage()
    {
        return new Page
        {
            Owner = this,
            Id = GetNextId()
        };
    }
    /// <summary>
    /// Only CheckButton gets its own class; every other requested type yields a plain Item.
    /// </summary>
    public IRibbonItem CreateItem(RibbonItemType type)
    {
        if (type == RibbonItemType.CheckButton)
            return new CheckedItem
            {
                Owner = this,
                Id = GetNextId()
            };

        return new Item
        {
            Owner = this,
            Id = GetNextId()
        };
    }
    private IRibbonItemLink CreateLink(IRibbonItem item)
    {
        return new ItemLink(item);
    }
    /// <summary>
    /// Pre-increments, so the first id ends in 1, and every Create call of any kind takes the next
    /// number.
    /// </summary>
    private string GetNextId()
    {
        return "elmevex-ribbon-element-" + ++_nextRibbonId;
    }

    public IRibbonItemLink InsertQuickToolbarItemLink(int index, IRibbonItem item)
    {
        return InsertLink(index, item, QuickToolbarItemLinks);
    }
    public IRibbonItemLink InsertPageHeaderItemLink(int index, IRibbonItem item)
    {
        return InsertLink(index, item, PageHeaderItemLinks);
    }
    /// <summary>
    /// Marks the item so that its later property changes refresh only the status bar; nothing here
    /// clears the mark.
    /// </summary>
    public IRibbonItemLink InsertStatusItemLink(int index, IRibbonItem item)
    {
        ((Item)item).IsStatusBarItem = true;
        return InsertLink(index, item, StatusItemLinks);
    }
    /// <summary>
    /// Each call makes a new ItemLink, so one item can be linked in several lists, and all of them
    /// share its caption and visibility. The insert raises CollectionChanged, which triggers the
    /// refresh.
    /// </summary>
    private IRibbonItemLink InsertLink(int index, IRibbonItem item, IList<IRibbonItemLink> links)
    {
        var link = CreateLink(item);
        links.Insert(index, link);
        return link;
    }

    /// <summary>
    /// Common base of pages, groups and items; Owner and Id are set by the Create methods.
    /// </summary>
    internal class RibbonElement
    {
        public RibbonControl Owner { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// Notifies the owner only when the value differs by the default equality comparer. Setting
        /// Caption from "Save" to "Save" returns false and causes no refresh.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                Owner.OnDataChanged(this);
                return true;
            }
            return false;
        }
    }
    internal class Page : RibbonElement, IRibbonPage
    {
        private object _icon;
        private string _caption;

        public object Icon { get => _icon; set => SetValue(ref _icon, value); }
        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public IList<IRibbonPageGroup> Groups { get; } = new ObservableListCollection<IRibbonPageGroup>();

        public Page()
        {
            ((ObservableListCollection<IRibbonPageGroup>)Groups).CollectionChanged += (s, e) => Owner.OnCollectionChanged(s, e);
        }

        /// <summary>
        /// Called by the tab header's click handler.
        /// </summary>
        internal void OnClick()
        {
            Owner.OnPageClick(this);
        }

        public override string ToString()
        {
            return Caption;
        }
    }
    internal class PageGroup : RibbonElement, IRibbonPageGroup
    {
        private object _icon;
        private string _caption;

        public object Icon { get => _icon; set => SetValue(ref _icon, value); }
        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public IList<IRibbonItemLink> ItemLinks { get; } = new ObservableListCollection<IRibbonItemLink>();

        public PageGroup()
        {
            ((ObservableListCollection<IRibbonItemLink>)ItemLinks).CollectionChanged += (s, e) => Owner.OnCollectionChanged(s, e);
        }

        /// <summary>
        /// Goes through the owner so the link is built the same way as the ribbon's own lists.
        /// </summary>
        public IRibbonItemLink InsertItemLink(int index, IRibbonItem item)
        {
            return Owner.InsertLink(index, item, ItemLinks);
        }
        public override string ToString()
        {
            return Caption;
        }
    }
    internal class Item : RibbonElement, IRibbonItem
    {
        private object _icon;
        private string _caption;
        private UIColor _color;
        private bool _enabled = true;
        private bool _visible = true;
        private string _shortcutKeyDisplayString;

        private HtmlImage _blazorIcon;

        /// <summary>
        /// Returns the owning ribbon.
        /// </summary>
        public object Control => Owner;
        public event EventHandler Click;

        /// <summary>
        /// Set by InsertStatusItemLink and read by OnDataChanged to pick which control to refresh.
        /// </summary>
        internal bool IsStatusBarItem { get; set; }

        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public UIColor Color { get => _color; set => SetValue(ref _color, value); }
        public object Icon { get => _icon; set => SetValue(ref _icon, value); }
        /// <summary>
        /// Recomputed from Icon and Color on each read, with the cached field passed by ref.
        /// </summary>
        internal HtmlImage BlazorIcon => BlazorFormsTypeConverter.RefreshImageMarkup(ref _blazorIcon, Icon, Color);
        public bool Enabled { get => _enabled; set => SetValue(ref _enabled, value); }
        public bool Visible { get => _visible; set => SetValue(ref _visible, value); }
        public string ShortcutKeyDisplayString { get => _shortcutKeyDisplayString; set => SetValue(ref _shortcutKeyDisplayString, value); }

        /// <summary>
        /// Nothing in Item assigns it, so a plain Item reports the enum's default value;
        /// CheckedItem overrides it.
        /// </summary>
        public virtual RibbonItemType ItemType { get; }
        /// <summary>
        /// LayoutStyle and Alignment are plain properties: changing them calls no SetValue and
        /// requests no re-render.
        /// </summary>
        public RibbonItemLayoutStyle LayoutStyle { get; set; }
        public RibbonItemLinkAlignment Alignment { get; set; }

        /// <summary>
        /// This guard matters because the status bar attaches onclick even to disabled items.
        /// </summary>
        internal void OnClick()
        {
            if (!Enabled || !Visible)
                return;

            Click?.Invoke(this, EventArgs.Empty);
        }
        public override string ToString()
        {
            return Caption;
        }
    }
    /// <summary>
    /// Immutable wrapper; the same item may sit behind many links.
    /// </summary>
    internal class ItemLink : IRibbonItemLink
    {
        public IRibbonItem Item { get; }
        public ItemLink(IRibbonItem item)
        {
            Item = item;
        }
    }
    /// <summary>
    /// Checked goes through SetValue, so toggling it re-renders the ribbon and updates the checked
    /// class.
    /// </summary>
    internal class CheckedItem : Item, IRibbonCheckButtonItem
    {
        private bool _checked;

        public override RibbonItemType ItemType => RibbonItemType.CheckButton;
        public bool Checked { get => _checked; set => SetValue(ref _checked, value); }
    }
}
