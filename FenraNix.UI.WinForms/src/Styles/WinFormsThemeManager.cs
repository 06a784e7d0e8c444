/*
 * Creates a theme manager whose constructor registers the Material theme.
 */
using FenraNix.UI.Styles;

namespace FenraNix.UI.WinForms.Styles
{
  internal class WinFormsThemeManager : UIThemeManager
  {
    public WinFormsThemeManager()
    {
      RegisterTheme(new WinFormsMaterialTheme());
    }
  }
}
