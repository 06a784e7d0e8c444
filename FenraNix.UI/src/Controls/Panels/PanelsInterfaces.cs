using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Panels
{
    public interface ICustomHeaderButton : IButton
    {
    }
    /// <summary>
    /// A page of a dock pages control. Its close button raises CloseButtonClicked: a page someone
    /// listens to closes when its handler calls Close.
    /// </summary>
    public interface IDockElement : IControl, IControlWithClose
    {
        string Id { get; }
        string Caption { get; set; }
        object Content { get; set; }

        event EventHandler CloseButtonClicked;
    }
    public interface IDockElementLegacy : IDockElement, IControlWithLayoutSuspend
    {
    }
    /// <summary>
    /// The pages of a workspace, each with its tab; a page made by CreatePage is among Pages once
    /// added (the DevForms control adds it as it makes it).
    /// </summary>
    public interface IDockPagesControl
    {
        IList<IDockElement> Pages { get; }
        IDockElement ActivePage { get; set; }
        IDockElement CreatePage(string id);
    }
    public interface IDockPanelLegacy : IControlWithLayoutSuspend
    {
    }
    public interface IFrameControl : IControlWithLayoutSuspend
    {
    }
    public interface IGroupPanelControl : IControlWithLayoutSuspend
    {
    }
    public interface INavigationPageBase
    {
    }
    public interface INavigationPane
    {
    }
    public interface ISplitContainerControl : FenraNix.UI.Controls.Layouts.ISplitLayoutControl
    {
        new ISplitPanel Panel1 { get; }
        new ISplitPanel Panel2 { get; }
        SplitPanelIdentity FixedPanel { get; set; }
        SplitPanelIdentity CollapsePanel { get; set; }
        bool IsPanelCollapsed { get; set; }
        event EventHandler SplitterPositionChanged;
    }
    public interface ISplitPanel
    {
        object Container { get; }
        double MinimumSize { get; set; }
    }
    public interface ITabbedControl : IControl
    {
        IList<ITabbedPage> Pages { get; }
        ITabbedPage? ActivePage { get; set; }
        ITabbedPage CreatePage();
        event EventHandler ActivePageChanged;
    }
    public interface ITabbedPage : IContentControl, IControlWithCaption, IControlWithIcon, IControlWithLayoutSuspend
    {
    }
}

namespace FenraNix.UI.Controls.Panels
{
    /// <summary>
    /// How a dock pages control shows its pages.
    /// </summary>
    public enum DockViewType
    {
        Tabs
    }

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
