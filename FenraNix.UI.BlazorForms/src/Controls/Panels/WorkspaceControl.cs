/*
 * Lays out pages in a docking workspace: each page sits in a tabbed page container, and containers
 * sit in a tree of row and column groups under RootGroup. Pages enter and leave through the Pages
 * list, whose insert and remove hooks place each page in a container, pick the active page and
 * prune empty containers and groups. Moves, tab reorders, resizes and focus changes come back from
 * browser script as local ids, through the JS-invokable ScriptObject, and are resolved by
 * searching the tree. When the browser window is 1400 pixels wide or less, every page is gathered
 * into one extra container. Each page remembers its former container so the tree can be restored
 * when the window widens. Layout can be saved and restored as a DockLayoutModel tree of page ids,
 * orientations and sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Components.States;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Panels
{
    public class WorkspaceControl : ContainerControl, IDockPagesControl, IResponsiveWebControl
    {
        /// <summary>
        /// Where a dragged page lands relative to a target container; the script sends it as an
        /// int. Inside joins the container's tabs, and the other values split the container on that
        /// side.
        /// </summary>
        private enum DockIndex : int
        {
            Inside = 0,
            Left = 1,
            Top = 2,
            Right = 3,
            Bottom = 4
        }

        /// <summary>
        /// A node of the dock tree. Size is the node's share of its parent group, and after
        /// OptimizeStructure the shares in a group add up to about 1; rendering uses it as the
        /// flex-grow value.
        /// </summary>
        private interface IDockGroupElement
        {
            int LocalId { get; }
            IDockGroupElement Owner { get; set; }
            IList<IDockGroupElement> Elements { get; }
            double Size { get; set; }
        }

        private sealed class DockGroup : IDockGroupElement
        {
            public int LocalId { get; }
            public IDockGroupElement Owner { get; set; }
            public bool IsVertical { get; set; }
            public IList<IDockGroupElement> Elements { get; }
            public double Size { get; set; }

            public DockGroup(int localId)
            {
                LocalId = localId;

                // The list is given accessors to each element's Owner, so adding an element to a
                // group links it back to that group.
                Elements = new OwnerListCollection<IDockGroupElement, IDockGroupElement>(this,
                    x => x.Owner,
                    (x, v) => x.Owner = v);
            }
        }

        private sealed class PageCollection : ListCollection<IDockElement>
        {
            private readonly WorkspaceControl _workspace;

            public PageCollection(WorkspaceControl workspace)
            {
                _workspace = workspace;
            }

            /// <summary>
            /// Runs when a page is added to the workspace's Pages. A page made by a container of
            /// this workspace joins that container's tabs; any other page goes to the default
            /// container. While the small-screen container exists, the page then moves into it, and
            /// its former container is recorded so it can go back there later.
            /// </summary>
            protected override void OnItemInserted(int index, IDockElement item)
            {
                var page = (Page)item;
                var oldOwner = page.Owner;
                using var sectionUpdate = _workspace.BeginLayoutUpdate(true);

                if (oldOwner.Parent != _workspace)
                    _workspace.ChangePageOwner(page, _workspace.GetOrPrepareDefaultPageContainer());
                else
                    oldOwner.Pages.Add(page);

                if (_workspace._smallScreenPageContainer != null)
                    _workspace.ChangePageOwner(page, _workspace._smallScreenPageContainer);

                // The first page added becomes the active page.
                if (_workspace.ActivePage == null)
                    _workspace.ActivePage = page;
            }
            /// <summary>
            /// Removing a page can leave its container empty, so the tree is pruned. If the removed
            /// page was active, the first visible page takes its place.
            /// </summary>
            protected override void OnItemRemoved(int index, IDockElement item)
            {
                var page = (Page)item;
                var owner = page.Owner;

                using var sectionUpdate = _workspace.BeginLayoutUpdate(true);
                owner.Pages.Remove(page);
                _workspace.OptimizeStructure(_workspace.RootGroup);

                if (_workspace.ActivePage == page)
                    _workspace.ActivePage = _workspace.Pages.FirstOrDefault(x => x.VisualController.IsVisible);
            }
        }
        private sealed class PageContainer : TabbedControl, IDockGroupElement
        {
            IDockGroupElement IDockGroupElement.Owner { get; set; }
            /// <summary>
            /// Containers are the leaves of the tree, so recursive walks over Elements stop at
            /// them.
            /// </summary>
            IList<IDockGroupElement> IDockGroupElement.Elements => Array.Empty<IDockGroupElement>();

            public WorkspaceControl Workspace { get; }
            public DockGroup Owner => (DockGroup)((IDockGroupElement)this).Owner;
            public int LocalId { get; }
            public double Size { get; set; }

            public PageContainer(WorkspaceControl workspaceControl, int localId)
            {
                Workspace = workspaceControl;
                LocalId = localId;
            }

            protected override void ResolvePageHeaderAttributes(ITabbedPage page, BlazorWebControlAttributes attributes)
            {
                base.ResolvePageHeaderAttributes(page, attributes);

                // The page-id attribute carries the page's local id into the DOM, and the script
                // sends it back to OnPageFocused, OnPageMoved and OnPageReordered.
                attributes.Add("page-id", ((WorkspaceControl.Page)page).LocalPageId.ToString());
            }

            /// <summary>
            /// Pages draw their ids from the same counter as groups and containers, so every id in
            /// the tree is distinct.
            /// </summary>
            public override ITabbedPage CreatePage() => new WorkspaceControl.Page(this, ++Workspace._nextLocalId);
            /// <summary>
            /// Clicking a tab goes through the workspace's ActivePage setter, which also selects
            /// the tab in its container.
            /// </summary>
            protected override void OnPageClick(ITabbedPage page) => Workspace.ActivePage = (WorkspaceControl.Page)page;
        }
        private sealed class Page : TabbedControl.Page, IDockElement
        {
            public event EventHandler CloseButtonClicked;
            public event EventHandler Closed;

            public int LocalPageId { get; }
            public PageContainer FullScreenOwner { get; set; }
            /// <summary>
            /// Only one page in the whole workspace counts as active, not the selected tab of each
            /// container.
            /// </summary>
            internal override bool IsActive => ((PageContainer)Owner).Workspace.ActivePage == this;

            public Page(TabbedControl owner, int localId)
                : base(owner)
            {
                LocalPageId = localId;
            }

            /// <summary>
            /// Removing the page from the workspace's Pages runs PageCollection.OnItemRemoved,
            /// which does the cleanup.
            /// </summary>
            public void Close() => ((PageContainer)Owner).Workspace.Pages.Remove(this);
            public void Activate() => ((PageContainer)Owner).Workspace.ActivePage = this;
        }

        /// <summary>
        /// A single counter gives ids to groups, containers and pages. Splitter ids and group-id
        /// attributes depend on these ids being unique.
        /// </summary>
        private int _nextLocalId;
        private ElementReference _elementReference;
        /// <summary>
        /// Reset when a new element reference is captured, so the next render after that creates a
        /// fresh reference to pass to the script.
        /// </summary>
        private DotNetObjectReference<ScriptObject> _scriptObjectReference;
        private IDockElement _activePage;
        /// <summary>
        /// Set only while the collapsed mode has gathered pages from more than one container. It is
        /// never part of the RootGroup tree and is held only in Children.
        /// </summary>
        private PageContainer _smallScreenPageContainer;

        public event EventHandler ActivePageChanging, ActivePageChanged;

        private DockGroup RootGroup { get; set; }

        /// <summary>
        /// On a change, the Changing event fires first. The previous page is told its visibility
        /// changed, and the new page is either notified directly, if its container already shows
        /// it, or selected in its container. ActivePageChanged fires even if one of these steps
        /// throws.
        /// </summary>
        public IDockElement ActivePage
        {
            get => _activePage;
            set
            {
                var prev = (Page)_activePage;

                if (_activePage != value)
                {
                    ActivePageChanging?.Invoke(this, EventArgs.Empty);

                    _activePage = value;
                    try
                    {
                        if (prev != null)
                            prev.VisualController.OnVisibleChanged();

                        if (_activePage != null)
                        {
                            var newVisiblePage = (Page)_activePage;
                            if (newVisiblePage.Owner.ActivePage == newVisiblePage)
                                newVisiblePage.VisualController.OnVisibleChanged();
                            else
                                newVisiblePage.Owner.ActivePage = newVisiblePage;
                        }
                    }
                    finally
                    {
                        ActivePageChanged?.Invoke(this, EventArgs.Empty);
                    }

                    StateHasChanged();
                }
            }
        }
        public IList<IDockElement> Pages { get; }

        public bool AllowPageClose
        {
            get => false;
            set { }
        }

        public object Layout
        {
            get => CaptureLayout(RootGroup);
            set => RestoreLayout(value);
        }

        /// <summary>
        /// The comparison is lifted over a nullable width, so with no BrowserWindow it yields false
        /// and the full layout is used. A width of exactly 1400 collapses.
        /// </summary>
        private bool IsCollapsedPreferred => BrowserWindow?.Width <= 1400;
        private bool IsCollapsed { get; set; }

        public WorkspaceControl()
        {
            Pages = new PageCollection(this);
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            // The layout mode is refreshed before building, so the tree rendered always matches
            // the current window width.
            RefreshLayoutMode();

            builder.OpenElement("div");
            RenderAttributes(builder);

            if (!IsCollapsed)
            {
                builder.SkipLines(86);
                builder.OpenElement("div"); builder.AddAttribute("class", CssClasses.WorkspaceBackstage); builder.CloseElement();

                if (RootGroup != null)
                    RenderElement(builder, RootGroup);
            }
            else if (Pages.Count > 0)
            {
                builder.SkipLines(99);
                // If all pages already shared one container when the workspace collapsed, no
                // small-screen container was made, and the first page's own container is shown
                // instead.
                var container = _smallScreenPageContainer ?? ((Page)Pages[0]).Owner;
                RenderChild(builder, container);
            }

            builder.CloseElement();
        }
        /// <summary>
        /// A container renders as its tabbed control, rebuilt with the workspace since page moves
        /// resume the containers' layout without rendering them. A group lays its elements out in
        /// a row (a column when vertical), each sized by its share of the group, with a splitter
        /// between each two neighbours named by their local ids ("12-15") for the script's resize
        /// reports.
        /// </summary>
        private void RenderElement(DynamicRenderTreeBuilder builder, IDockGroupElement element)
        {
            if (element is PageContainer container)
            {
                builder.AddWebControl(container, true);
                return;
            }

            var group = (DockGroup)element;
            builder.OpenElementWithKey("div", group);
            builder.AddAttribute("class", CssClasses.WorkspaceGroup + " " + (group.IsVertical ? CssClasses.WorkspaceGroupVertical : CssClasses.WorkspaceGroupHorizontal));

            IDockGroupElement previous = null;
            foreach (var child in builder.Iterate(group.Elements))
            {
                if (previous != null)
                {
                    // Example: between elements 12 and 15 the id is "12-15". OnGroupResize splits
                    // it on '-' to find both neighbours.
                    var splitterId = previous.LocalId + "-" + child.LocalId;
                    builder.OpenElementWithKey("div", splitterId);
                    builder.AddAttribute("class", CssClasses.WorkspaceSplitter + " " + (group.IsVertical ? CssClasses.WorkspaceSplitterVertical : CssClasses.WorkspaceSplitterHorizontal));
                    builder.AddAttribute("splitter-id", splitterId);
                    builder.CloseElement();
                }
                else
                    builder.Skip(3);

                builder.OpenElementWithKey("div", child);
                builder.AddAttribute("class", CssClasses.WorkspaceElement);
                builder.AddAttribute("group-id", child.LocalId.ToString(CultureInfo.InvariantCulture));
                // The invariant culture keeps the decimal point a dot in the CSS. A share of 0.25
                // renders as "flex: 0.25 1 0px;".
                builder.AddAttribute("style", "flex: " + child.Size.ToString(CultureInfo.InvariantCulture) + " 1 0px;");
                using (builder.BeginRegion())
                    RenderElement(builder, child);
                builder.CloseElement();

                previous = child;
            }

            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, CssClasses.Workspace);
        }
        protected override void RenderAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderAttributes(builder);
            // A newly captured element invalidates the object reference handed to the script.
            // Disposing it here makes OnAfterRenderAsync create a new one for the next init call.
            builder.AddElementReferenceCapture(x =>
            {
                _scriptObjectReference?.Dispose();
                _scriptObjectReference = null;
                _elementReference = x;
            });
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Init runs after every render, not only the first, with the current element and
            // script object reference.
            _scriptObjectReference ??= DotNetObjectReference.Create(new ScriptObject(this));
            await InvokeJsVoidAsync("FenraNix.Workspace.init", _elementReference, _scriptObjectReference).ConfigureAwait(false);
        }
        protected override ValueTask OnComponentDisposedAsync()
        {
            // Disposing the reference stops further script callbacks from reaching this control.
            _scriptObjectReference?.Dispose();
            _scriptObjectReference = null;

            return base.OnComponentDisposedAsync();
        }

        /// <summary>
        /// Builds the model recursively. A null element, such as a missing root, yields an empty
        /// model. The root records the workspace's active page, and each container records its page
        /// ids and its own selected page instead.
        /// </summary>
        private DockLayoutModel CaptureLayout(IDockGroupElement element)
        {
            if (element == null)
                return new DockLayoutModel();

            var result = new DockLayoutModel
            {
                IsVertical = (element as DockGroup)?.IsVertical,
                Size = element.Size,
                ActivePage = element == RootGroup ? ActivePage?.Id : null
            };
            if (element is PageContainer container)
            {
                result.Pages.AddRange(container.Pages.Select(x => ((Page)x).Id));
                result.ActivePage = ((Page)container.ActivePage)?.Id;
            }
            else if (element is DockGroup group)
                result.Children.AddRange(group.Elements.Select(CaptureLayout));

            return result;
        }
        private void RestoreLayout(object layout)
        {
            // Any value that is not a DockLayoutModel is ignored and leaves the layout unchanged.
            if (!(layout is DockLayoutModel root))
                return;

            using var sectionUpdate = BeginLayoutUpdate(true);
            // A snapshot of the pages. Each page placed by the layout is removed from it, so the
            // pages left over can be given a home afterwards.
            var pages = Pages.ToList();
            var activePageId = root.ActivePage;

            // Clear Current Layout
            if (RootGroup != null)
                ClearStructure(RootGroup);

            // Cleared without events, so the ActivePage assignment below counts as a change with
            // no previous page.
            _activePage = null;

            // Create new Structure
            var rootGroup = CreateGroup();
            // Builds the tree iteratively. A model with pages becomes a container inside its
            // group; otherwise each child model becomes a child group. Children are added to their
            // group before being pushed, so the stack's order does not change sibling order.
            var stack = new Stack<(DockLayoutModel GroupLayout, DockGroup Group)>();
            stack.Push((root, rootGroup));

            while (stack.Count > 0)
            {
                var (groupLayout, group) = stack.Pop();

                if (groupLayout.Pages.Count > 0) // Container
                {
                    var container = CreatePageContainer();

                    foreach (var pageId in groupLayout.Pages)
                    {
                        // Ids that match no page are skipped. A page listed twice lands only in
                        // the first container, because it is taken out of the snapshot once
                        // placed.
                        var i = pages.IndexOf(x => x.Id == pageId);
                        if (i >= 0)
                        {
                            ChangePageOwner((Page)pages[i], container);
                            pages.RemoveAt(i);
                        }
                    }

                    if (groupLayout.ActivePage != null)
                    {
                        var page = container.Pages.Cast<Page>().FirstOrDefault(x => x.Id == groupLayout.ActivePage);
                        container.ActivePage = page;
                    }

                    group.Elements.Add(container);
                }
                else // Group
                {
                    foreach (var childGroupLayout in groupLayout.Children)
                    {
                        var childGroup = CreateGroup();
                        childGroup.IsVertical = childGroupLayout.IsVertical == true;
                        // Example: a fixed child of size 0.3 gets 0.5, and a child with no size
                        // gets 0. OptimizeStructure later replaces any share below 0.05 with an
                        // even share.
                        childGroup.Size = childGroupLayout.IsFixed && childGroupLayout.Size > 0 ? 0.5 : childGroupLayout.Size ?? 0;
                        group.Elements.Add(childGroup);
                        stack.Push((childGroupLayout, childGroup));
                    }
                }
            }

            RootGroup = rootGroup;

            // Add Left Pages
            if (pages.Count > 0)
            {
                // Pages the layout never mentions go to the first container in the new tree. If
                // there is none, a fresh root group with one container replaces the restored tree.
                var container = GetOrPrepareDefaultPageContainer(false);
                foreach (Page page in pages)
                    ChangePageOwner(page, container);
            }

            // The layout's active page is used if it still exists; otherwise the first page is
            // chosen.
            var activePage = activePageId != null ? Pages.FirstOrDefault(x => x.Id == activePageId) : null;
            if (activePage == null)
                activePage = Pages.FirstOrDefault();

            ActivePage = activePage;

            // Structure optimization
            OptimizeStructure(RootGroup);
        }

        /// <summary>
        /// Returns true only when the collapsed or full mode flipped, which tells
        /// OnBrowserWindowSizeChanged to re-render.
        /// </summary>
        private bool RefreshLayoutMode()
        {
            var useCollapsedMode = IsCollapsedPreferred;
            if (useCollapsedMode == IsCollapsed)
                return false;

            IsCollapsed = useCollapsedMode;

            if (Pages.Count == 0)
                return true;

            using var sectionUpdate = BeginLayoutUpdate();
            if (IsCollapsed)
            {
                // Group to one container
                var defaultContainer = ((Page)Pages[0]).Owner;
                // If every page already shares the first page's container, nothing moves and no
                // small-screen container is made.
                if (Pages.All(x => ((Page)x).Owner == defaultContainer))
                    return true;

                // The small-screen container is added to Children for rendering but not to the
                // tree. ChangePageOwner records each page's former container as it moves in.
                _smallScreenPageContainer = new PageContainer(this, ++_nextLocalId);
                Children.Add(_smallScreenPageContainer);

                foreach (Page page in Pages)
                    ChangePageOwner(page, _smallScreenPageContainer);

                _smallScreenPageContainer.ActivePage = (Page)ActivePage;
            }
            else
            {
                // Restore old owners
                foreach (Page page in Pages)
                {
                    // Pages added while collapsed also have a FullScreenOwner, from
                    // GetOrPrepareDefaultPageContainer, so they land in the tree too.
                    if (page.FullScreenOwner != null)
                        ChangePageOwner(page, page.FullScreenOwner);
                }

                if (_smallScreenPageContainer != null)
                {
                    // Remove Small Screen Container
                    OnChildRemoved(_smallScreenPageContainer);
                    _smallScreenPageContainer = null;

                    // Reselects the active page inside the container it returned to, since its
                    // container's selected tab may differ.
                    if (ActivePage is Page activePage)
                        activePage.Owner.ActivePage = activePage;
                }

                // Structure optimization
                OptimizeStructure(RootGroup);
            }

            return true;
        }
        /// <summary>
        /// Skipped in collapsed mode. Otherwise it removes empty containers and groups bottom-up
        /// and rescales the survivors' sizes so they sum to 1, with each kept at 0.05 or more.
        /// </summary>
        private void OptimizeStructure(DockGroup group)
        {
            if (IsCollapsed)
                return;

            using var sectionUpdate = BeginLayoutUpdate();

            // Walks backwards so RemoveAt does not shift elements not yet visited. A child group
            // is pruned first and then dropped if it ended up empty.
            for (var index = group.Elements.Count - 1; index >= 0; index--)
            {
                switch (group.Elements[index])
                {
                    case PageContainer container:
                    {
                        if (container.Pages.Count == 0)
                        {
                            group.Elements.RemoveAt(index);
                            Children.Remove(container);
                        }

                        break;
                    }
                    case DockGroup childGroup:
                    {
                        OptimizeStructure(childGroup);
                        if (childGroup.Elements.Count == 0)
                            group.Elements.RemoveAt(index);

                        break;
                    }
                }
            }

            if (group.Elements.Count > 0)
            {
                var avgSize = 1d / group.Elements.Count;
                var totalSize = 0d;

                foreach (var element in group.Elements)
                {
                    // Shares below 0.05, including the 0 given to new containers, are replaced by
                    // an even share.
                    if (element.Size < 0.05)
                        element.Size = avgSize;

                    totalSize += element.Size;
                }

                // Example: sizes 0.9, 0.9, 0.06 total 1.86 and scale to 0.484, 0.484, 0.032. The
                // last is raised to 0.05, and the 0.018 added is taken from the largest, the first
                // of the tie, leaving 0.466, 0.484, 0.05.
                if (Math.Abs(1 - totalSize) > 0.001)
                {
                    var diff = 0d;

                    foreach (var element in group.Elements)
                    {
                        element.Size /= totalSize;
                        if (element.Size < 0.05)
                        {
                            diff += 0.05 - element.Size;
                            element.Size = 0.05;
                        }
                    }

                    var firstElement = group.Elements.OrderByDescending(x => x.Size).First();
                    firstElement.Size -= diff;
                }
            }
        }

        /// <summary>
        /// Takes every container in the tree out of Children. Pages keep their container until
        /// ChangePageOwner moves them.
        /// </summary>
        private void ClearStructure(DockGroup group)
        {
            using var sectionUpdate = BeginLayoutUpdate();
            foreach (var element in group.Elements.Recursive(x => x.Elements).OfType<PageContainer>())
                Children.Remove(element);
        }

        private void MovePage(Page page, PageContainer pages, DockIndex dockPlace, int? index)
        {
            // Dropping a page into its own container with no index does nothing, as does splitting
            // off a container's only page, which would leave that container empty.
            if (page == null || pages == null || (page.Owner == pages && index == null && (dockPlace == DockIndex.Inside || pages.Pages.Count <= 1)))
                return;

            using var sectionUpdate = BeginLayoutUpdate(true);
            var oldPageOwner = page.Owner;
            if (dockPlace != DockIndex.Inside)
            {
                // Split to correct place
                var oldParent = pages.Owner;
                var oldParentDockIndex = oldParent.Elements.IndexOf(pages);
                // True when the drop needs a column, meaning Top or Bottom.
                var targetParentDockIndex = dockPlace == DockIndex.Top || dockPlace == DockIndex.Bottom;

                // If the parent already runs the right way, the new container is inserted beside
                // the target, after it for Right or Bottom. Otherwise the target is replaced at
                // its index by a new group of the needed orientation, holding the target and the
                // new container.
                if (oldParent.IsVertical == targetParentDockIndex)
                {
                    var isSecondPart = dockPlace == DockIndex.Right || dockPlace == DockIndex.Bottom;

                    pages = CreatePageContainer();
                    oldParent.Elements.Insert(oldParentDockIndex + (isSecondPart ? 1 : 0), pages);
                }
                else
                {
                    oldParent.Elements.Remove(pages);

                    var newParent = CreateGroup();
                    newParent.IsVertical = targetParentDockIndex;
                    newParent.Elements.Add(pages);
                    // A size of 0 makes OptimizeStructure give the target an even share in its new
                    // group; the new container starts at 0 too.
                    pages.Size = 0;

                    pages = CreatePageContainer();
                    newParent.Elements.Insert(dockPlace == DockIndex.Right || dockPlace == DockIndex.Bottom ? 1 : 0, pages);

                    oldParent.Elements.Insert(oldParentDockIndex, newParent);
                }
            }

            // Change Owner
            oldPageOwner.SuspendLayout();
            // Both containers are suspended while the page moves and the old container may be
            // pruned. They are resumed with false, leaving the re-render to StateHasChanged.
            pages.SuspendLayout();

            ChangePageOwner(page, pages, index);

            // Structure optimization
            OptimizeStructure(RootGroup);

            ActivePage = page;
            pages.ActivePage = page;

            pages.ResumeLayout(false);
            oldPageOwner.ResumeLayout(false);
            StateHasChanged();
        }
        /// <summary>
        /// Applies a splitter drag to two neighbours. Null elements or negative sizes are ignored.
        /// Neither share can be pushed below 0.05 unless it was already smaller.
        /// </summary>
        private void ResizeElements(IDockGroupElement a, double aSize, IDockGroupElement b, double bSize)
        {
            if (a == null || b == null || aSize < 0 || bSize < 0)
                return;

            aSize = Math.Max(aSize, Math.Min(0.05, a.Size));
            bSize = Math.Max(bSize, Math.Min(0.05, b.Size));

            var totalSize = a.Size + b.Size;
            var totalNewSize = Math.Round(aSize, 2) + Math.Round(bSize, 2); // For free space after rounding
            a.Size = aSize;
            // b absorbs the difference between the pair's old total and the rounded new total.
            // Example: with a at 0.3 and b at 0.2, a request of 0.4 and 0.2 sets a to 0.4 and b to
            // 0.2 + (0.5 - 0.6) = 0.1.
            b.Size = bSize + (totalSize - totalNewSize);

            OptimizeStructure(RootGroup);
            StateHasChanged();
        }

        private void ChangePageOwner(Page page, PageContainer newOwner, int? index = null)
        {
            var prevOwner = page.Owner;
            page.Owner?.Pages.Remove(page);

            page.Owner = newOwner;
            // A null index fails the comparison, and an out-of-range index is treated the same
            // way; in both cases the page is appended.
            if (index >= 0 && index <= newOwner.Pages.Count)
                newOwner.Pages.Insert(index.Value, page);
            else
                newOwner.Pages.Add(page);

            // A former container is remembered only when a page moves into the small-screen
            // container; any other move clears it.
            if (_smallScreenPageContainer == newOwner)
                page.FullScreenOwner = (PageContainer)prevOwner;
            else
                page.FullScreenOwner = null;
        }

        private DockGroup CreateGroup()
        {
            return new DockGroup(++_nextLocalId);
        }
        /// <summary>
        /// Containers are added to Children so they render as child controls; groups are not
        /// controls.
        /// </summary>
        private PageContainer CreatePageContainer()
        {
            var container = new PageContainer(this, ++_nextLocalId);
            Children.Add(container);

            return container;
        }
        /// <summary>
        /// By default this is the active page's container, or the container it left when the
        /// workspace collapsed. Without an active page, or when useActivePage is false, it is the
        /// first container found in the tree, creating a root group and container if there is none.
        /// </summary>
        private PageContainer GetOrPrepareDefaultPageContainer(bool useActivePage = true)
        {
            if (useActivePage && ActivePage is Page page)
                return page.FullScreenOwner ?? (PageContainer)page.Owner;

            var container = RootGroup?.Elements.Recursive(x => x.Elements).FirstOfTypeOrDefault<PageContainer>(null);
            if (container == null)
            {
                using var sectionUpdate = BeginLayoutUpdate();

                container = CreatePageContainer();
                RootGroup = CreateGroup();
                RootGroup.Elements.Add(container);
            }

            return container;
        }

        /// <summary>
        /// The new page is not yet in Pages. Adding it there runs OnItemInserted, which places it
        /// in a container.
        /// </summary>
        public IDockElement CreatePage(string id)
        {
            var page = (Page)GetOrPrepareDefaultPageContainer().CreatePage();
            page.Id = id;
            return page;
        }
        /// <summary>
        /// These lookups resolve the ids the script sends back, searching only from RootGroup.
        /// </summary>
        private IDockGroupElement FindElement(int localId)
        {
            return RootGroup.Recursive<IDockGroupElement>(x => x.Elements).FirstOrDefault(x => x.LocalId == localId);
        }
        private PageContainer FindPageContainer(int localId)
        {
            return RootGroup.Recursive<IDockGroupElement>(x => x.Elements).OfType<PageContainer>().FirstOrDefault(x => x.LocalId == localId);
        }
        private Page FindPage(int localId)
        {
            return RootGroup.Recursive<IDockGroupElement>(x => x.Elements).OfType<PageContainer>().SelectMany(x => x.Pages).OfType<Page>().FirstOrDefault(x => x.LocalPageId == localId);
        }

        public void OnBrowserWindowSizeChanged()
        {
            if (RefreshLayoutMode())
                StateHasChanged();
        }

        #region Script Methods

        /// <summary>
        /// The object handed to the script. Its methods are called from JavaScript with the local
        /// ids found in the rendered attributes.
        /// </summary>
        private sealed class ScriptObject
        {
            private readonly WorkspaceControl _owner;

            public ScriptObject(WorkspaceControl owner)
            {
                _owner = owner;
            }

            [JSInvokable]
            public void OnPageFocused(int pageId)
            {
                var page = _owner.FindPage(pageId);
                if (page != null)
                    _owner.ActivePage = page;
            }
            [JSInvokable]
            public void OnPageMoved(int pageId, int groupId, int groupDockIndex)
            {
                var page = _owner.FindPage(pageId);
                var group = _owner.FindPageContainer(groupId);
                // 0 to 4 map to Inside, Left, Top, Right and Bottom. MovePage ignores an unknown
                // page or container.
                var dockIndex = (DockIndex)groupDockIndex;

                _owner.MovePage(page, group, dockIndex, null);
            }
            [JSInvokable]
            public void OnPageReordered(int pageId, int destinationPageId)
            {
                var page = _owner.FindPage(pageId);
                var destinationPage = _owner.FindPage(destinationPageId);
                if (page == null || destinationPage == null)
                    return;

                // The page takes the destination's index. Example: with tabs A, B, C, dropping A
                // on C gives index 2, so A is removed and re-inserted to give B, C, A; dropping C
                // on A gives C, A, B.
                var index = destinationPage.Owner.Pages.IndexOf(destinationPage);
                _owner.MovePage(page, (PageContainer)destinationPage.Owner, DockIndex.Inside, index);
            }
            [JSInvokable]
            public void OnGroupResize(string splitterId, double aSize, double bSize)
            {
                // A splitter id such as "12-15" names the elements before and after the splitter.
                // An id that no longer exists gives null, which ResizeElements ignores.
                var parts = splitterId.Split('-');
                var aId = int.Parse(parts[0]);
                var bId = int.Parse(parts[1]);

                var a = _owner.FindElement(aId);
                var b = _owner.FindElement(bId);

                _owner.ResizeElements(a, aSize, b, bSize);
            }
        }

        #endregion
    }
}
