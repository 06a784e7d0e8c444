/*
 * A WinForms Panel that serves as an absolute layout container. Children is an object-typed view
 * over the panel's Controls collection. Reading a child's layout info and inserting a child are
 * handed to the shared default WinForms control manager. Removal goes through the Children view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    public class AbsoluteLayoutControl : Panel, IAbsoluteLayoutControl
    {
        public IControlVisualController VisualController { get; }
        /// <summary>
        /// Built on first read and cached in _children, so every later read returns the same
        /// wrapper.
        /// </summary>
        public IList<object> Children => _children ??= Controls.ToCastListFormCollection<Control, object>();

        private IList<object> _children;

        public AbsoluteLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => Children.Remove(child);

        /// <summary>
        /// Explicit interface members forward to Panel's own SuspendLayout and ResumeLayout.
        /// </summary>
        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }
}
