/*
 * Lays out two content panels beside a splitter: the left panel's width is the splitter position,
 * and the right panel fills what remains. Collapsing hides the left panel and the splitter
 * together. Collapsing is refused unless AllowCollapse is on, and turning AllowCollapse off
 * expands the control. Child calls go to the shared control manager's default handling.
 */
using System.Collections;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;

namespace FenraNix.UI.WinForms.Controls.Layouts
{
    /// <summary>
    /// Two panels side by side: Panel1 on the left, SplitterPosition pixels wide, and Panel2 filling
    /// the rest. Collapsing hides Panel1.
    /// </summary>
    public class SplitLayoutControl : Panel, ISplitLayoutControl
    {
        private readonly ContentControl _panel1;
        private readonly ContentControl _panel2;
        private readonly Splitter _splitter;
        private bool _allowCollapse;

        public IControlVisualController VisualController { get; }
        /// <summary>
        /// Both panels are created once in the constructor, so any value assigned to Panel1 or
        /// Panel2 is ignored.
        /// </summary>
        public IContentControl Panel1 { get => _panel1; set { } }
        public IContentControl Panel2 { get => _panel2; set { } }

        public double SplitterPosition
        {
            get => _panel1.Width;
            // The cast truncates toward zero, so 150.7 sets a width of 150 pixels.
            set => _panel1.Width = (int)value;
        }
        public bool SplitterVisible
        {
            get => _splitter.Enabled;
            set
            {
                _splitter.Enabled = value;
                // When disabled, the splitter stays as a 1-pixel divider between the panels.
                _splitter.Width = value ? 4 : 1;
            }
        }
        public bool AllowCollapse
        {
            get => _allowCollapse;
            set
            {
                _allowCollapse = value;
                if (!value)
                    IsCollapsed = false;
            }
        }
        public bool IsCollapsed
        {
            get => !_panel1.Visible;
            set
            {
                // Only collapsing needs permission, while expanding always applies; the
                // AllowCollapse setter depends on this to expand the control.
                if (value && !_allowCollapse)
                    return;
                _panel1.Visible = !value;
                // Hiding the splitter as well lets Panel2 take the whole width.
                _splitter.Visible = !value;
            }
        }

        public SplitLayoutControl()
        {
            VisualController = new WinFormsControlInfo(this);

            // Layout is held while the three docked children are added, and it is not run on
            // resume.
            SuspendLayout();
            _panel2 = new ContentControl { Dock = DockStyle.Fill };
            _splitter = new Splitter { Dock = DockStyle.Left, Width = 4 };
            _panel1 = new ContentControl { Dock = DockStyle.Left, Width = 200 };
            // Docking goes from the last added control, so Panel1 docks first, then the splitter.
            Controls.Add(_panel2);
            Controls.Add(_splitter);
            Controls.Add(_panel1);
            ResumeLayout(false);
        }

        /// <summary>
        /// The returned list holds the splitter as well as both panels.
        /// </summary>
        public IList GetChildren() => Controls;
        public object GetChildLayoutInfo(object child) => WinFormsControlManager.Default.GetChildLayoutInfoDefault(this, child);
        public void InsertChild(object child, object childLayoutInfo) => WinFormsControlManager.Default.InsertChildDefault(this, child, childLayoutInfo);
        public bool RemoveChild(object child) => WinFormsControlManager.Default.RemoveChildDefault(this, child);

        void IControlWithLayoutSuspend.SuspendLayout() => base.SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => base.ResumeLayout(performLayout);
    }
}
