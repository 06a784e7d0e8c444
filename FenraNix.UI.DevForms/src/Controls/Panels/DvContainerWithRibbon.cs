/*
 * A WinForms panel that hosts a DevExpress ribbon with its status bar above a scrollable
 * absolute-layout area holding the content. The constructor builds and links the ribbon and status
 * bar inside BeginInit/EndInit and a suspended layout. It then adds the content container and
 * docks it to fill the space left over. Menu changes flow from MenuController through its
 * MenuChanged event into a RibbonSynchManager, which receives the merged menu each time. Content
 * is read and written straight through the container's control collection rather than kept in a
 * field.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Layouts;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.DevForms.Controls.Panels
{
    public class DvContainerWithRibbon : Panel, IContentControl, IControlWithMenu, IControlWithLayoutSuspend, IControlWithCaption
    {
        /// <summary>
        /// Private, so callers reach the hosted controls only through Content.
        /// </summary>
        private DvAbsoluteLayoutControl Container { get; } = new DvAbsoluteLayoutControl();

        public IControlVisualController VisualController { get; }

        public IRibbonControl Ribbon { get; }

        public object Content
        {
            get => Container.Controls.GetContentFormControlCollection();
            set => Container.Controls.SetContentFormControlCollection(value);
        }

        public MenuController MenuController { get; } = new MenuController();

        /// <summary>
        /// The caption of the ribbon page that shows the menu.
        /// </summary>
        public string Caption { get; set; }

        public DvContainerWithRibbon()
        {
            VisualController = new WinFormsControlInfo(this);

            var ribbon = new DvRibbonControl();
            var ribbonStatusBar = new RibbonStatusBar();

            SuspendLayout();
            ribbon.BeginInit();

            ribbon.Name = "Ribbon";
            ribbon.RibbonStyle = RibbonControlStyle.UseAppSettings;

            ribbon.AutoSizeItems = true;
            // The expand/collapse item takes id 0 and is the only registered item, so MaxItemId is
            // set one past it and ids given to later items do not clash with it.
            ribbon.ExpandCollapseItem.Id = 0;
            ribbon.Items.AddRange(new BarItem[] { ribbon.ExpandCollapseItem });

            ribbon.MaxItemId = 1;
            ribbon.MdiMergeStyle = RibbonMdiMergeStyle.Always;
            ribbon.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.True;
            ribbon.ShowQuickAccessButton = false;

            // Status bar and ribbon are linked in both directions before either is added to the
            // panel.
            ribbon.StatusBar = ribbonStatusBar;
            ribbonStatusBar.Name = "RibbonStatusBar";
            ribbonStatusBar.Ribbon = ribbon;

            Controls.Add(ribbonStatusBar);
            Controls.Add(ribbon);

            ribbon.EndInit();
            ResumeLayout(false);

            Ribbon = ribbon;

            // Container
            Container.Dock = DockStyle.Fill;
            Container.AutoScroll = true;
            Controls.Add(Container);
            // In WinForms, controls at the front of the z-order are docked last, so the Fill
            // container gets only the area left after the ribbon and status bar have taken their
            // edges.
            Container.BringToFront();

            // Synchronize ribbon with menu
            var synchManager = new RibbonSynchManager(this, ribbon);
            // The lambda captures synchManager, which stays alive as long as this subscription
            // does; the sender is cast to MenuController, so the event must be raised by that
            // controller.
            MenuController.MenuChanged += (s, _) => synchManager.Synchronize(((MenuController)s).MergedMenu);
        }

        /// <summary>
        /// Explicit interface members route to the Control methods of the same names.
        /// </summary>
        void IControlWithLayoutSuspend.SuspendLayout() => SuspendLayout();
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout) => ResumeLayout(performLayout);
    }
}
