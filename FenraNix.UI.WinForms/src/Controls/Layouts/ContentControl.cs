/*
 * Panel that exposes its child control collection as one Content value, converting both ways
 * through WinFormsTypesConverter, and forwards layout suspend and resume to WinForms.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    public class ContentControl : Panel, IContentControl, IControlWithLayoutSuspend
    {
        public FenraNix.UI.Controls.IControlVisualController VisualController { get; }

        public object Content
        {
            // Content is never stored; each get and set goes through the Controls collection.
            get => WinFormsTypesConverter.GetContentFormControlCollection(Controls);
            set => WinFormsTypesConverter.SetContentFormControlCollection(Controls, value);
        }

        public ContentControl()
        {
            VisualController = new WinFormsControlInfo(this);
        }

        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);
    }
}
