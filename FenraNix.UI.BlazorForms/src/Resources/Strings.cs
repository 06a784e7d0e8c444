namespace FenraNix.UI.BlazorForms.Resources
{
    /// <summary>
    /// The platform's texts, written from the keys its callers use.
    /// </summary>
    internal static class Strings
    {
        internal static string PressBackAgainToExit => "Press Back again to leave.";
        internal static string BlazorGridControl_ColumnChooser => "Columns...";
        internal static string Download => "Download";
        internal static string FileEditControl_Preparing => "Preparing...";
        internal static string FileEditControl_MaximumFileLength => "The file is too large (at most {0} KB).";
    }
}
