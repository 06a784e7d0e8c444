/*
 * Names the HTML click event attribute as a shared constant.
 */
namespace FenraNix.UI.BlazorForms;

internal static class HtmlEvents
{
    public const string OnClick = "onclick";
}
