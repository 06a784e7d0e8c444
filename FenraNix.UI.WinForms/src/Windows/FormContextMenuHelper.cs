/*
 * Builds WinForms context menus from MenuSourceItem trees and shows them next to the object that
 * asked for them. The public Show first asks ContextMenuLocationResolver, then falls back to
 * type-specific rules to pick an anchor control and point. The private Show creates the menu,
 * disposes it when the focused control loses focus, and displays it. CreateItems skips
 * non-clickable items and CreateItem recurses into groups; a null in that sequence is a separator
 * the caller must insert.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Menus;
using FenraNix.UI.WinForms.Controls.Ribbons;
using FenraNix.Utils;
using ContextMenu = FenraNix.UI.WinForms.Controls.Menus.ContextMenu;

namespace FenraNix.UI.WinForms.Windows
{
    internal static class FormContextMenuHelper
    {
        /// <summary>
        /// Optional hook consulted first; when it returns a null control the built-in rules below
        /// run and may replace the point it returned.
        /// </summary>
        public static Func<object, (Control Control, System.Drawing.Point? Point)> ContextMenuLocationResolver { get; set; }

        public static void Show(object control, IList<MenuSourceItem> menuItems)
        {
            Control controlForContextMenu = null;
            System.Drawing.Point? pointForContextMenu = null;

            if (control != null && ContextMenuLocationResolver != null)
            {
                var result = ContextMenuLocationResolver(control);
                controlForContextMenu = result.Control;
                pointForContextMenu = result.Point;
            }
            if (controlForContextMenu == null)
            {
                if (control is IRibbonItem ribbonItem)
                {
                    // Reuses the rectangle of the last pressed ribbon link, converted with
                    // RectangleToClient when the ribbon item has a control, so the menu opens at
                    // its bottom-left corner.
                    var rect = AppRibbonHelper.LastPressedRibbonLinkRectangle;
                    controlForContextMenu = ribbonItem.Control as Control;
                    if (controlForContextMenu != null)
                        rect = controlForContextMenu.RectangleToClient(rect);
                    pointForContextMenu = new System.Drawing.Point(rect.Left, rect.Bottom);
                }
                else if (control is ToolStripMenuItem tsmi)
                {
                    // No anchor control is set here, so this point goes straight to the
                    // parameterless Show: the owner strip's top-left, offset by the item's X and
                    // by its top minus 2.
                    var bounds = tsmi.Owner.Bounds;
                    var point = new System.Drawing.Point(bounds.Left, bounds.Top);
                    point.Offset(tsmi.Bounds.X, tsmi.Bounds.Top - 2);
                    pointForContextMenu = point;
                }
                else if (control is ILayoutControl)
                    controlForContextMenu = WinFormsControlManager.GetAsControl(control);
                else if (control is Control c)
                {
                    controlForContextMenu = c;
                    pointForContextMenu = new System.Drawing.Point(0, c.Height);
                }
                else if (control is ValueTuple<object, System.Drawing.Point> tuple)
                {
                    controlForContextMenu = tuple.Item1 as Control;
                    pointForContextMenu = tuple.Item2;
                }
                else
                {
                    // For other objects the last ribbon link position is reused only if it was
                    // pressed under 25 ms ago. Pressed 10 ms ago gives a point; 40 ms ago leaves
                    // both control and point null.
                    if ((DateTime.Now - AppRibbonHelper.LastPressedRibbonLinkTime).TotalMilliseconds < 25)
                    {
                        var rect = AppRibbonHelper.LastPressedRibbonLinkRectangle;
                        pointForContextMenu = new System.Drawing.Point(rect.Left, rect.Bottom);
                    }
                }
            }

            Show(controlForContextMenu, pointForContextMenu, menuItems);
        }
        private static void Show(Control control, System.Drawing.Point? point, IList<MenuSourceItem> menuItems)
        {
            // A null menu means no clickable items were found, so nothing is shown.
            var contextMenu = CreateMenu(menuItems);
            if (contextMenu == null)
                return;

            if (control == null)
                contextMenu.Show(point);
            else
            {
                Control controlToTrackFocus;

                // Disposes the menu once the tracked control loses focus and unsubscribes itself
                // so it runs only once.
                void Hide(object sender, EventArgs args)
                {
                    controlToTrackFocus.LostFocus -= Hide;
                    (contextMenu as IDisposable)?.Dispose();
                }

                controlToTrackFocus = control.Focused ? control : null;
                if (controlToTrackFocus == null)
                {
                    var form = control.FindForm();
                    controlToTrackFocus = form != null ? WinFormsControlManager.FindFocusedControl(form) : null;
                }
                if (controlToTrackFocus != null)
                    controlToTrackFocus.LostFocus += Hide;

                if (point != null)
                    contextMenu.Show(control, point.Value);
                else
                {
                    // With no point the menu is centred on the control: a 200x100 control and an
                    // 80x40 menu give (60, 30).
                    var size = contextMenu.GetPreferredSize();
                    var x = (control.Width - size.Width) / 2;
                    var y = (control.Height - size.Height) / 2;

                    // Once the strip's handle exists its first item is selected so keyboard
                    // navigation starts inside the menu.
                    if (contextMenu is ContextMenuStrip cms)
                        cms.HandleCreated += (s, e) =>
                        {
                            cms.Items[0].Select();
                        };

                    contextMenu.Show(control, new System.Drawing.Point(x, y));
                }
            }
        }
        private static IWinFormsContextMenu CreateMenu(IEnumerable<MenuSourceItem> menuItems)
        {
            IContextMenu contextMenu = null;
            // The menu is created on the first yielded entry, so an empty or all non-clickable
            // list returns null; null entries become separators added directly to the strip.
            foreach (var item in CreateItems(menuItems, () => new ContextMenuButton()))
            {
                contextMenu ??= new ContextMenu();
                if (item == null)
                    ((ContextMenuStrip)contextMenu).Items.Add(new ToolStripSeparator());
                else
                    contextMenu.Add(item);
            }

            return (IWinFormsContextMenu)contextMenu;
        }

        public static IEnumerable<IContextMenuButton> CreateItems(IEnumerable<MenuSourceItem> menuItems, Func<IContextMenuButton> createButton)
        {
            MenuSourceItem previous = null;
            foreach (var item in menuItems)
            {
                if (item.GetIsClickable())
                {
                    // A separator is forced between consecutive clickable items whose
                    // Metadata.Subgroup differs. Skipped items do not update previous, so they
                    // neither split nor join subgroups.
                    var forceSeparator = previous != null && previous.Metadata.Subgroup != item.Metadata.Subgroup;

                    foreach (var menu in CreateItem(item, createButton, createButton, AddSeparator, previous == null, forceSeparator))
                        yield return menu;

                    previous = item;
                }
            }
        }
        /// <summary>
        /// Same walk as the overload above, but group entries are built with createMenu instead of
        /// createButton.
        /// </summary>
        public static IEnumerable<IContextMenuButton> CreateItems(IEnumerable<MenuSourceItem> menuItems, Func<IContextMenuButton> createButton, Func<IContextMenuButton> createMenu)
        {
            MenuSourceItem previous = null;
            foreach (var item in menuItems)
            {
                if (item.GetIsClickable())
                {
                    var forceSeparator = previous != null && previous.Metadata.Subgroup != item.Metadata.Subgroup;

                    foreach (var menu in CreateItem(item, createButton, createMenu, AddSeparator, previous == null, forceSeparator))
                        yield return menu;

                    previous = item;
                }
            }
        }
        private static IEnumerable<IContextMenuButton> CreateItem(MenuSourceItem item, Func<IContextMenuButton> buttonFactory, Func<IContextMenuButton> menuFactory, Func<IContextMenuButton, bool> addSeparator, bool isFirst, bool forceSeparator)
        {
            var menu = item is MenuSourceGroup
                ? menuFactory()
                : buttonFactory();
            menu.Color = item.Color;
            menu.Icon = item.Icon;
            menu.Caption = item.Caption;

            // A separator is needed for a BeginGroup item that is not first, or on a subgroup
            // change. AddSeparator first tries to flag the entry itself, and a null is yielded
            // before the entry only when it cannot.
            if ((item.BeginGroup && !isFirst) || forceSeparator)
                if (addSeparator(menu))
                    yield return null;

            if (item is MenuSourceButton button)
            {
                menu.IsEnabled = button.IsEnabled;
                menu.ShortcutKeyDisplayString = button.Shortcut;
                menu.Click += (s, e) => button.OnClick(menu);
            }
            else
            {
                // Children follow the same separator rules scoped to this group, so the first
                // clickable child never gets a leading separator.
                MenuSourceItem previous = null;
                foreach (var itemNext in ((MenuSourceGroup)item).Items)
                {
                    if (itemNext.GetIsClickable())
                    {
                        forceSeparator = previous != null && previous.Metadata.Subgroup != itemNext.Metadata.Subgroup;

                        foreach (var submenu in CreateItem(itemNext, buttonFactory, menuFactory, addSeparator, previous == null, forceSeparator))
                        {
                            // Null child entries become ToolStripSeparators only when the menu is
                            // a ContextMenuButton; for other menu types they are dropped.
                            if (submenu == null)
                                (menu as ContextMenuButton)?.DropDownItems.Add(new ToolStripSeparator());
                            else
                                menu.Add(submenu);
                        }

                        previous = itemNext;
                    }
                }
            }

            // The entry is yielded after its optional separator and after all its children have
            // been added.
            yield return menu;
        }
        private static bool AddSeparator(IContextMenuButton button)
        {
            // Returns false when the entry could be flagged through a BeginGroup property found by
            // name, and true when the caller must emit a separator itself.
            var setter = TypeUtils.GetProperty(button, "BeginGroup", false);
            if (setter != null)
            {
                setter.SetValue(button, true);
                return false;
            }

            return true;
        }
    }
}
