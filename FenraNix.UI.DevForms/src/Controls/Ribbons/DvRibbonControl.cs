/*
 * Wraps a DevExpress ribbon behind the IRibbonControl interface. The constructor builds proxy
 * lists over the native pages, items and link collections, so callers add and read wrapper objects
 * while the ribbon holds the native ones. Items and page groups come from the Create methods and
 * are linked through the Insert methods, which insert the native item and then read the wrapper
 * back at the same index. BeginUpdate and EndUpdate go in pairs, and EndUpdate also refreshes page
 * visibility and re-merges. A ribbon placed inside a nested parent is merged into a host form's
 * ribbon while its control path is visible. The application button shows content given directly or
 * built by a provider, and provider-built content is disposed once hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Ribbons;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    public class DvRibbonControl : RibbonControl, IRibbonControlWithBackstageView
    {
        /// <summary>
        /// Set only when the drop-down content came from ApplicationButtonContentProvider, so only
        /// that content is disposed when the drop-down is hidden; it is reset right after
        /// disposing.
        /// </summary>
        private bool m_applicationButtonContentDisposeOnClose;
        /// <summary>
        /// Time the application drop-down was last hidden. OnApplicationButtonClick assigns content
        /// but does not show it when a click comes within 250 ms of this time.
        /// </summary>
        private DateTime m_applicationButtonCloseDateTime;

        /// <summary>
        /// Proxy lists built in the constructor; each one wraps native objects on read and unwraps
        /// wrappers back to native objects.
        /// </summary>
        private readonly IList<IRibbonPage> m_pages;
        private readonly IList<IRibbonItem> m_items;
        private readonly IList<IRibbonItemLink> m_quickToolbarItemLinks;
        private readonly IList<IRibbonItemLink> m_pageHeaderItemLinks;
        private IList<IRibbonItemLink> m_statusItemLinks;

        public event EventHandler Merged;


        private UIColor _color;
        private Func<object> _applicationButtonContentProvider;

        public IControlVisualController VisualController { get; }

        IList<IRibbonPage> IRibbonControl.Pages => m_pages;
        IList<IRibbonItem> IRibbonControl.Items => m_items;
        IList<IRibbonItemLink> IRibbonControl.QuickToolbarItemLinks => m_quickToolbarItemLinks;
        IList<IRibbonItemLink> IRibbonControl.PageHeaderItemLinks => m_pageHeaderItemLinks;
        IList<IRibbonItemLink> IRibbonControl.StatusItemLinks
        {
            get
            {
                // Without a status bar the getter returns null. Otherwise it wraps the bar's
                // links, and adding a wrapper straight to the list throws NotSupportedException,
                // so status links are added through InsertStatusItemLink.
                if (StatusBar == null)
                    return null;

                return (m_statusItemLinks = ((IList)StatusBar.ItemLinks).ToTransformProxyListFormCollection<BarItemLink, IRibbonItemLink>(item => new DvRibbonItemLink(item), item => throw new NotSupportedException(), item => (item as DvRibbonItemLink)?.RealLink));
            }
        }

        IRibbonPage IRibbonControl.SelectedPage
        {
            get
            {
                var selectedPage = SelectedPage;
                if (selectedPage == null)
                    return null;

                // Maps the native selected page back to its wrapper by comparing RealPage. Setting
                // anything other than a DvRibbonPage passes null to the native property.
                return m_pages.FirstOrDefault(x => ((DvRibbonPage)x).RealPage == selectedPage);
            }
            set => SelectedPage = (value as DvRibbonPage)?.RealPage;
        }

        public bool ShowQuickAccessButton
        {
            // Reads as shown for any toolbar location except Hidden. Turning it on always sets the
            // Default location, not any earlier position.
            get => ToolbarLocation != RibbonQuickAccessToolbarLocation.Hidden;
            set
            {
                if (ShowQuickAccessButton != value)
                    ToolbarLocation = value ? RibbonQuickAccessToolbarLocation.Default : RibbonQuickAccessToolbarLocation.Hidden;
            }
        }

        public object ApplicationButtonContent { get; set; }

        public Func<object> ApplicationButtonContentProvider
        {
            get => _applicationButtonContentProvider;
            set
            {
                if (_applicationButtonContentProvider != value)
                {
                    _applicationButtonContentProvider = value;
                    // Assigning a provider also toggles the application button: it is shown when
                    // the provider is non-null and hidden when it is null.
                    ShowApplicationButton = _applicationButtonContentProvider != null ? DefaultBoolean.True : DefaultBoolean.False;
                }
            }
        }

        public UIColor Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;
                    // Maps the semantic color names to scheme names before parsing; for example
                    // "Danger" becomes "Red", which is then parsed case-insensitively. A null name
                    // or one that does not parse gives the Default scheme.
                    var colorName = _color.Name switch
                    {
                        "Success" => "Green",
                        "Danger" => "Red",
                        "Warning" => "Yellow",
                        "Info" => "Blue",
                        _ => _color.Name
                    };

                    ColorScheme = colorName != null && Enum.TryParse<RibbonControlColorScheme>(colorName, true, out var csResult) ? csResult : RibbonControlColorScheme.Default;
                }
            }
        }


        public DvRibbonControl()
        {
            DevFormsStyleController.Register(this);

            VisualController = new WinFormsControlInfo(this);

            // The three functions wrap a native page on read, turn a foreign IRibbonPage being
            // added into a fresh native page by copying its interface properties onto a new
            // DvRibbonPage, and unwrap a DvRibbonPage to its native page, giving null for other
            // implementations.
            m_pages = ((IList)Pages).ToTransformProxyListFormCollection<RibbonPage, IRibbonPage>(
                page => new DvRibbonPage(page),
                page =>
                {
                    var realPage = new DvRibbonPage(new RibbonPage());
                    CloneHelper.ShallowInterfaceUpdate(page, realPage);
                    return realPage.RealPage;
                },
                page => (page as DvRibbonPage)?.RealPage);

            // Items follow the same scheme as pages; a foreign item being added becomes a native
            // BarButtonItem.
            m_items = ((IList)Items).ToTransformProxyListFormCollection<BarItem, IRibbonItem>(
                item => new DvRibbonItem(item),
                item =>
                {
                    var realItem = new DvRibbonItem(new BarButtonItem());
                    CloneHelper.ShallowInterfaceUpdate(item, realItem);
                    return realItem.RealItem;
                },
                item => (item as DvRibbonItem)?.RealItem);

            // The link lists accept no foreign wrappers: adding throws NotSupportedException, so
            // links are created only through the Insert methods.
            m_quickToolbarItemLinks = ((IList)QuickToolbarItemLinks).ToTransformProxyListFormCollection<BarItemLink, IRibbonItemLink>(item => new DvRibbonItemLink(item), item => throw new NotSupportedException(), item => (item as DvRibbonItemLink)?.RealLink);
            m_pageHeaderItemLinks = ((IList)PageHeaderItemLinks).ToTransformProxyListFormCollection<BarItemLink, IRibbonItemLink>(item => new DvRibbonItemLink(item), item => throw new NotSupportedException(), item => (item as DvRibbonItemLink)?.RealLink);

            //Apple Ribbon
            ShowApplicationButton = DefaultBoolean.False;
            // The application button starts hidden until a provider is assigned. The click handler
            // builds and shows the content, and the hide handler clears it and disposes
            // provider-made content.
            ApplicationButtonClick += OnApplicationButtonClick;
            AfterApplicationButtonContentControlHidden += OnAfterApplicationButtonContentControlHidden;
        }


        public IRibbonPage CreatePage()
        {
            return new DvRibbonPage(new RibbonPage());
        }

        public IRibbonPageGroup CreatePageGroup()
        {
            return new DvRibbonPageGroup(new RibbonPageGroup
            {
                ShowCaptionButton = false,
                AllowTextClipping = true
            });
        }

        /// <summary>
        /// CheckButton gets its own wrapper type. Any value other than the three listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IRibbonItem CreateItem(RibbonItemType type)
        {
            return type switch
            {
                RibbonItemType.Static => new DvRibbonItem(new BarStaticItem()),
                RibbonItemType.Button => new DvRibbonItem(new BarButtonItem()),
                RibbonItemType.CheckButton => new DvRibbonCheckButtonItem(new BarCheckItem()),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }


        public IRibbonItemLink AddQuickToolbarItemLink(IRibbonItem item)
        {
            // Appending is an insert at the current count of the wrapper list, which mirrors the
            // native collection.
            return InsertQuickToolbarItemLink(m_quickToolbarItemLinks.Count, item);
        }
        public IRibbonItemLink InsertQuickToolbarItemLink(int index, IRibbonItem item)
        {
            // Inserting the native item creates a native link at that index, and the proxy then
            // wraps that link. The item must be a DvRibbonItem, or the cast throws
            // InvalidCastException.
            QuickToolbarItemLinks.Insert(index, ((DvRibbonItem)item).RealItem);
            return m_quickToolbarItemLinks[index];
        }

        public IRibbonItemLink AddPageHeaderItemLink(IRibbonItem item)
        {
            return InsertPageHeaderItemLink(m_pageHeaderItemLinks.Count, item);
        }
        public IRibbonItemLink InsertPageHeaderItemLink(int index, IRibbonItem item)
        {
            PageHeaderItemLinks.Insert(index, ((DvRibbonItem)item).RealItem);
            return m_pageHeaderItemLinks[index];
        }

        public IRibbonItemLink AddStatusItemLink(IRibbonItem item)
        {
            // Unlike the StatusItemLinks getter, this path does not check for a missing StatusBar.
            return InsertStatusItemLink(StatusBar.ItemLinks.Count, item);
        }
        public IRibbonItemLink InsertStatusItemLink(int index, IRibbonItem item)
        {
            StatusBar.ItemLinks.Insert(index, ((DvRibbonItem)item).RealItem);
            return ((IRibbonControl)this).StatusItemLinks[index];
        }

        public void BeginUpdate()
        {
            // Before the handle exists only initialization is suspended; afterwards both the
            // update lock and the visual update lock are taken. EndUpdate branches on the same
            // test to release the matching pair.
            if (!IsHandleCreated)
                BeginInit();
            else
            {
                base.BeginUpdate();
                BeginUpdateVisual();
            }
        }

        public void EndUpdate()
        {
            // Page visibility is recalculated before the lock is released, so the update that
            // follows sees the current item states.
            RefreshVisibility();

            if (!IsHandleCreated)
                EndInit();
            else
            {
                base.EndUpdate();
                EndUpdateVisual();
            }

            // ReMerge / Update
            var mergeOwner = MergeOwner;
            // When this ribbon is merged into another, it is unmerged and merged again so the host
            // picks up pages and items changed during the update.
            if (mergeOwner != null)
            {
                mergeOwner.UnMergeRibbon();
                mergeOwner.MergeRibbon(this);
            }
        }

        public void MergeRibbon(IRibbonControl ribbon)
        {
            // Only native RibbonControl implementations can be merged; any other IRibbonControl
            // makes the cast throw.
            MergeRibbon((RibbonControl)ribbon);
        }

        public void UnmergeRibbon()
        {
            UnMergeRibbon();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Merge Ribbon on parent (eg. LocationBrokserForm => RibbonControl)
            var parent = Parent;
            // Tracking is set up only when the ribbon is nested: its parent is not a Form, or it
            // is a Form that itself has a parent. A ribbon placed directly on a top-level form is
            // never merged automatically.
            if (!(parent is Form) || parent.Parent != null)
            {
                // The tracker is disposed when the handle is destroyed and rebuilt here on the
                // next handle. The direct call that follows merges at once if the path is already
                // visible.
                if (_visibilityTracker == null)
                    _visibilityTracker = new ControlPathVisibilityTracker(Parent, OnRibbonPathVisibilityChanged);

                OnRibbonPathVisibilityChanged();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // Unmerges from the host so the host no longer carries this ribbon's pages after its
            // handle is gone.
            if (MergeOwner != null)
                MergeOwner.UnMergeRibbon();

            _visibilityTracker?.Dispose();
            _visibilityTracker = null;
        }

        private ControlPathVisibilityTracker _visibilityTracker;

        private void OnRibbonPathVisibilityChanged()
        {
            // Merges only when not already merged, and unmerges as soon as the control path stops
            // being visible.
            if (_visibilityTracker.State == ControlVisibilityState.Visible)
            {
                if (MergeOwner == null)
                    TryMergeRibbon();
            }
            else
            {
                if (MergeOwner != null)
                    MergeOwner.UnMergeRibbon();
            }
        }

        private void TryMergeRibbon()
        {
            var form = FindForm();
            // A ribbon not yet on a form has no host to merge into.
            if (form == null)
                return;

            // Uses the first ribbon on the containing form, or else on the form that hosts it. A
            // host that already has a merged ribbon still shown is left unchanged, so only one
            // child is merged at a time; one whose page was just left gives way.
            var ribbon = form.Controls.OfType<DvRibbonControl>().FirstOrDefault() ?? form.Parent?.FindForm()?.Controls.OfType<DvRibbonControl>().FirstOrDefault();
            // The check ribbon != this keeps a ribbon that is the first one on its own form from
            // merging into itself.
            if (ribbon != null && ribbon != this && (ribbon.MergedRibbon == null || WinFormsControlManager.CalculateVisibilityState(ribbon.MergedRibbon.Parent) != ControlVisibilityState.Visible))
                ribbon.MergeRibbon(this);
        }

        internal  void RefreshVisibility()
        {
            // Asks each page wrapper to recompute its visibility. DvRibbonItem.Visible and
            // EndUpdate call this after items change.
            foreach (var page in ((IRibbonControl)this).Pages)
                ((DvRibbonPage)page).RefreshVisibility();
        }


        protected override void RaiseMinimizedRibbonShowing(MinimizedRibbonEventArgs e)
        {
            base.RaiseMinimizedRibbonShowing(e);

            // The paint handler is attached for each showing of the minimized popup and detached
            // on hiding, so handlers do not pile up across showings.
            e.MinimizedRibbon.Paint += MinimizedRibbonPopupForm_Paint;
        }

        protected override void RaiseMinimizedRibbonHiding(MinimizedRibbonEventArgs e)
        {
            base.RaiseMinimizedRibbonHiding(e);

            e.MinimizedRibbon.Paint -= MinimizedRibbonPopupForm_Paint;
        }

        private void MinimizedRibbonPopupForm_Paint(object sender, PaintEventArgs e)
        {
            if (!(sender is Control control))
                return;

            // Draws a silver separator line two pixels above the popup's bottom edge.
            e.Graphics.DrawLine(Pens.Silver, 0, control.Bottom - 2, control.Right, control.Bottom - 2);
        }

        protected override void RaiseMerge(RibbonMergeEventArgs e)
        {
            base.RaiseMerge(e);

            // Merged is raised after the base handling. If the selected page is not among the
            // merged pages, the first merged page is selected.
            Merged?.Invoke(this, EventArgs.Empty);

            if (MergedPages.Count > 0 && !MergedPages.Contains(SelectedPage))
                SelectedPage = MergedPages[0];
        }


        /// <summary>
        /// Installed by CreateBarManager. Ctrl+F1, with Control as the only modifier, returns false
        /// so the ribbon does not handle it as a command; other combinations reach the base
        /// handling.
        /// </summary>
        private class BarManager : RibbonBarManager
        {
            public BarManager(RibbonControl ribbon)
                : base(ribbon)
            {
            }

            protected override bool ProcessCommandKey(Keys key)
            {
                if (key == Keys.F1 && Keys.Control == ModifierKeys)
                    return false;
                return base.ProcessCommandKey(key);
            }
        }


        #region Apple Ribbon

        public void ShowApplicationButtonContent()
        {
            ShowApplicationButtonContentControl();
        }

        public void ShowApplicationButtonContent(object content)
        {
            // The current content is hidden first so the new content replaces it before it is
            // shown.
            HideApplicationButtonContentControl();
            ApplicationButtonDropDownControl = content;
            ShowApplicationButtonContent();
        }

        /// <summary>
        /// The ribbon's window takes the whole screen, without its frame (the reader station).
        /// </summary>
        public bool FullScreen
        {
            // Reads true only when the form is both borderless and maximized. Setting false
            // restores a sizable, normal window. Without a form the getter is false and the setter
            // does nothing.
            get => FindForm() is Form form && form.FormBorderStyle == FormBorderStyle.None && form.WindowState == FormWindowState.Maximized;
            set
            {
                if (!(FindForm() is Form form))
                    return;
                form.FormBorderStyle = value ? FormBorderStyle.None : FormBorderStyle.Sizable;
                form.WindowState = value ? FormWindowState.Maximized : FormWindowState.Normal;
            }
        }

        public void HideApplicationButtonContent()
        {
            HideApplicationButtonContentControl();
        }

        private void OnApplicationButtonClick(object sender, EventArgs e)
        {
            // Acts only when no drop-down content is assigned. Directly set content wins over the
            // provider, and only provider-made content is marked for disposal.
            if (ApplicationButtonDropDownControl == null)
            {
                var content = ApplicationButtonContent;
                if (content == null && ApplicationButtonContentProvider != null)
                {
                    content = ApplicationButtonContentProvider();
                    m_applicationButtonContentDisposeOnClose = true;
                }

                ApplicationButtonDropDownControl = content;
                // A click within 250 ms of the last hide leaves the content assigned but does not
                // show it.
                if ((DateTime.Now - m_applicationButtonCloseDateTime).TotalMilliseconds > 250)
                    ShowApplicationButtonContentControl();
            }
        }
        private void OnAfterApplicationButtonContentControlHidden(object sender, EventArgs e)
        {
            // The drop-down is cleared so the next click builds its content again from
            // ApplicationButtonContent or the provider.
            m_applicationButtonCloseDateTime = DateTime.Now;
            if (ApplicationButtonDropDownControl != null)
            {
                var content = ApplicationButtonDropDownControl;
                ApplicationButtonDropDownControl = null;
                if (m_applicationButtonContentDisposeOnClose)
                {
                    m_applicationButtonContentDisposeOnClose = false;
                    if (content is IDisposable disposable)
                        disposable.Dispose();
                }
            }
        }

        #endregion

        protected override RibbonBarManager CreateBarManager()
        {
            return new BarManager(this);
        }
    }
}
