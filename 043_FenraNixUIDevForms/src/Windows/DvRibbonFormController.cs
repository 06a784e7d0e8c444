using DevExpress.XtraEditors;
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
using WFContorl = System.Windows.Forms.Control;
using WFForm = System.Windows.Forms.Form;

namespace FenraNix.UI.DevForms.Windows
{
    class DvRibbonFormController : FormControllerBase, IControlWithPadding, IControlWithLayoutSuspend, IControlWithSections, IControlWithStyle
    {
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

        public DvRibbonFormController(DvRibbonFormTarget form) : base(form)
        {
            Sections = new ControlSectionAccessor[]
            {
                new ControlSectionAccessor("Navigation", () => Form.Navigation, v => Form.Navigation = v)
            };

            Container.Dock = System.Windows.Forms.DockStyle.Fill;
            Container.AutoScroll = true;
            form.Controls.Add(Container);
            Container.BringToFront();

            form.Load += Form_Load;

            var synch = new RibbonSynchManager(this, Form.Ribbon);
            MenuController.MenuChanged += (s, _) => synch.Synchronize(((MenuController)s).MergedMenu);
        }

        private void Form_Load(object sender, EventArgs e)
        {
            if (Form.Ribbon.RibbonStyle != DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2010 && Icon != null && Form.Ribbon.ApplicationIcon == null)
                Form.Ribbon.ApplicationIcon = (System.Drawing.Bitmap)WinFormsTypesConverter.ToImage(Icon);
        }

        void IControlWithLayoutSuspend.SuspendLayout()
        {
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
