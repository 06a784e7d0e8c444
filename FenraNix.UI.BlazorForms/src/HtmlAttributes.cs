/*
 * Names HTML attribute keys as constants used when building render trees.
 */
namespace FenraNix.UI.BlazorForms;

internal static class HtmlAttributes
{
    public const string Class = "class";
    public const string Style = "style";
    public const string TabIndex = "tabindex";
    public const string Type = "type";
}
