/*
 * Builds a row of buttons from a menu source, with overflow entries gathered under one extra
 * button that opens a context menu. Rebuild splits the items by section, puts toolbar items first
 * and hands the combined list to the synch manager. RefreshMenu is registered as the manager's
 * refresh action; when Refresh reports a change, it rebuilds Children from the top items plus the
 * overflow button.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Menus;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class NavigationMenuControl : ContainerControl
    {
        private readonly MenuSourceSynchManager _synchManager;
        private int _maxPrimaryItemsCount;

        public NavigationMenuControl()
        {
            _synchManager = new MenuSourceSynchManager
            {
                RefreshAction = RefreshMenu,
            };
        }

        public void Rebuild(MenuSource menus)
        {
            var viewMenus = new List<MenuSourceItem>();
            var toolbarMenus = new List<MenuSourceItem>();

            foreach (var menu in menus.Sections)
            {
                switch (menu.Section)
                {
                    case UICommandSection.Toolbar:
                    case UICommandSection.AppToolbar:
                        // Both toolbar sections go to the toolbar list, and every other section
                        // counts as view items.
                        toolbarMenus.AddRange(menu.Items);
                        break;
                    default:
                        viewMenus.AddRange(menu.Items);
                        break;
                }
            }

            // OrderByDescending sorts true above false and is stable, so primaries lead and the
            // rest keep their order: toolbar [A, B*] becomes B*, A, with the view items combined
            // after that.
            var result = CollectionHelper.Combine(toolbarMenus.OrderByDescending(x => x.Metadata.IsPrimary), viewMenus);
            // Only toolbar items count toward the limit passed to Recreate, so view items never
            // raise it.
            _maxPrimaryItemsCount = toolbarMenus.Count;
            _synchManager.Recreate(result.ToList(), _maxPrimaryItemsCount);
        }

        private void RefreshMenu()
        {
            // A false result leaves the existing buttons in place.
            if (!_synchManager.Refresh(4, null, false, false, true))
                return;

            // Children are rebuilt from scratch so no button from an earlier refresh remains.
            Children.Clear();

            foreach (var item in (IEnumerable<MenuSourceItem>)_synchManager.TopItems)
            {
                var button = CreateButton();
                _synchManager.SynchButton(item, button);
                Children.Add(button);
            }

            // More Items
            if (_synchManager.MoreItems.Count > 0)
            {
                var button = CreateButton();
                ((ButtonControl)button).IconOnly = true;
                button.Icon = UIPlatformIcons.Functions;
                button.RegisterShowContextMenu(_synchManager.MoreItems);
                Children.Add(button);
            }
        }

        private IButtonControl CreateButton()
        {
            return BlazorFormsPlatform.Instance.ControlFactory.CreateButtonControl();
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            foreach (var item in Children)
                RenderChild(builder, GetChildControl(item));
            builder.CloseElement();
        }
    }
}
