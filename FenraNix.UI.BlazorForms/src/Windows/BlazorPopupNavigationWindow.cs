/*
 * A popup window with a window bar whose footer shows a navigation menu control, created once,
 * added as a child and rebuilt from the merged menu whenever the menu changes.
 */
using FenraNix.UI.BlazorForms.Controls;

namespace FenraNix.UI.BlazorForms.Windows;

internal class BlazorPopupNavigationWindow : BlazorPopupWindow
{
    private readonly NavigationMenuControl _navigationMenuControl;

    protected override bool HasWindowBar => true;
    protected override System.Action<DynamicRenderTreeBuilder> FooterRenderer => x => RenderChild(x, _navigationMenuControl);

    public BlazorPopupNavigationWindow()
    {
        _navigationMenuControl = new NavigationMenuControl();
        Children.Add(_navigationMenuControl);
    }

    protected override void OnMenuChanged()
    {
        base.OnMenuChanged();

        _navigationMenuControl?.Rebuild(MenuController.MergedMenu);
    }
}
