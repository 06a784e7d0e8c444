/*
 * Holds shared inline CSS style strings, here the pointer cursor.
 */
namespace FenraNix.UI.BlazorForms;

internal static class CssStyles
{
    public const string CursorPointer = "cursor: pointer;";
}
