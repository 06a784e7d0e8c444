/*
 * A text control that builds its color classes with the "bg" prefix.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class BadgeControl : TextControl, IBadgeControl
{
    protected override string ColorClassPrefix => "bg";
}
