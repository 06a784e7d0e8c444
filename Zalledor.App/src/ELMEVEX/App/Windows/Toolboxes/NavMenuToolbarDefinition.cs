/*
 * Describes the navigation menu as a toolbox window with no group, image or variant, and a caption
 * that falls back to "Menu" when unset. Each CreateContent call builds a new NavMenuToolbar for
 * the given window and passes it the selector that filters which windows it lists.
 */
using System;
using System.Drawing;
using Zalledor;
using FenraNix.UI.Drawing;
using ELMEVEX.ComponentModel;

namespace ELMEVEX.App.Windows.Toolboxes
{
  class NavMenuToolbarDefinition : IAppWindowDefinition
  {
    private string _caption;

    public AppWindowType WindowType => AppWindowType.Toolbox;
    public virtual Guid GroupId => Guid.Empty;
    public string Caption
    {
      get { return AllarenDataHelper.FirstNotNullOrEmpty(_caption, "Menu"); }
      set { _caption = value; }
    }
    public object Image => null;
    public float Order => 0;
    public string VariantId => null;

    public Func<AppWindowIdentity, bool> WindowIdentitySelector { get; set; }

    public object CreateContent(AppDesktopWindow window)
    {
      return new NavMenuToolbar(window, WindowIdentitySelector);
    }
  }
}
