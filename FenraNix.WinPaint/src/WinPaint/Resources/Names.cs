/*
 * Fixed English display texts for the editor's commands, menus and submenus. Each is an
 * expression-bodied property, so callers look up a text by property name and nothing is localised
 * here.
 */
namespace FenraNix.WinPaint.Resources
{
    /// <summary>
    /// Texts of the editor's commands and menus (written from the keys its callers use).
    /// </summary>
    internal static class Names
    {
        public static string AutoZoom => "Auto zoom";
        public static string ChangeBackColor => "Change back color";
        public static string ChangeFont => "Change font";
        public static string ChangeForeColor => "Change fore color";
        public static string ChangePenSize => "Change pen size";
        public static string ChangeSize => "Change size";
        public static string ClearSelection => "Clear selection";
        public static string Copy => "Copy";
        public static string CropToSelection => "Crop to selection";
        public static string Cut => "Cut";
        public static string DrawSettings => "Draw settings";
        public static string Effects => "Effects";
        /// <summary>
        /// The property names and the texts differ here: ExportLayer and ImportLayer read just
        /// "Export" and "Import", and ImageLayer reads "Image".
        /// </summary>
        public static string ExportLayer => "Export";
        public static string FlipHorizontal => "Flip horizontal";
        public static string FlipVertical => "Flip vertical";
        public static string ImageLayer => "Image";
        public static string ImportLayer => "Import";
        public static string Mode => "Mode";
        public static string Paste => "Paste";
        public static string RectangleSelect => "Rectangle select";
        public static string Redo => "Redo";
        /// <summary>
        /// The rotate texts contain a degree sign, so this file must be saved in an encoding that
        /// keeps that character.
        /// </summary>
        public static string Rotate_180 => "Rotate 180°";
        public static string Rotate_270 => "Rotate 270°";
        public static string Rotate_90 => "Rotate 90°";
        public static string SelectAll => "Select all";
        public static string Selection => "Selection";
        public static string SwitchColors => "Switch colors";
        /// <summary>
        /// The SwitchTo texts give only the tool's name, such as "Ellipse", with no verb, so the
        /// same string fits a tool menu entry.
        /// </summary>
        public static string SwitchToEllipse => "Ellipse";
        public static string SwitchToFill => "Fill";
        public static string SwitchToLine => "Line";
        public static string SwitchToPen => "Pen";
        public static string SwitchToRectangle => "Rectangle";
        public static string SwitchToText => "Text";
        public static string Undo => "Undo";
        public static string Zoom => "Zoom";
        public static string ZoomIn => "Zoom in";
        public static string ZoomOut => "Zoom out";
    }
}
