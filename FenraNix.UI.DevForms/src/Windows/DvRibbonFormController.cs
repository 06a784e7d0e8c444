/*
 * Controls a ribbon form. Content goes into an absolute layout container that fills the client
 * area, and one section, "Navigation", maps to the form's Navigation property. Each change of the
 * merged menu is split: status sections become status bar buttons, and the rest go to the ribbon
 * through a RibbonSynchManager. Suspending and resuming layout covers both the form and the
 * container, in nested order.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Layouts;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using WFContorl = System.Windows.Forms.Control;
using WFForm = System.Windows.Forms.Form;

namespace FenraNix.UI.DevForms.Windows
{
    class DvRibbonFormController : FormControllerBase, IControlWithPadding, IControlWithLayoutSuspend, IControlWithSections, IControlWithStyle
    {
        /// <summary>
        /// The constructor only takes a DvRibbonFormTarget, so this cast holds.
        /// </summary>
        private DvRibbonFormTarget Form => (DvRibbonFormTarget)base.Form;

        public override object Content
        {
            get => WinFormsTypesConverter.GetContentFormControlCollection(Container.Controls);
            set => WinFormsTypesConverter.SetContentFormControlCollection(Container.Controls, value);
        }
        public IList<ControlSectionAccessor> Sections { get; }
        public Thickness Padding
        {
            get => WinFormsTypesConverter.ConvertPaddingToThickness(Container.Padding);
            set => Container.Padding = WinFormsTypesConverter.ConvertThicknessToPadding(value);
        }
        public UIColor Color
        {
            get => Form.Ribbon.Color;
            set => Form.Ribbon.Color = value;
        }
        public UIFont Font { get; set; }
        public UIColor BackgroundColor { get; set; }


        private DvAbsoluteLayoutControl Container { get; } = new DvAbsoluteLayoutControl();
        private readonly List<(MenuSourceButton Button, BarButtonItem Item)> m_statusItems = new List<(MenuSourceButton, BarButtonItem)>();

        public DvRibbonFormController(DvRibbonFormTarget form) : base(form)
        {
            Sections = new ControlSectionAccessor[]
            {
                new ControlSectionAccessor("Navigation", () => Form.Navigation, v => Form.Navigation = v)
            };

            Container.Dock = System.Windows.Forms.DockStyle.Fill;
            Container.AutoScroll = true;
            // Bringing the container to the front makes its Fill dock take only the area left over
            // by the ribbon, the status bar and any navigation control.
            form.Controls.Add(Container);
            Container.BringToFront();

            form.Load += Form_Load;

            var synch = new RibbonSynchManager(this, Form.Ribbon);
            // A null merged menu clears both the ribbon and the status bar. Otherwise the
            // non-status sections are copied into a new MenuSource, and the visible buttons of the
            // status sections become status items. MainStatus sections come first, because false
            // sorts before true in the stable OrderBy.
            MenuController.MenuChanged += (s, _) =>
            {
                // The window's status section is its status bar; the ribbon shows the rest.
                var menu = ((MenuController)s).MergedMenu;
                var ribbonMenu = new MenuSource();
                foreach (var section in menu?.Sections.Where(x => !IsStatus(x)) ?? Enumerable.Empty<MenuSourceSection>())
                    ribbonMenu.Sections.Add(section);
                synch.Synchronize(menu == null ? null : ribbonMenu);
                SynchronizeStatusBar(menu?.Sections.Where(IsStatus).OrderBy(x => x.Section != UICommandSection.MainStatus).SelectMany(x => x.Items).OfType<MenuSourceButton>().Where(x => x.IsVisible).ToList() ?? new List<MenuSourceButton>());
            };
        }

        /// <summary>
        /// Both the Status and MainStatus sections go to the status bar.
        /// </summary>
        private static bool IsStatus(MenuSourceSection section) => section.Section == UICommandSection.Status || section.Section == UICommandSection.MainStatus;

        /// <summary>
        /// The status bar shows a button per status command; the same buttons shown again only
        /// take their captions and states.
        /// </summary>
        private void SynchronizeStatusBar(List<MenuSourceButton> buttons)
        {
            // A rebuild happens only if the buttons differ in identity or order: old links and
            // ribbon items are removed, and each button gets a new item that forwards its click.
            // For example, [A,B] to [A,B] only refreshes captions, while [A,B] to [B,A] rebuilds.
            if (!buttons.SequenceEqual(m_statusItems.Select(x => x.Button)))
            {
                Form.StatusBar.ItemLinks.Clear();
                foreach (var (_, item) in m_statusItems)
                    Form.Ribbon.Items.Remove(item);
                m_statusItems.Clear();
                foreach (var button in buttons)
                {
                    var item = new BarButtonItem();
                    item.ItemClick += (s, e) => button.OnClick(s);
                    Form.Ribbon.Items.Add(item);
                    Form.StatusBar.ItemLinks.Add(item);
                    m_statusItems.Add((button, item));
                }
            }
            foreach (var (button, item) in m_statusItems)
                (item.Caption, item.Enabled) = (button.Caption, button.IsEnabled);
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // An application icon is taken from the form icon only outside the Office2010 style
            // and only if none is set yet, so an icon set elsewhere stays.
            if (Form.Ribbon.RibbonStyle != DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2010 && Icon != null && Form.Ribbon.ApplicationIcon == null)
                Form.Ribbon.ApplicationIcon = (System.Drawing.Bitmap)WinFormsTypesConverter.ToImage(Icon);
        }

        void IControlWithLayoutSuspend.SuspendLayout()
        {
            // The form is suspended before the container and resumed after it, so the resumes run
            // in the reverse order of the suspends.
            Form.SuspendLayout();
            Container.SuspendLayout();
        }
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
        {
            Container.ResumeLayout(performLayout);
            Form.ResumeLayout(performLayout);
        }
    }
}
