/*
 * Panel-based absolute layout that registers itself with DevFormsStyleController and exposes its
 * WinForms Controls collection through the layout interfaces. Child lookup, insertion and removal
 * are delegated to WinFormsControlManager.Default, passing this panel. Layout suspension maps
 * directly onto the base SuspendLayout and ResumeLayout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using DevExpress.XtraEditors;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Layouts
{
    internal class DvAbsoluteLayoutControl : XtraPanel, IAbsoluteLayoutControl
    {
        private IList<object> _children;
        private int _paintSuspendCount;

        #region IVisualControl

        public IControlVisualController VisualController { get; }

        #endregion

        /// <summary>
        /// Created on first access and cached, so every later call returns the same list object.
        /// </summary>
        public IList<object> Children => _children ?? (_children = Controls.ToCastListFormCollection<Control, object>());

        public DvAbsoluteLayoutControl()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
        }

        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => WinFormsControlManager.Default.RemoveChildDefault(this, child);

        #region IControlWithPaintSuspend

        public void SuspendPaint()
        {
            // Counted so that calls can nest: two calls give counts 1 then 2, and only the first
            // reaches Win32Native, and only if the handle exists.
            if (++_paintSuspendCount == 1 && IsHandleCreated)
                Win32Native.Suspend(this);
        }

        public void ResumePaint(bool paint)
        {
            // Only the call that brings the count back to zero resumes native painting, passing
            // paint through.
            if (--_paintSuspendCount == 0 && IsHandleCreated)
                Win32Native.Resume(this, paint);
        }

        #endregion

        #region IControlWithLayoutSuspend

        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);

        #endregion
    }
}
