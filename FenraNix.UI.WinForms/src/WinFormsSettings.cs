/*
 * Holds process-wide WinForms UI defaults in one mutable instance reached through Current: whether
 * to restore window position, the WebView2 data folder, column auto-width, and the padding and
 * margin Thickness values named for popups, containers, labels, text and controls.
 */
#pragma warning disable 1591 // Missing XML comment

using System;
using System.ComponentModel;

namespace FenraNix.UI.WinForms
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WinFormsSettings
    {
        public static WinFormsSettings Current { get; } = new WinFormsSettings();

        public bool RestoreWindowPosition { get; set; }
        /// <summary>
        /// The folder is built once, when Current is constructed, by appending "\WebView2" to the
        /// user's roaming application-data path.
        /// </summary>
        public string WebViewUserDataFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WebView2";

        public bool ColumnsAutoWidth { get; set; } = true;

        /// <summary>
        /// The four-argument values are read as left, top, right, bottom, which matches how
        /// ConvertPaddingToThickness builds a Thickness.
        /// </summary>
        public Thickness DefaultPopupPadding { get; set; } = new(15, 17, 15, 17);
        public Thickness DefaultContainerFullPadding { get; set; } = new(10);
        public Thickness DefaultContainerPadding { get; set; } = new(5, 7, 5, 7);

        public Thickness DefaultLabelMargin { get; set; } = new(2, 3, 0, 0);
        public Thickness DefaultTextMargin { get; set; } = new(2, 3, 0, 10);
        public Thickness DefaultDescriptionMargin { get; set; } = new(2, 0, 0, 3);
        public Thickness DefaultControlMargin { get; set; } = new(5, 3, 5, 3);
    }
}
