/*
 * Adds the vacation tab to a record's native pages: it builds a UrlopTabVM for the DTZdarzenie,
 * lets the UI manager generate a dynamic view from it, and embeds that view in a borderless child
 * form. It is exported under the same contract name as NativePageLayout, which uses UrlopPageGuid
 * to decide whether the tab is hidden.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Composition;
#region Using (Zalledor)
using Zalledor.Services;
using Zalledor.Data.DT;
using Zalledor.UI;
using Zalledor.UI.DV;
using Zalledor.UI.Native;
#endregion
using System.Windows.Forms;
using FenraNix.UI; 
using UrlopPlugin.UI.ViewModels;
using UrlopPlugin.UI.Constrollers;
using Zalledor.Logic;

namespace UrlopPlugin.UI
{
    [Export("0C985D2A-B6B9-4177-A9AD-37F99A90EEAF", typeof(INativePageAppendProvider))]
    public class UrlopPageProvider : INativePageAppendProvider, INativePageAppendProviderWithGuid
    {
        /// <summary>
        /// Also compared by NativePageLayout, so both classes must keep this exact value.
        /// </summary>
        internal const string UrlopPageGuid = "C8437256-71D5-4B3D-8526-B76120E26765";

        public Control CreatePage(IDT dt)
        {
            // dt must be a DTZdarzenie: otherwise the cast gives null and the UrlopTabVM
            // constructor fails when it reads Record.
            var zdarzenie = dt as DTZdarzenie;
            var model = new UrlopTabVM(zdarzenie);
            var form = (FenraNix.UI.WinForms.Controls.Views.DynamicView)AllarenUIManager.CreateDynamicControl(model);
            return Warp(form);            
        }

        public Form Warp(Control control)
        {
            var form = new Form();
            // A Form can only be added to another control's Controls collection when it is not
            // top-level.
            form.TopLevel = false;
            form.ShowInTaskbar = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.BackColor = DvSkinInfo.Current.WindowBackColor;

            control.Visible = true;
            control.Dock = DockStyle.Fill;
            control.BindingContext = new BindingContext();
            form.Controls.Add(control);

            return form;
        }

        public Guid PageGuid(IDT dt)
        {
            return new Guid(UrlopPageGuid);
        }

        public string PageName(IDT dt)
        {
            return "Urlop";
        }

        public float PageOrder(IDT dt)
        {
            return 5;
        }
    }
}
