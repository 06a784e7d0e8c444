using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls.Ribbons;
#pragma warning disable CS0618 // Type or member is obsolete

namespace Zalledor.App.Helpers
{
    public static class AllarenAppRibbonHelper
    {
        public static Rectangle LastPressedRibbonLinkRectangle { get { return FenraNix.UI.WinForms.Controls.Ribbons.AppRibbonHelper.LastPressedRibbonLinkRectangle; } }
        public static Point ContextMenuStartPoint
        {
            get
            {
                var r = FenraNix.UI.WinForms.Controls.Ribbons.AppRibbonHelper.LastPressedRibbonLinkRectangle;
                return new Point(r.Left, r.Bottom);
            }
        }



        /// <summary>
        /// Searches direct children only and returns the first ribbon found, or null; ribbons
        /// nested deeper are not found.
        /// </summary>
        public static IRibbonControl FindRibbon(Control window)
        {
            foreach (var control in window.Controls)
                if (control is IRibbonControl r)
                    return r;

            return null;
        }
        /// <summary>
        /// The ribbon is created through the platform control factory and appended to the
        /// container's controls; its docking and position are left to the caller.
        /// </summary>
        public static IRibbonControl InsertRibbon(Control container)
        {
            var ribbon = Zalledor.UI.AllarenUIManager.Platform.ControlFactory.CreateRibbonControl();
            var c = (Control)ribbon;

            c.Name = "Ribbon";

            container.Controls.Add(c);

            return ribbon;
        }
    }
}
