/*
 * Hosts tab pages as children and tracks one active page, rendering a header of caption links
 * above a content area. Pages is derived from Children in the constructor. Inserting a child picks
 * the first visible page when none is active, and removing the active page moves activation to the
 * first visible page left in Pages. A page's content enters the render tree only after the page
 * has been active during a render, and it stays there afterwards, although IsContentVisible is
 * true only while the page is active. Each Page re-renders the owner when its caption, icon or
 * colour changes, because those feed the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;

namespace FenraNix.UI.BlazorForms.Controls
{
    public partial class TabbedControl : ContainerControl, ITabbedControl
    {
        public event EventHandler ActivePageChanged;

        public IList<ITabbedPage> Pages { get; }
        public ITabbedPage ActivePage
        {
            get => _activePage;
            set
            {
                // The flag makes nested assignments, such as a visibility handler setting
                // ActivePage during a change, return without effect; setting the current page also
                // does nothing.
                if (_activePageChanging || _activePage == value)
                    return;

                _activePageChanging = true;
                try
                {
                    var oldValue = _activePage;
                    // The cast accepts null or a nested Page; any other ITabbedPage throws
                    // InvalidCastException.
                    _activePage = (Page)value;

                    // Both pages are notified because each one's IsContentVisible depends on which
                    // page is active.
                    oldValue?.VisualController.OnVisibleChanged();
                    _activePage?.VisualController.OnVisibleChanged();

                    ActivePageChanged?.Invoke(this, EventArgs.Empty);
                    StateHasChanged();
                }
                finally
                {
                    // Cleared in finally so that a throwing handler does not block all later page
                    // switches.
                    _activePageChanging = false;
                }
            }
        }
        public bool IsActivePageChanging => false;
        public bool TabsHeadersOnly { get; set; }

        private Page _activePage;
        private bool _activePageChanging;

        public TabbedControl()
        {
            Pages = Children.ToCastListUnsafe<ITabbedPage>();
        }

        /// <summary>
        /// Each template pairs a part name with its CSS class; the Header.Items.Item and Content
        /// templates are repeated once per visible page.
        /// </summary>
        internal static readonly RenderTemplate Template = new RenderTemplate(typeof(TabbedControl)) { Class = CssClasses.Tabbed };
        internal static readonly RenderTemplate TemplateHeader = new RenderTemplate(typeof(TabbedControl), "Header") { Class = CssClasses.TabbedHeader };
        internal static readonly RenderTemplate TemplateHeaderItems = new RenderTemplate(typeof(TabbedControl), "Header.Items") { Class = CssClasses.TabbedHeaderItems };
        internal static readonly RenderTemplate TemplateHeaderItemsItem = new RenderTemplate(typeof(TabbedControl), "Header.Items.Item") { Class = CssClasses.TabbedHeaderItemsItem };
        internal static readonly RenderTemplate TemplateContent = new RenderTemplate(typeof(TabbedControl), "Content") { Class = CssClasses.TabbedContent };

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            // Hidden pages get neither a header link nor content, and with no visible page nothing
            // is rendered at all.
            var pages = Pages.Where(x => x.VisualController.IsVisible).ToList();
            if (pages.Count == 0)
                return;

            // Marking before the content loop lets the active page emit its content on this same
            // pass.
            if (ActivePage != null)
                ((Page)ActivePage).WasRendered = true;

            using (builder.Begin(Template, RenderAttributes))
            {
                // Header: one item per visible page, each wrapping a caption link whose attributes
                // are resolved per page.
                using (builder.BeginRegion(75))
                using (builder.Begin(TemplateHeader))
                using (builder.Begin(TemplateHeaderItems))
                    foreach (var page in builder.Iterate(TemplateHeaderItemsItem, pages, ResolvePageHeaderAttributes))
                        RenderPageHeaderLink(builder, page);

                // Content: one wrapper per visible page, but only pages marked WasRendered emit
                // their control, so a page is built the first time it is shown and then kept.
                using (builder.BeginRegion(81))
                    foreach (var page in builder.Iterate(TemplateContent, pages, ResolveContentAttributes))
                        if (((Page)page).WasRendered)
                            builder.AddWebControl((Page)page);
            }
        }

        private void RenderPageHeaderLink(DynamicRenderTreeBuilder builder, ITabbedPage page)
        {
            // Keying the link by the page object lets Blazor match each link to its page when the
            // visible list changes.
            builder.OpenElementWithKey("a", page);
            builder.AddAttribute(page, ResolvePageHeaderLinkAttributes);
            builder.AddContent(page.Caption);
            builder.CloseElement();
        }

        public virtual ITabbedPage CreatePage()
        {
            return new Page(this);
        }
        protected override void OnChildInserted(object item)
        {
            base.OnChildInserted(item);

            // Only an insertion made while no page is active chooses one; later insertions keep
            // the current page.
            if (_activePage == null)
                ActivePage = Pages.FirstOrDefault(x => x.VisualController.IsVisible);
        }
        protected override void OnChildRemoved(object item)
        {
            base.OnChildRemoved(item);

            // The result is null when no visible page remains.
            if (_activePage == item)
                ActivePage = Pages.FirstOrDefault(x => x.VisualController.IsVisible);
        }
        protected virtual void OnPageClick(ITabbedPage page)
        {
            // Routed through the ActivePage setter, so clicking the current tab does nothing.
            ActivePage = page;
        }

        /// <summary>
        /// One tab page holding a single content child for its owner. The caption, icon and colour
        /// setters re-render the owner as well as the page whenever a value changes.
        /// </summary>
        internal class Page : ContentControlBase, ITabbedPage
        {
            public TabbedControl Owner { get; set; }

            private string _caption;
            public string Caption
            {
                get => _caption;
                set
                {
                    if (SetValue(ref _caption, value))
                        Owner.StateHasChanged();
                }
            }

            private object _icon;
            public object Icon
            {
                get => _icon;
                set
                {
                    if (SetValue(ref _icon, value))
                        Owner.StateHasChanged();
                }
            }

            private UIColor _dataStateColor;
            public UIColor DataStateColor
            {
                get => _dataStateColor;
                set
                {
                    if (SetValue(ref _dataStateColor, value))
                        Owner.StateHasChanged();
                }
            }


            internal override bool IsContentVisible => Owner.ActivePage == this;

            /// <summary>
            /// Set by the owner when the page is active at render time and never cleared here, so
            /// content stays in the tree after switching away.
            /// </summary>
            internal bool WasRendered { get; set; }

            public Page(TabbedControl owner)
            {
                Owner = owner;
            }

            protected override void Render(DynamicRenderTreeBuilder builder)
            {
                RenderChild(builder, GetChildControl(Content));
            }
            protected override void OnIsVisibleChanged()
            {
                base.OnIsVisibleChanged();
                // A page that becomes visible while no page is active becomes active, and the
                // owner always re-renders because the header lists only visible pages.
                if (Owner.ActivePage == null && VisualController.IsVisible)
                    Owner.ActivePage = this;
                Owner.StateHasChanged();
            }
        }
    }
}
