/*
 * Abstract tab control whose pages are Page children held in a PanelCollection. The collection
 * sets each page's Owner, and pages report caption, state and visibility changes back through it.
 * GetPages lays out header rectangles left to right from the visible pages. Subclasses paint those
 * rectangles, and the click handler hit-tests them. Setting ActivePanel adds the page to Controls
 * and shows it. It then notifies both pages' visual controllers, repaints and raises
 * ActivePageChanged. Pages exposes the same list as ITabbedPage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    public abstract class TabPanelBase : Panel, ITabbedControl
    {
        private readonly PanelCollection _panels;
        private Page _activePanel;
        private bool _pageChanging;

        public event EventHandler ActivePageChanged;

        public IControlVisualController VisualController { get; }

        public IList<Page> Panels => _panels;

        public Page ActivePanel
        {
            get { return _activePanel; }
            // Only pages owned by this control may be selected. A page not yet added to Panels has
            // no Owner and throws too. Null clears the selection. A set made while a change is in
            // progress is ignored.
            set
            {
                if (value != null && !ReferenceEquals(value.Owner, this))
                    throw new ArgumentException();

                if (_pageChanging)
                    return;

                if (!ReferenceEquals(_activePanel, value))
                {
                    //Layout logic

                    SuspendLayout();
                    // Held across the block so handlers run by RaiseVisibleChanged cannot re-enter
                    // the setter. The finally block clears it and resumes layout even on failure.
                    _pageChanging = true;

                    try
                    {
                        var oldPage = _activePanel;

                        _activePanel = value;

                        if (_activePanel != null)
                        {
                            if (!Controls.Contains(_activePanel))
                                Controls.Add(_activePanel);
                            _activePanel.Visible = true;
                            // The previous page stays in Controls; bringing the new one to front
                            // puts it on top.
                            _activePanel.BringToFront();
                        }

                        (oldPage?.VisualController as PageLayout)?.RaiseVisibleChanged();
                        (_activePanel?.VisualController as PageLayout)?.RaiseVisibleChanged();
                    }
                    finally
                    {
                        _pageChanging = false;
                        ResumeLayout();
                    }

                    //Show

                    if (IsHandleCreated)
                    {
                        Invalidate(false);
                        Update();
                    }

                    // Raised after the flag is cleared, so handlers may select another page.
                    ActivePageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IList<ITabbedPage> Pages { get; }

        public ITabbedPage ActivePage { get => ActivePanel; set => ActivePanel = (Page)value; }

        public bool IsActivePageChanging => _pageChanging;

        protected TabPanelBase()
        {
            VisualController = new WinFormsControlInfo(this);

            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);

            _panels = new PanelCollection(this);

            // Clicking a header selects the first page whose rectangle contains the point.
            MouseClick += (sender, e) =>
            {
                foreach (var page in GetPages())
                {
                    if (page.Item2.Contains(e.Location))
                    {
                        ActivePanel = page.Item1;
                        return;
                    }
                }
            };

            // Reads cast each Page to ITabbedPage. Writes convert back with as, giving null for
            // any other ITabbedPage implementation. The middle converter throws
            // NotSupportedException.
            Pages = ((System.Collections.IList)Panels).ToTransformProxyListFormCollection<Page, ITabbedPage>(
                x => (ITabbedPage)x,
                x => { throw new NotSupportedException(); },
                x => x as Page);
        }

        /// <summary>
        /// The new page has no Owner; it must be added to Panels before it can become ActivePage.
        /// </summary>
        public ITabbedPage CreatePage()
        {
            return new Page();
        }


        protected abstract int GetHeaderHeight(Page page);
        protected abstract Size GetPageSize();

        /// <summary>
        /// Lazy, in Panels order, skipping pages whose PageVisible is false.
        /// </summary>
        protected IEnumerable<Page> GetVisiblePages()
        {
            foreach (var page in Panels)
            {
                if (page.PageVisible)
                    yield return page;
            }
        }
        /// <summary>
        /// Recomputed on each enumeration. Each tab is the text width measured against a 120 px
        /// proposed size plus 20 px. Example: captions measuring 50 and 70 give rectangles at x=0
        /// with width 70 and at x=70 with width 90.
        /// </summary>
        protected IEnumerable<Tuple<Page, Rectangle>> GetPages()
        {
            var w = 0;

            foreach (var panel in GetVisiblePages())
            {
                var h = GetHeaderHeight(panel);

                var size = TextRenderer.MeasureText(panel.Text, Font, new Size(120, h));
                size.Width += 20;

                var data = new Rectangle(w, 0, size.Width, h);
                yield return Tuple.Create(panel, data);

                //point to start of next header
                w += size.Width;
            }
        }


        private void OnPageChanged(Page page)
        {
            // Show

            Invalidate(false);
            Update();
        }
        /// <summary>
        /// When nothing is active or the active page was removed (Owner cleared), the first visible
        /// page is selected, or null if there is none. A page that is only hidden stays active.
        /// </summary>
        private void OnPageCollectionChanged()
        {
            // Layout logic

            var activePage = ActivePanel;
            if (activePage == null || activePage.Owner == null)
                ActivePanel = GetVisiblePages().FirstOrDefault();

            // Show

            if (ReferenceEquals(activePage, ActivePage) && IsHandleCreated)
            {
                Invalidate(false);
                Update();
            }
        }


        /// <summary>
        /// Keeps page ownership in step with membership. Pages that already have an owner,
        /// including the same page twice, are rejected. Owner is cleared before the callback, so
        /// OnPageCollectionChanged sees a removed active page as ownerless.
        /// </summary>
        private class PanelCollection : ListCollection<Page>
        {
            private readonly TabPanelBase _owner;

            public PanelCollection(TabPanelBase owner)
            {
                _owner = owner;
            }

            protected override void OnItemInserting(int index, Page item)
            {
                if (item.Owner != null)
                    throw new ArgumentException("Item already has a parent.", nameof(item));
            }
            protected override void OnItemInserted(int index, Page item)
            {
                item.Owner = _owner;
                _owner.OnPageCollectionChanged();
            }
            protected override void OnItemRemoved(int index, Page item)
            {
                item.Owner = null;
                _owner.Controls.Remove(item);
                _owner.OnPageCollectionChanged();
            }
        }

        /// <summary>
        /// Tab page that starts hidden and fills the owner's page area. Dock always stays Fill
        /// whatever is assigned. Icon always reads null and ignores writes.
        /// </summary>
        public class Page : Panel, ITabbedPage
        {
            private string _caption;
            private bool _pageVisible = true;
            private UIColor _dataStateColor;

            public IControlVisualController VisualController { get; }

            internal TabPanelBase Owner { get; set; }

            public object Icon { get => null; set { } }

            public string Caption
            {
                get => _caption;
                set
                {
                    if (_caption != value)
                    {
                        _caption = value;
                        // A hidden page has no header, so its caption change needs no repaint.
                        if (PageVisible)
                            Owner?.OnPageChanged(this);
                    }

                }
            }
            public bool PageVisible
            {
                get => _pageVisible;
                set
                {
                    if (_pageVisible != value)
                    {
                        _pageVisible = value;
                        Owner?.OnPageCollectionChanged();
                    }
                }
            }

            public object Content
            {
                get => Controls.GetContentFormControlCollection();
                set => Controls.SetContentFormControlCollection(value);
            }

            public UIColor DataStateColor
            {
                get => _dataStateColor;
                set
                {
                    if (_dataStateColor != value)
                    {
                        _dataStateColor = value;
                        Owner?.OnPageChanged(this);
                    }
                }
            }


            [System.ComponentModel.Browsable(false)]
            public override string Text { get => Caption; set => Caption = value; }
            [System.ComponentModel.Browsable(false)]
            public override DockStyle Dock { get => base.Dock; set => base.Dock = DockStyle.Fill; }

            public Page()
            {
                VisualController = new PageLayout(this);

                Visible = false;
                base.Dock = DockStyle.Fill;
                AutoScroll = true;
            }

            /// <summary>
            /// On the first show of a page that has no handle yet, inside an owner that has one,
            /// the page is sized to the owner's padded page area. Its first layout then happens at
            /// the final size. ResumeLayout(false) skips an immediate layout pass.
            /// </summary>
            protected override void SetVisibleCore(bool value)
            {
                if (value && !Visible && Owner != null && Owner.IsHandleCreated && !IsHandleCreated)
                {
                    SuspendLayout();
                    try
                    {
                        var size = Owner.GetPageSize();
                        var padding = Owner.Padding;
                        SetBounds(padding.Left, padding.Top, size.Width, size.Height);
                    }
                    finally { ResumeLayout(false); }
                }

                base.SetVisibleCore(value);
            }

            public override string ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// IsVisible maps to PageVisible, the header's visibility, not Control.Visible.
        /// IsContentVisible is true only while the owner is visible and this page is active.
        /// RaiseVisibleChanged lets the ActivePanel setter fire the protected notification.
        /// </summary>
        private class PageLayout : WinFormsControlInfo
        {
            public override bool IsVisible
            {
                get => ((Page)Control).PageVisible;
                set => ((Page)Control).PageVisible = value;
            }
            public override bool IsContentVisible
            {
                get
                {
                    var owner = ((Page)Control).Owner;
                    return owner != null && owner.VisualController.IsVisible && owner.ActivePage == Control;
                }
            }

            public PageLayout(Page control) : base(control)
            {
            }

            internal void RaiseVisibleChanged()
            {
                OnVisibleChanged();
            }
        }
    }
}
