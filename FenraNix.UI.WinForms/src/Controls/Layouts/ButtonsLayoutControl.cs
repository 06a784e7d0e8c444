/*
 * Arranges child controls in rows, like wrapped text. Each child keeps its preferred width, capped
 * at the available width, and a new row starts when the next child would not fit. Leftover width
 * in each row is shared among that row's children so every stretched row reaches the full width.
 * OnLayout and GetPreferredSize both call CalculateBounds: one applies the rectangles, the other
 * reads the total height from them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    public class ButtonsLayoutControl : ContainerControl, ILayoutControl
    {
        public FenraNix.UI.Controls.IControlVisualController VisualController { get; }

        public ButtonsLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        /// <summary>
        /// A proposed width of 0 or 1 is treated as unconstrained and replaced by a large fixed
        /// width, so children wrap only at that width. The height is the bottom of the last child's
        /// rectangle, or 0 with no children because LastOrDefault then yields an empty rectangle;
        /// the proposed width is returned unchanged.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            var maximumWidth = proposedSize.Width <= 1 ? 1073741823 : proposedSize.Width;
            var height = CalculateBounds(maximumWidth).LastOrDefault().Bounds.Bottom;

            var s = proposedSize;
            s.Height = height;
            return s;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // Rectangles are computed against the current Width and assigned to the children in
            // Controls order.
            foreach (var item in CalculateBounds(Width))
            {
                var b = item.Control;
                var bounds = item.Bounds;
                b.Bounds = bounds;
            }
        }

        /// <summary>
        /// Returns one rectangle per child in Controls order. All rows share one height, taken from
        /// the first child whose preferred height is nonzero.
        /// </summary>
        private IList<(Control Control, System.Drawing.Rectangle Bounds)> CalculateBounds(int maximumWidth)
        {
            var height = 0;
            var items = new List<(Control Control, System.Drawing.Rectangle Bounds)>();

            var lineStartIndex = 0;
            var lineWidth = 0;

            // Stretches the children from lineStartIndex to lastIndex so the row reaches
            // maximumWidth. Each child gets an equal share, the last also takes the remainder, and
            // x shifts each child right by the shares added before it. Example: max 100 with
            // widths 30,30,30 gives share 3 and remainder 1, so widths 33,33,34 at x 0,33,66.
            void FillLine(int lastIndex)
            {
                if (lineWidth > 0 && lineWidth < maximumWidth)
                {
                    var diff = maximumWidth - lineWidth;
                    var diffPerButton = diff / (lastIndex - lineStartIndex + 1);
                    var lastDiff = maximumWidth - lineWidth - diffPerButton * (lastIndex - lineStartIndex + 1);

                    var x = 0;
                    for (var i = lineStartIndex; i <= lastIndex; i++)
                    {
                        var r = items[i].Bounds;
                        var width = r.Width + diffPerButton;

                        if (i == lastIndex)
                            width += lastDiff;

                        items[i] = (items[i].Control, new System.Drawing.Rectangle(r.X + x, r.Y, width, r.Height));

                        x += diffPerButton;
                    }
                }
            }

            var y = 0;
            for (var i = 0; i < Controls.Count; i++)
            {
                var b = Controls[i];
                // Children are measured against this control's Size, not against maximumWidth.
                var ps = b.GetPreferredSize(Size);

                if (height == 0)
                    height = ps.Height;

                // A row breaks only when it already holds a child, so a child wider than the whole
                // width gets its own row and its width is then clipped to maximumWidth.
                if (ps.Width > maximumWidth - lineWidth && lineStartIndex < i)
                {
                    FillLine(i - 1);

                    y += height;
                    lineWidth = 0;
                    lineStartIndex = i;
                }

                var w = ps.Width > maximumWidth ? maximumWidth : ps.Width;
                var margin = 0;
                items.Add((b, new System.Drawing.Rectangle(lineWidth, y, w + margin, height)));

                lineWidth += w;
            }

            // The final row is stretched too; with no children lineWidth is 0 and FillLine changes
            // nothing.
            FillLine(items.Count - 1);

            return items;
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        /// <summary>
        /// Returns false without any change when the child has a different parent; an argument that
        /// is not a Control fails the cast.
        /// </summary>
        public bool RemoveChild(object child)
        {
            var control = (Control)child;
            if (control.Parent != this)
                return false;

            Controls.Remove(control);
            return true;
        }

        /// <summary>
        /// These explicit implementations route the interface's suspend and resume calls to the
        /// WinForms methods.
        /// </summary>
        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);
    }
}
