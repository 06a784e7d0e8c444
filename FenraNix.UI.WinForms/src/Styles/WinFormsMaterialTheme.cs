/*
 * Supplies a Material-style colour theme for Windows Forms by mapping "@"-prefixed colour names to
 * fixed RGB values. ResolveColor answers the names it knows from overridable properties and passes
 * any other name to the base ResolveColor. The base is constructed with a BasicTheme instance.
 */
using FenraNix.UI.Styles;

namespace FenraNix.UI.WinForms.Styles
{
  public class WinFormsMaterialTheme : UITheme
  {
    #region Material Colors

    /// <summary>
    /// The colours are virtual properties, so a subclass can change one palette entry without
    /// rewriting ResolveColor.
    /// </summary>
    protected virtual UIColor PrimaryColor => UIColor.FromRgb(3, 169, 244);
    protected virtual UIColor LightPrimaryColor => UIColor.FromRgb(179, 229, 252);
    protected virtual UIColor DarkPrimaryColor => UIColor.FromRgb(2, 136, 209);
    protected virtual UIColor PrimaryTextColor => UIColor.FromRgb(33, 33, 33);
    protected virtual UIColor SecondaryTextColor => UIColor.FromRgb(117, 117, 117);
    protected virtual UIColor TextColor => UIColor.FromRgb(255, 255, 255);
    protected virtual UIColor AccentColor => UIColor.FromRgb(255, 193, 7);
    protected virtual UIColor DividerColor => UIColor.FromRgb(189, 189, 189);
    protected virtual UIColor BackgroundColor => UIColor.FromRgb(250, 250, 250);
    protected virtual UIColor LinkColor => UIColor.FromRgb(2, 136, 209);

    #endregion

    public WinFormsMaterialTheme() : this("Material")
    {
    }
    /// <summary>
    /// Protected so a subclass can register under its own name while reusing the colour mapping.
    /// </summary>
    protected WinFormsMaterialTheme(string name) : base(name, new BasicTheme())
    {
    }

    public override UIColor ResolveColor(string colorName)
    {
      return colorName switch
      {
        "@primary" => PrimaryColor,
        "@primary-light" => LightPrimaryColor,
        "@primary-dark" => DarkPrimaryColor,

        "@primary-text" => PrimaryTextColor,
        "@secondary-text" => SecondaryTextColor,
        "@text" => TextColor,
        "@accent" => AccentColor,
        "@divider" => DividerColor,

        "@background" => BackgroundColor,

        "@link" => LinkColor,

        // The data-state colours (an import's error row) are the palette's.
        "@success" => UIColors.Green,
        "@info" => UIColors.Blue,
        "@warning" => UIColors.Orange,
        "@danger" => UIColors.Red,

        _ => base.ResolveColor(colorName),
      };
    }

    protected override void Apply(UITheme resolver)
    {
    }
  }
}
