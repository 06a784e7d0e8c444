/*
 * Declares the view-control contracts a platform implements; only the dynamic view has a member,
 * the Source object it shows, while the map, object browser, panel, scheduler, scroll and web view
 * contracts are empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Views
{
    public interface IDynamicViewControl
    {
        object Source { get; set; }
    }
    public interface IMapViewControl
    {
    }
    public interface IObjectBrowserControl
    {
    }
    public interface IPanel
    {
    }
    public interface ISchedulerViewControl
    {
    }
    public interface IScrollViewControl
    {
    }
    public interface IWebViewControl
    {
    }
}
