/*
 * Adapts the DevExpress split container to ISplitContainerControl, so callers place one content
 * object in each of two panels and drive the splitter through framework-neutral members.
 * CreatePanel makes both panels DvSplitGroupPanel instances, and every cast to that type below
 * relies on this. Each Item property reads or writes a panel's content through that panel's
 * controls. A splitter position that does not fit the current range is held in _pendingPosition
 * and retried on each resize until it fits.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using System;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

#nullable enable

namespace FenraNix.UI.DevForms.Controls.Panels
{
    internal class DvSplitContainerControl : SplitContainerControl, ISplitContainerControl
    {
        /// <summary>
        /// Requested splitter position still waiting to fit the split range. Zero means nothing is
        /// pending, so a request of zero or less is never retried.
        /// </summary>
        private int _pendingPosition;

        public IControlVisualController VisualController { get; }
        ISplitPanel ISplitContainerControl.Panel1 => (DvSplitGroupPanel)base.Panel1;
        ISplitPanel ISplitContainerControl.Panel2 => (DvSplitGroupPanel)base.Panel2;
        /// <summary>
        /// Enum values are cast by their underlying numbers, so SplitPanelIdentity must number its
        /// members the same way as SplitFixedPanel and SplitCollapsePanel.
        /// </summary>
        SplitPanelIdentity ISplitContainerControl.FixedPanel { get => (SplitPanelIdentity)FixedPanel; set => FixedPanel = (SplitFixedPanel)value; }
        SplitPanelIdentity ISplitContainerControl.CollapsePanel { get => (SplitPanelIdentity)CollapsePanel; set => CollapsePanel = (SplitCollapsePanel)value; }
        IContentControl ISplitLayoutControl.Panel1 => (DvSplitGroupPanel)base.Panel1;
        IContentControl ISplitLayoutControl.Panel2 => (DvSplitGroupPanel)base.Panel2;
        bool ISplitContainerControl.IsPanelCollapsed { get => Collapsed; set => Collapsed = value; }

        public object? Item1 { get => ((DvSplitGroupPanel)base.Panel1).Content; set => ((DvSplitGroupPanel)base.Panel1).Content = value; }
        public object? Item2 { get => ((DvSplitGroupPanel)base.Panel2).Content; set => ((DvSplitGroupPanel)base.Panel2).Content = value; }

        /// <summary>
        /// Any collapse panel other than None reads as true, while setting true always picks Panel1
        /// as the panel to collapse.
        /// </summary>
        public bool AllowCollapse { get => CollapsePanel != SplitCollapsePanel.None; set => CollapsePanel = value ? SplitCollapsePanel.Panel1 : SplitCollapsePanel.None; }

        /// <summary>
        /// Gets or sets the value indicating whether a split panel is currently collapsed.
        /// </summary>
        public bool IsCollapsed { get => Collapsed; set => Collapsed = value; }
        /// <summary>
        /// Gets or sets the value indicating whether the splitter is visible.
        /// </summary>
        public bool SplitterVisible { get => ShowSplitGlyph != DefaultBoolean.False; set => ShowSplitGlyph = value ? DefaultBoolean.True : DefaultBoolean.False; }

        public double SplitterPosition
        {
            get => base.SplitterPosition;
            // The value is truncated to an int and compared with its clamped form. Example: if the
            // range allows at most 380, asking for 500 gives p = 380, so the splitter stays put
            // and 500 is kept pending. A value inside the range is applied at once and clears any
            // older pending request.
            set
            {
                var r = GetSplitRange();
                var s = (int)value;
                var p = r.CheckPosition((int)value);

                if (s != p)
                    _pendingPosition = s;
                else
                {
                    base.SplitterPosition = s;
                    _pendingPosition = 0;
                }
            }
        }

        public DvSplitContainerControl()
        {
            VisualController = new WinFormsControlInfo(this);

            // With both minimums at 200, a container narrower than about 400 plus the splitter
            // leaves the splitter little or no range.
            Panel1.MinSize = 200;
            Panel2.MinSize = 200;

            SplitGroupPanelCollapsed += (s, e) => PanelCollapsed?.Invoke(s, e);
        }

        public event EventHandler? PanelCollapsed;

        public System.Collections.IList GetChildren()
        {
            return Controls;
        }
        /// <summary>
        /// Returns the panel identity boxed as an int, the form InsertChild accepts, so a child can
        /// be put back in the same panel. Matching is by reference, and a child in neither panel
        /// gives null.
        /// </summary>
        public object? GetChildLayoutInfo(object child)
        {
            if (Item1 == child)
                return (int)SplitPanelIdentity.Panel1;
            else if (Item2 == child)
                return (int)SplitPanelIdentity.Panel2;
            return null;
        }
        public void InsertChild(object child, object? childLayoutInfo)
        {
            // An int outside the two panel identities falls through the switch, and the child is
            // dropped without error.
            if (childLayoutInfo is int)
            {
                switch ((int)childLayoutInfo)
                {
                    case (int)SplitPanelIdentity.Panel1:
                        Item1 = child;
                        return;
                    case (int)SplitPanelIdentity.Panel2:
                        Item2 = child;
                        return;
                }
            }
            else
            {
                // With no layout info, the first panel is filled if it is empty. Otherwise the
                // child goes to the second panel and replaces whatever was there.
                if (Item1 == null)
                    Item1 = child;
                else
                    Item2 = child;
            }
        }
        /// <summary>
        /// Clears only the first panel whose content is this exact object and reports whether
        /// anything was removed.
        /// </summary>
        public bool RemoveChild(object child)
        {
            if (Item1 == child)
            {
                Item1 = null;
                return true;
            }
            else if (Item2 == child)
            {
                Item2 = null;
                return true;
            }
            return false;
        }

        void IControlWithLayoutSuspend.SuspendLayout()
        {
            // The container is suspended before its panels and resumed after them in reverse
            // order, each without layout. A single PerformLayout at the end then lays out the
            // whole tree once.
            SuspendLayout();
            Panel1.SuspendLayout();
            Panel2.SuspendLayout();
        }
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
        {
            Panel2.ResumeLayout(false);
            Panel1.ResumeLayout(false);
            ResumeLayout(false);

            if (performLayout)
                PerformLayout();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            // Retries a held position before the base handles the new size. The setter keeps the
            // position pending if it still does not fit.
            if (_pendingPosition > 0)
                SplitterPosition = _pendingPosition;

            base.OnSizeChanged(e);
        }

        protected override SplitGroupPanel CreatePanel()
        {
            return new DvSplitGroupPanel(this);
        }
        protected override SplitContainerViewInfo CreateContainerInfo()
        {
            return new DvSplitContainerViewInfo(this);
        }

        event EventHandler ISplitContainerControl.SplitterPositionChanged
        {
            add => SplitterPositionChanged += value;
            remove => SplitterPositionChanged -= value;
        }

        private class DvSplitContainerViewInfo : SplitContainerViewInfo
        {
            private const Int32 MySplitterSize = 7;

            public DvSplitContainerViewInfo(SplitContainerControl container) : base(container)
            {
            }

            /// <summary>
            /// A hidden splitter still reserves a fixed 7 pixels, while a visible one uses the size
            /// the base computes.
            /// </summary>
            protected override int GetSplitterSize()
            {
                if (!((DvSplitContainerControl)Container).SplitterVisible)
                    return MySplitterSize;

                return base.GetSplitterSize();
            }
        }
        private class DvSplitGroupPanel : SplitGroupPanel, IContentControl, ISplitPanel, IControlWithLayoutSuspend
        {
            public IControlVisualController VisualController { get; }
            public object? Content
            {
                get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
                set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
            }

            public DvSplitGroupPanel(SplitContainerControl owner) : base(owner)
            {
                VisualController = new WinFormsControlInfo(this);
            }

            object ISplitPanel.Container => this;
            double ISplitPanel.MinimumSize { get => MinSize; set => MinSize = (int)value; }

            void IControlWithLayoutSuspend.SuspendLayout()
            {
                base.SuspendLayout();
            }
            void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
            {
                base.ResumeLayout(performLayout);
            }
        }
    }
}
