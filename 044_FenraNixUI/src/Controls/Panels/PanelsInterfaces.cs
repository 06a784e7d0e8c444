using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Panels
{
    public interface ICustomHeaderButton
    {
    }
    public interface IDockElement
    {
    }
    public interface IDockElementLegacy
    {
    }
    public interface IDockPagesControl
    {
    }
    public interface IDockPanelLegacy
    {
    }
    public interface IFrameControl
    {
    }
    public interface IGroupPanelControl
    {
    }
    public interface INavigationPageBase
    {
    }
    public interface INavigationPane
    {
    }
    public interface ISplitContainerControl
    {
        ISplitPanel Panel1 { get; set; }
        ISplitPanel Panel2 { get; set; }
        bool IsPanelCollapsed { get; set; }
        event EventHandler SplitterPositionChanged;
    }
    public interface ISplitPanel
    {
        object Container { get; set; }
        double MinimumSize { get; set; }
    }
    public interface ITabbedControl
    {
        IList<ITabbedPage> Pages { get; }
        ITabbedPage? ActivePage { get; set; }
        ITabbedPage CreatePage();
    }
    public interface ITabbedPage
    {
    }
}

namespace FenraNix.UI.Controls.Panels
{
    /// <summary>
    /// Where a dock panel sits.
    /// </summary>
    public enum DockPanelStyle
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Fill,
        TabbedDocument
    }
}
