using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    /// <summary>
    /// Children one below another in Controls order, each as wide as the control and as high as
    /// it prefers (children set to fill share the height the others leave); the control is as
    /// high as its children.
    /// </summary>
    public class StackLayoutControl : Panel, IStackLayoutControl
    {
        private IList<object> _children;

        public IControlVisualController VisualController { get; }
        public IList<object> Children => _children ??= Controls.ToCastListFormCollection<Control, object>();

        public StackLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var width = proposedSize.Width <= 1 ? 0 : proposedSize.Width - Padding.Horizontal;
            var height = 0;
            var maxWidth = 0;
            foreach (Control c in Controls)
            {
                if (!c.Visible)
                    continue;
                var ps = c.GetPreferredSize(new Size(width - c.Margin.Horizontal, 0));
                height += GetHeight(c, ps) + c.Margin.Vertical;
                maxWidth = System.Math.Max(maxWidth, ps.Width + c.Margin.Horizontal);
            }
            return new Size(proposedSize.Width <= 1 ? maxWidth + Padding.Horizontal : proposedSize.Width, height + Padding.Vertical);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            var rect = DisplayRectangle;
            var y = rect.Top;
            var shown = Controls.Cast<Control>().Where(x => x.Visible).ToList();
            // Each child that does not fill is measured once; those that fill share the rest.
            var heights = shown.ToDictionary(x => x, x => x.Dock == DockStyle.Fill ? 0 : GetHeight(x, x.GetPreferredSize(new Size(rect.Width - x.Margin.Horizontal, 0))));
            var fills = shown.Count(x => x.Dock == DockStyle.Fill);
            var room = rect.Height - shown.Sum(x => x.Margin.Vertical + heights[x]);
            foreach (Control c in Controls)
            {
                if (!c.Visible)
                    continue;
                var width = rect.Width - c.Margin.Horizontal;
                var height = c.Dock == DockStyle.Fill ? System.Math.Max(0, room / fills) : heights[c];
                c.SetBounds(rect.Left + c.Margin.Left, y + c.Margin.Top, width, height);
                y += height + c.Margin.Vertical;
            }
        }

        private static int GetHeight(Control c, Size preferred)
            => c.Dock != DockStyle.Fill && (c.AutoSize || c is FenraNix.UI.Controls.IContainerControl) ? System.Math.Max(preferred.Height, c.MinimumSize.Height) : c.Height;

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => Children.Remove(child);

        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }

    /// <summary>
    /// Children side by side in one row, each at its preferred size.
    /// </summary>
    public class HorizontalStackLayoutControl : FlowLayoutControlBase, IStackLayoutControl
    {
        public HorizontalStackLayoutControl() : base(wrapContents: false) { }
    }

    /// <summary>
    /// Children in rows that wrap; Direction Left flows them from the right edge.
    /// </summary>
    public class WrapLayoutControl : FlowLayoutControlBase, IWrapLayoutControl
    {
        public WrapLayoutControl() : base(wrapContents: true) { }
    }

    /// <summary>
    /// A left-to-right flow panel holding its children for the platform; the row and the
    /// wrapping layouts differ only in whether the flow wraps.
    /// </summary>
    public abstract class FlowLayoutControlBase : FlowLayoutPanel, IControlWithLayoutSuspend
    {
        private IList<object> _children;

        public IControlVisualController VisualController { get; }
        public IList<object> Children => _children ??= Controls.ToCastListFormCollection<Control, object>();

        protected FlowLayoutControlBase(bool wrapContents)
        {
            VisualController = new WinFormsControlInfo(this);
            FlowDirection = FlowDirection.LeftToRight;
            WrapContents = wrapContents;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// A wrapping flow asked for its size at no width wraps within the width its ancestors
        /// leave it: that of the nearest one not sized by its content.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (WrapContents && proposedSize.Width <= 1)
            {
                var used = Margin.Horizontal;
                var p = Parent;
                for (; p != null && p.AutoSize; p = p.Parent)
                    used += p.Padding.Horizontal + p.Margin.Horizontal;
                if (p != null && p.DisplayRectangle.Width > used)
                    proposedSize = new Size(p.DisplayRectangle.Width - used, proposedSize.Height);
            }
            return base.GetPreferredSize(proposedSize);
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => Children.Remove(child);

        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }

    /// <summary>
    /// Children in equal cells that wrap into rows: as many columns as fit the widest child.
    /// </summary>
    public class WrapGridLayoutControl : Panel, IWrapGridLayoutControl
    {
        private IList<object> _children;

        public IControlVisualController VisualController { get; }
        public IList<object> Children => _children ??= Controls.ToCastListFormCollection<Control, object>();

        public WrapGridLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        private (int Columns, Size Cell) Measure(int width)
        {
            var visible = Controls.Cast<Control>().Where(x => x.Visible).ToList();
            if (visible.Count == 0)
                return (1, Size.Empty);
            var cell = new Size(visible.Max(x => x.GetPreferredSize(Size.Empty).Width + x.Margin.Horizontal), visible.Max(x => x.GetPreferredSize(Size.Empty).Height + x.Margin.Vertical));
            var columns = System.Math.Max(1, width <= 1 ? visible.Count : width / System.Math.Max(1, cell.Width));
            return (columns, cell);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var (columns, cell) = Measure(proposedSize.Width - Padding.Horizontal);
            var count = Controls.Cast<Control>().Count(x => x.Visible);
            var rows = (count + columns - 1) / columns;
            return new Size(proposedSize.Width <= 1 ? columns * cell.Width + Padding.Horizontal : proposedSize.Width, rows * cell.Height + Padding.Vertical);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            var rect = DisplayRectangle;
            var (columns, cell) = Measure(rect.Width);
            var cellWidth = rect.Width / columns;
            var i = 0;
            foreach (Control c in Controls)
            {
                if (!c.Visible)
                    continue;
                c.SetBounds(rect.Left + (i % columns) * cellWidth + c.Margin.Left, rect.Top + (i / columns) * cell.Height + c.Margin.Top, cellWidth - c.Margin.Horizontal, cell.Height - c.Margin.Vertical);
                i++;
            }
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => Children.Remove(child);

        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }

    /// <summary>
    /// Children in the cells of a table; a child added without a cell takes the next row.
    /// </summary>
    public class GridLayoutControl : TableLayoutPanel, IGridLayoutControl
    {
        private IList<object> _children;

        public IControlVisualController VisualController { get; }
        public IList<object> Children => _children ??= Controls.ToCastListFormCollection<Control, object>();

        public GridLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            GrowStyle = TableLayoutPanelGrowStyle.AddRows;
        }

        /// <summary>
        /// Asked for its size at no width, the grid is no wider than its ancestors leave it: the
        /// nearest one not sized by its content (a page), whose width its columns share.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            if (proposedSize.Width <= 1)
            {
                var used = Margin.Horizontal;
                var p = Parent;
                for (; p != null && p.AutoSize; p = p.Parent)
                    used += p.Padding.Horizontal + p.Margin.Horizontal;
                if (p != null && p.DisplayRectangle.Width > used)
                    size.Width = System.Math.Min(size.Width, p.DisplayRectangle.Width - used);
            }
            return size;
        }

        /// <summary>
        /// Puts the child in the cell, adding columns and rows as needed; columns share the width.
        /// </summary>
        public void SetCell(Control child, int row, int column, int rowSpan, int columnSpan)
        {
            var columns = System.Math.Max(ColumnCount, column + System.Math.Max(1, columnSpan));
            if (columns != ColumnCount)
            {
                ColumnCount = columns;
                ColumnStyles.Clear();
                for (var i = 0; i < columns; i++)
                    ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
            }
            RowCount = System.Math.Max(RowCount, row + System.Math.Max(1, rowSpan));
            SetCellPosition(child, new TableLayoutPanelCellPosition(column, row));
            SetColumnSpan(child, System.Math.Max(1, columnSpan));
            SetRowSpan(child, System.Math.Max(1, rowSpan));
            child.Dock = DockStyle.Fill;
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => Children.Remove(child);

        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }
}
