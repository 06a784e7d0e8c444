/*
 * Stores a rectangle and a timestamp as static, process-wide state for ribbon code to set and
 * read.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace FenraNix.UI.WinForms.Controls.Ribbons
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class AppRibbonHelper
    {
        public static Rectangle LastPressedRibbonLinkRectangle { get; set; }
        internal static DateTime LastPressedRibbonLinkTime { get; set; }
    }
}
