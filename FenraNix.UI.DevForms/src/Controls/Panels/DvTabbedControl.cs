/*
 * Adapts the DevExpress tab control to ITabbedControl and exposes its tab pages as ITabbedPage
 * items through a lazily built cast list. A page switch suspends layout in the changing handler
 * and resumes it in the changed handler. In between, both pages' PageLayout controllers raise
 * visibility changes, and ActivePageChanged fires last. When pages are added or removed, or when a
 * page is hidden, RefreshActivePage moves the selection to the first visible page if the selected
 * one is hidden.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

#nullable enable

namespace FenraNix.UI.DevForms.Controls.Panels
{
    internal class DvTabbedControl : XtraTabControl, ITabbedControl
    {
        private IList<ITabbedPage>? _pages;

        public IControlVisualController VisualController { get; }

        IList<ITabbedPage> ITabbedControl.Pages => _pages ?? (_pages = CollectionHelper.ToCastListFormCollection<Page, ITabbedPage>(TabPages));
        /// <summary>
        /// With nothing selected, the first visible page is reported. Assigning an object that is
        /// not an XtraTabPage sets the selection to null.
        /// </summary>
        ITabbedPage? ITabbedControl.ActivePage { get => (ITabbedPage?)SelectedTabPage ?? (ITabbedPage?)TabPages.FirstOrDefault(x => x.PageVisible); set => SelectedTabPage = value as XtraTabPage; }

        public bool IsActivePageChanging { get; private set; }

        public DvTabbedControl()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
        }

        public ITabbedPage CreatePage()
        {
            return new Page();
        }

        protected override void OnSelectedPageChanging(object? sender, ViewInfoTabPageChangingEventArgs e)
        {
            // The flag and the layout suspension stay on across both events. A cancelled change
            // undoes them here because the changed handler will not run.
            IsActivePageChanging = true;
            SuspendLayout();
            base.OnSelectedPageChanging(sender, e);
            if (e.Cancel)
            {
                ResumeLayout();
                IsActivePageChanging = false;
            }
        }
        protected override void OnSelectedPageChanged(object? sender, ViewInfoTabPageChangedEventArgs e)
        {
            base.OnSelectedPageChanged(sender, e);

            // Both the page left and the page shown are told their visibility changed while layout
            // is still suspended.
            if (e.Page is Control c)
                c.BringToFront();

            ((PageLayout?)((Page?)e.PrevPage)?.VisualController)?.RaiseVisibleChanged();
            ((PageLayout?)((Page?)e.Page)?.VisualController)?.RaiseVisibleChanged();

            ResumeLayout();
            IsActivePageChanging = false;

            ActivePageChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler? ActivePageChanged;

        public override void EndInit()
        {
            // With no selection, the first visible page is selected and its control made visible.
            // If every page is hidden, nothing is selected.
            if (SelectedTabPage == null && TabPages.Count > 0)
            {
                SelectedTabPage = TabPages.FirstOrDefault(x => x.PageVisible);
                if (SelectedTabPage != null)
                    SelectedTabPage.Visible = true;
            }

            base.EndInit();
        }
        protected override void OnTagPagesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            base.OnTagPagesCollectionChanged(sender, e);
            RefreshActivePage();
        }
        private void RefreshActivePage()
        {
            // Skipped once the control is disposed or before its view info exists.
            if (IsDisposed || ViewInfo == null)
                return;

            if (SelectedTabPage?.PageVisible != true)
                SelectedTabPage = TabPages.FirstOrDefault(x => x.PageVisible);
        }

        [DebuggerDisplay("{Caption}")]
        private class Page : XtraTabPage, ITabbedPage
        {
            private UIColor _dataStateColor;

            public IControlVisualController VisualController { get; }

            public UIColor DataStateColor
            {
                get => _dataStateColor;
                set
                {
                    // An empty converted color turns off UseForeColor, so the header falls back to
                    // its default text color.
                    if (_dataStateColor != value)
                    {
                        _dataStateColor = value;
                        var c = WinFormsTypesConverter.ToColor(value, System.Drawing.Color.Empty);
                        Appearance.Header.Options.UseForeColor = !c.IsEmpty;
                        Appearance.Header.ForeColor = c;
                    }
                }
            }

            object? IContentControl.Content { get => WinFormsTypesConverter.GetContentFormControlCollection(Controls); set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value); }
            object? IControlWithIcon.Icon { get => null; set { } }

            public string? Caption { get => Text; set => Text = value; }

            public Page()
            {
                DevFormsStyleController.Register(this);
                VisualController = new PageLayout(this);
            }

            protected override void SetVisibleCore(bool value)
            {
                // Refuses to hide a live page that is still marked PageVisible and belongs to its
                // tab control, so PageVisible alone decides whether a tab shows.
                if (!value &&
                    IsHandleCreated &&
                    PageVisible &&
                    (Parent as DvTabbedControl)?.TabPages.Contains(this) == true)
                    return;

                base.SetVisibleCore(value);
            }

            void IControlWithLayoutSuspend.SuspendLayout()
            {
                base.SuspendLayout();
            }
            void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
            {
                base.ResumeLayout(performLayout);
            }
        }
        private class PageLayout : WinFormsControlInfo
        {
            /// <summary>
            /// Visibility is the tab's PageVisible flag. Setting it refreshes the owner's
            /// selection, so hiding the active page selects another visible one.
            /// </summary>
            public override bool IsVisible
            {
                get => ((Page)Control).PageVisible;
                set
                {
                    ((Page)Control).PageVisible = value;
                    (((Page)Control).Parent as DvTabbedControl)?.RefreshActivePage();
                }
            }
            /// <summary>
            /// True only when the owning tab control is visible and this page is its active page.
            /// </summary>
            public override bool IsContentVisible => ((ITabbedControl?)((Page)Control).Parent) is { } p && p.VisualController.IsVisible && p.ActivePage == Control;

            public PageLayout(Page control) : base(control)
            {
            }

            /// <summary>
            /// Lets the tab control raise the protected visibility notification from outside.
            /// </summary>
            internal void RaiseVisibleChanged()
            {
                OnVisibleChanged();
            }
        }
    }
}
