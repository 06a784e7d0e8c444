/*
 * Maps each control request from the ControlFactory base to a concrete Blazor web control, a
 * preset variant of one, or null where this platform offers none. Several methods reuse one class
 * with a single setting changed. Those settings are headers-only tabs, a layout-view grid, a
 * borderless group panel and day precision on the date-time editor. Every method builds a new
 * instance on each call, so nothing is shared between callers.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class BlazorFormsControlFactory : ControlFactory
{
    /// <summary>
    /// Dialog requests get a popup navigation window, while popup screens below get a plain popup
    /// window.
    /// </summary>
    public override IWindow CreateDialogWindow()
    {
        return new BlazorPopupNavigationWindow();
    }
    /// <summary>
    /// Form windows are built as ribbon windows.
    /// </summary>
    public override IWindow CreateFormWindow()
    {
        return new BlazorRibbonWindow();
    }
    public override IWindow CreatePopupScreen()
    {
        return new BlazorPopupWindow();
    }

    public override IRibbonControl CreateRibbonControl()
    {
        return new Menus.RibbonControl();
    }
    public override IToolboxMenuControl CreateToolboxMenuControl()
    {
        return new Menus.ToolboxMenuControl();
    }

    public override INavBarControl? CreateNavBarControl()
    {
        return new Navigators.NavBarControl();
    }
    /// <summary>
    /// Navigation tabs reuse the ordinary tabbed control with TabsHeadersOnly set, so one class
    /// serves both this method and CreateTabbedControl.
    /// </summary>
    public override ITabbedControl? CreateNavTabbedControl()
    {
        return new TabbedControl() { TabsHeadersOnly = true };
    }

    public override ICrumbBarControl CreateCrumbBarControl()
    {
        return new Menus.CrumbBarControl();
    }

    public override IGridControl CreateGridControl()
    {
        return new BlazorGridControl();
    }
    /// <summary>
    /// The multiline grid is the same BlazorGridControl as CreateGridControl, with LayoutView
    /// switched on.
    /// </summary>
    public override IGridControl? CreateMultilineGridControl()
    {
        return new BlazorGridControl() { LayoutView = true };
    }
    /// <summary>
    /// Returns null, so callers of this nullable method must cope with having no tree list control;
    /// the frame, execution plan screen, track bar, switch, scroll view and map methods below
    /// follow the same pattern.
    /// </summary>
    public override ITreeListControl? CreateTreeListControl()
    {
        return null;
    }

    /// <summary>
    /// Dock pages are served by the workspace panel control.
    /// </summary>
    public override IDockPagesControl CreateDockPagesControl()
    {
        return new Panels.WorkspaceControl();
    }
    public override ITabbedControl CreateTabbedControl()
    {
        return new TabbedControl();
    }
    public override IGroupPanelControl CreateGroupPanelControl()
    {
        return new GroupPanelControl();
    }
    /// <summary>
    /// Same class as CreateGroupPanelControl; only ShowBorder differs.
    /// </summary>
    public override IGroupPanelControl CreateGroupPanelControlWithoutBorder()
    {
        return new GroupPanelControl() { ShowBorder = false };
    }
    public override IFrameControl? CreateFrameControl()
    {
        return null;
    }
    public override IContentControl CreateContentControl()
    {
        return new ContentControl();
    }
    public override IContainerControl CreateButtonGroupControl()
    {
        return new ButtonGroupControl();
    }
    public override IStackLayoutControl CreateStackLayoutControl()
    {
        return new StackLayoutControl();
    }
    public override IWrapLayoutControl CreateWrapLayoutControl()
    {
        return new WrapLayoutControl();
    }
    public override IGridLayoutControl CreateGridLayoutControl()
    {
        return new GridLayoutControl();
    }
    public override IAbsoluteLayoutControl CreateAbsoluteLayoutControl()
    {
        return new AbsoluteLayoutControl();
    }
    public override IFromGroupLayoutControl CreateFromGroupLayoutControl()
    {
        return new FormGroupLayoutControl();
    }
    public override ISplitLayoutControl CreateSplitLayoutControl()
    {
        return new SplitLayoutControl();
    }

    public override IProgressBarControl CreateProgressBarControl()
    {
        return new Widgets.ProgressBarControl();
    }
    public override IMarqueeProgressBarControl CreateMarqueeProgressBarControl()
    {
        return new Widgets.MarqueeProgressBarControl();
    }
    public override ISpinnerControl CreateSpinnerControl()
    {
        return new Widgets.SpinnerControl();
    }
    public override IChartControl CreateChartControl()
    {
        return new Widgets.ChartControl();
    }
    public override IWaitScreen CreateWaitScreen()
    {
        return new Windows.WaitScreen();
    }
    public override IExecutionPlanProgressScreen? CreateExecutionPlanProgressScreen()
    {
        return null;
    }
    public override ITrackBarEditControl? CreateTrackBarControl()
    {
        return null;
    }

    public override IPlaceholderControl CreatePlaceholderControl()
    {
        return new PlaceholderControl();
    }
    public override ILabelControl CreateLabelControl()
    {
        return new LabelControl();
    }
    public override ITextControl CreateTextControl()
    {
        return new TextControl();
    }
    public override IBadgeControl CreateBadgeControl()
    {
        return new BadgeControl();
    }
    public override IImageViewControl CreateImageViewControl()
    {
        return new ImageViewControl();
    }
    public override IStaticControl CreateStaticControl()
    {
        return new StaticControl();
    }
    public override ISeparatorControl CreateSeparatorControl()
    {
        return new SeparatorControl();
    }
    public override IButtonControl CreateButtonControl()
    {
        return new ButtonControl();
    }
    public override ICheckButtonControl CreateCheckButtonControl()
    {
        return new CheckButtonControl();
    }
    public override ISearchBarControl CreateSearchBarControl()
    {
        return new SearchBarControl();
    }
    public override ITextEditControl CreateTextEditControl()
    {
        return new TextEditControl();
    }
    public override ITextAreaEditControl CreateTextAreaEditControl()
    {
        return new TextAreaEditControl();
    }
    public override ICheckEditControl CreateCheckEditControl()
    {
        return new CheckEditControl();
    }
    public override ISwitchEditControl? CreateSwitchEditControl()
    {
        return null;
    }
    /// <summary>
    /// The range editor is built in two layers. A core control owns the start date, end date and
    /// picker button. A binding wrapper receives the core and those three parts, and the wrapper is
    /// what callers get back.
    /// </summary>
    public override IDateTimeRangeEditControl CreateDateTimeRangeEditControl()
    {
        var core = new DateTimeRangeEditControlCore();
        return new FenraNix.UI.Controls.BindingWrappers.BindingDateTimeRangeEditControl(core, core.StartDateControl, core.EndDateControl, core.RangePickerButton);
    }
    public override IDateTimeEditControl CreateDateTimeEditControl()
    {
        return new DateTimeEditControl();
    }
    /// <summary>
    /// Date editing reuses the date-time editor with Precision limited to UIDateTimeType.Day.
    /// </summary>
    public override IDateEditControl CreateDateEditControl()
    {
        return new DateTimeEditControl() { Precision = UIDateTimeType.Day };
    }
    public override ITimeSpanEditControl CreateTimeSpanEditControl()
    {
        return new TimeSpanEditControl();
    }
    public override INumericEditControl CreateNumericControl()
    {
        return new NumericEditControl();
    }
    public override IComboBoxEditControl CreateComboBoxEditControl()
    {
        return new ComboBoxEditControl();
    }
    public override ILookupEditCoreControl CreateLookupEditCoreControl()
    {
        return new LookupEditCoreControl();
    }
    public override IColorEditControl CreateColorEditControl()
    {
        return new ColorEditControl();
    }
    public override IFileEditControl CreateFileEditControl()
    {
        return new FileEditControl();
    }

    /// <summary>
    /// Dynamic views are backed by DynamicComponent.
    /// </summary>
    public override IDynamicViewControl CreateDynamicViewControl()
    {
        return new DynamicComponent();
    }
    public override IScrollViewControl? CreateScrollViewControl()
    {
        return null;
    }
    public override IWebViewControl? CreateWebView()
    {
        return new Views.WebViewControl();
    }
    public override IMapViewControl? CreateMapView()
    {
        return null;
    }
    public override ISchedulerViewControl? CreateSchedulerControl()
    {
        return new Views.SchedulerControl();
    }

    /// <summary>
    /// Returns null for every property type, data source and property name, so no control is built
    /// from a property description here.
    /// </summary>
    public override object? CreateControl(Type propertyType, object? dataSource, string? propertyName)
    {
        return null;
    }
}
