/*
 * Layout container contracts. Every layout control here derives from ILayoutControl, which joins
 * IContainerControl and IControlWithLayoutSuspend. ControlManager can therefore insert and remove
 * their children directly, and BeginLayoutUpdate can suspend their layout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Layouts
{
    public interface IAbsoluteLayoutControl : ILayoutControl
    {
        IList<object> Children { get; }
    }
    public interface IControlWithPaintSuspend
    {
    }
    public interface IFromGroupLayoutControl : ILayoutControl
    {
    }
    public interface IGridLayoutControl : ILayoutControl
    {
    }
    public interface ILayout
    {
    }
    public interface ILayoutControl : IContainerControl, IControlWithLayoutSuspend
    {
    }
    /// <summary>
    /// Each panel is an IContentControl, holding one child through its Content.
    /// </summary>
    public interface ISplitLayoutControl : ILayoutControl
    {
        IContentControl Panel1 { get; }
        IContentControl Panel2 { get; }
        bool AllowCollapse { get; set; }
        bool IsCollapsed { get; set; }
        bool SplitterVisible { get; set; }
        double SplitterPosition { get; set; }
    }
    public interface IStackLayoutControl : ILayoutControl
    {
    }
    public interface ISwitchContentControl : ILayoutControl
    {
    }
    public interface IWrapGridLayoutControl : ILayoutControl
    {
    }
    public interface IWrapLayoutControl : ILayoutControl
    {
    }
}
