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
    public interface INavBarControl
    {
        IList<INavBarGroup> Groups { get; }
        INavBarGroup CreateGroup();
        INavBarItem CreateItem();
    }
    public interface INavBarGroup
    {
    }
    public interface INavBarItem
    {
    }
}
