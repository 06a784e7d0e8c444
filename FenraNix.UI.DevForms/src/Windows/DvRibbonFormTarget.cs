/*
 * A ribbon form whose constructor builds a DvRibbonControl in TabletOfficeSlim style, linked to a
 * status bar, with a skin gallery in the page header. The Navigation property docks a control on
 * the left at a width of 220. Keystrokes pass through the controller in the same order as in
 * DvFormTarget.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Windows;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.DevForms.Windows
{
    class DvRibbonFormTarget : RibbonForm, FenraNix.UI.Controls.IControlTarget
    {
        public FormControllerBase FormController { get; private set; }

        FenraNix.UI.Controls.IControl FenraNix.UI.Controls.IControlTarget.Proxy
        {
            get => FormController;
            set => FormController = (FormControllerBase)value;
        }

        public new DvRibbonControl Ribbon => (DvRibbonControl)base.Ribbon;

        public object Navigation
        {
            get => NavigationControl;
            set
            {
                // Setting the same object again does nothing.
                if (Navigation != value)
                {
                    // The previous control is removed. A new one is docked on the left with a
                    // minimum width of 220 and the form's current height; a value that yields no
                    // control just clears the navigation.
                    var nc = WinFormsControlManager.GetAsControl(value);
                    if (NavigationControl != null)
                        Controls.Remove(NavigationControl);
                    if (nc != null)
                    {
                        nc.Dock = DockStyle.Left;
                        nc.MinimumSize = new Size(220, 0);
                        nc.Size = new Size(220, Height);
                        Controls.Add(nc);
                    }

                    // The acrylic accent only changes before the handle exists, and it is on only
                    // while a navigation control is present.
                    if (!IsHandleCreated)
                        EnableAcrylicAccent = nc != null;

                    NavigationControl = nc;
                }
            }
        }

        protected override bool ShowWithoutActivation => FormController.ShowWithoutActivation;

        public DvRibbonFormTarget()
        {
            var ribbonControl1 = new DvRibbonControl();
            var ribbonStatusBar1 = new RibbonStatusBar();

            SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ribbonControl1).BeginInit();

            Name = "RibbonForm";
            FormBorderEffect = FormBorderEffect.Shadow;

            DoubleBuffered = true;

            ribbonControl1.Name = "Ribbon";
            ribbonControl1.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.TabletOfficeSlim;
            ribbonControl1.AutoSizeItems = true;
            // The expand-collapse item takes id 0 and MaxItemId is set to 1, so items added later
            // get ids after it.
            ribbonControl1.ExpandCollapseItem.Id = 0;
            ribbonControl1.Items.AddRange(new BarItem[] { ribbonControl1.ExpandCollapseItem });
            ribbonControl1.MaxItemId = 1;
            ribbonControl1.MdiMergeStyle = DevExpress.XtraBars.Ribbon.RibbonMdiMergeStyle.Always;
            ribbonControl1.ShowExpandCollapseButton =  DevExpress.Utils.DefaultBoolean.True;
            ribbonControl1.ShowQuickAccessButton = true;
            ribbonControl1.StatusBar = ribbonStatusBar1;

            AddSkinGallery(ribbonControl1);

            ribbonStatusBar1.Name = "RibbonStatusBar";
            // The status bar and the ribbon are linked both ways before both are added. The ribbon
            // is then set as the base Ribbon, which the Ribbon property casts back to
            // DvRibbonControl.
            ribbonStatusBar1.Ribbon = ribbonControl1;
            Controls.Add(ribbonStatusBar1);
            Controls.Add(ribbonControl1);
            base.Ribbon = ribbonControl1;
            StatusBar = ribbonStatusBar1;

            ((System.ComponentModel.ISupportInitialize)ribbonControl1).EndInit();
            // Passing false skips an immediate layout pass.
            ResumeLayout(false);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return FormController.ProcessWindowCmdKey(this, keyData) || base.ProcessCmdKey(ref msg, keyData) || FormController.ProcessWindowCmdKeyAfter(this, keyData);
        }

        private static void AddSkinGallery(RibbonControl ribbon)
        {
            var gallery = new SkinRibbonGalleryBarItem() { Id = 26 };
            ribbon.Items.Add(gallery);
            ribbon.PageHeaderItemLinks.Add(gallery);
            gallery.Initialize();
            // Picking a skin in the gallery asks the platform, if there is one, to run its
            // skin-change handling.
            gallery.GalleryItemClick += (s, e) => DevFormsPlatform.Instance?.OnCurrentSkinChanged();
        }
    }
}
