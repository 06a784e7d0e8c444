/*
 * Contracts for platform menu controls: context menus of buttons that nest through Add, and
 * controls that expose a MenuController. Several of these are markers with no members, such as the
 * one ContextMenuController implements.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Menus
{
    public interface IContextMenu
    {
        void Add(IContextMenuButton item);
    }
    public interface IContextMenuButton : IButton, IControlWithCaption, IControlWithIcon
    {
        UIColor Color { get; set; }
        bool IsEnabled { get; set; }
        string ShortcutKeyDisplayString { get; set; }
        void Add(IContextMenuButton child);
    }
    public interface IContextMenuController
    {
    }
    /// <summary>
    /// Setting MergedMenu on this controller raises MenuChanged.
    /// </summary>
    public interface IControlWithMenu
    {
        MenuController MenuController { get; }
    }
    public interface IControlWithPadding
    {
    }
    public interface IToolboxMenuControl : FenraNix.UI.Controls.Layouts.ILayoutControl
    {
    }
}
