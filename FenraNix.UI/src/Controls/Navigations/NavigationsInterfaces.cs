/*
 * Contracts for navigation controls: a crumb bar whose items are captioned buttons, and a
 * navigation bar of groups that hold items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Navigations
{
    public interface ICrumbBarControl
    {
    }
    public interface ICrumbBarItem : IControlWithCaption, IButton
    {
    }
    /// <summary>
    /// Groups and items come from the bar's own CreateGroup and CreateItem. The bar tracks
    /// ActiveItem, while each item raises its own Click.
    /// </summary>
    public interface INavBarControl
    {
        IList<INavBarGroup> Groups { get; }
        INavBarItem ActiveItem { get; set; }
        INavBarGroup CreateGroup();
        INavBarItem CreateItem();
    }
    public interface INavBarGroup
    {
        string Caption { get; set; }
        object Icon { get; set; }
        bool Expanded { get; set; }
        bool IsVisible { get; set; }
        IList<INavBarItem> Items { get; }
    }
    public interface INavBarItem
    {
        event EventHandler Click;

        string Caption { get; set; }
        object Icon { get; set; }
        bool IsVisible { get; set; }
    }
}
