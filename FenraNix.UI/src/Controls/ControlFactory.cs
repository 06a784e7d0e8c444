/*
 * Is the one place the UI asks for platform controls. Each method returns null here, and a
 * platform subclass overrides the kinds it supports, so callers must expect null for any kind.
 * CreateEditorControl and the two-argument CreateControl are built on the other methods: they
 * choose by type and then call the matching virtual method. Their results are therefore null when
 * the platform lacks that control.
 */
using System;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Features;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Controls.Widgets;
using FenraNix.UI.Screens;
using FenraNix.UI.Windows;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// Makes the platform's controls, one method per control kind. A kind the platform does not
    /// have gives null.
    /// </summary>
    public class ControlFactory
    {
        /// <summary>
        /// A null default rather than an abstract method, so a platform overrides only the controls
        /// it has.
        /// </summary>
        public virtual IAbsoluteLayoutControl CreateAbsoluteLayoutControl() => null;
        public virtual IBackstageViewControl CreateBackstageViewControl() => null;
        public virtual IBadgeControl CreateBadgeControl() => null;
        public virtual IButtonControl CreateButtonControl() => null;
        public virtual IContainerControl CreateButtonGroupControl() => null;
        public virtual IChartControl CreateChartControl() => null;
        public virtual ICheckButtonControl CreateCheckButtonControl() => null;
        public virtual ICheckEditControl CreateCheckEditControl() => null;
        public virtual IColorEditControl CreateColorEditControl() => null;
        public virtual IComboBoxEditControl CreateComboBoxEditControl() => null;
        public virtual IContentControl CreateContentControlWithMenu() => null;
        public virtual IContentControl CreateContentControl() => null;
        public virtual IContextMenuButton CreateContextMenuButton() => null;
        public virtual IContextMenu CreateContextMenu() => null;
        /// <summary>
        /// The property-bound editor a platform builds; the two-argument overload below resolves
        /// the property type by reflection and calls this.
        /// </summary>
        public virtual object CreateControl(Type propertyType, object dataSource, string propertyName) => null;
        /// <summary>
        /// The editor of the data source's property, bound to it.
        /// </summary>
        public object CreateControl(object dataSource, string propertyName)
            => CreateControl(dataSource.GetType().GetProperty(propertyName).PropertyType, dataSource, propertyName);
        /// <summary>
        /// The editor for values of the type: a check box for bool, a numeric editor for numbers,
        /// a date-time editor, a time span editor, a combo box for enums, a colour editor, else a
        /// text editor.
        /// </summary>
        public virtual object CreateEditorControl(Type propertyType)
        {
            // Nullable is unwrapped first, so int? gets the numeric editor and DateTime? the
            // date-time editor, as their plain types do.
            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type == typeof(bool))
                return CreateCheckEditControl();
            if (type == typeof(DateTime))
                return CreateDateTimeEditControl();
            if (type == typeof(TimeSpan))
                return CreateTimeSpanEditControl();
            if (type == typeof(UIColor))
                return CreateColorEditControl();
            // Enums are tested before numbers, so an enum always gets a combo box.
            if (type.IsEnum)
                return CreateComboBoxEditControl();
            // Only these six number types get a numeric editor. byte, sbyte, ushort, uint and
            // ulong fall through to the text editor.
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                return CreateNumericControl();
            // Every other type, string included, gets a text editor.
            return CreateTextEditControl();
        }
        public virtual ICrumbBarControl CreateCrumbBarControl() => null;
        /// <summary>
        /// Date-only, date-time and range editors are separate kinds.
        /// BindingDateTimeRangeEditControl builds a range from two date editors.
        /// </summary>
        public virtual IDateEditControl CreateDateEditControl() => null;
        public virtual IDateTimeEditControl CreateDateTimeEditControl() => null;
        public virtual IDateTimeRangeEditControl CreateDateTimeRangeEditControl() => null;
        /// <summary>
        /// Dialog, form and popup windows are separate methods that all return IWindow.
        /// </summary>
        public virtual IWindow CreateDialogWindow() => null;
        public virtual IDirectoryEditControl CreateDirectoryEditControl() => null;
        public virtual IDockPagesControl CreateDockPagesControl() => null;
        public virtual IDynamicViewControl CreateDynamicViewControl() => null;
        public virtual IExecutionPlanProgressScreen CreateExecutionPlanProgressScreen() => null;
        public virtual IFileEditControl CreateFileEditControl() => null;
        public virtual IWindow CreateFormWindow() => null;
        public virtual IFrameControl CreateFrameControl() => null;
        public virtual IFromGroupLayoutControl CreateFromGroupLayoutControl() => null;
        public virtual IGridControl CreateGridControl() => null;
        public virtual IGridLayoutControl CreateGridLayoutControl() => null;
        /// <summary>
        /// Group panels with and without a border share one interface and differ only in the method
        /// called.
        /// </summary>
        public virtual IGroupPanelControl CreateGroupPanelControlWithoutBorder() => null;
        public virtual IGroupPanelControl CreateGroupPanelControl() => null;
        public virtual IImageViewControl CreateImageViewControl() => null;
        public virtual ILabelControl CreateLabelControl() => null;
        public virtual ILookupEditCoreControl CreateLookupEditCoreControl() => null;
        public virtual IMapViewControl CreateMapView() => null;
        public virtual IMarqueeProgressBarControl CreateMarqueeProgressBarControl() => null;
        /// <summary>
        /// A multiline grid returns the same IGridControl contract as CreateGridControl.
        /// </summary>
        public virtual IGridControl CreateMultilineGridControl() => null;
        public virtual INavBarControl CreateNavBarControl() => null;
        /// <summary>
        /// Nav-tabbed and plain tabbed controls share ITabbedControl.
        /// </summary>
        public virtual ITabbedControl CreateNavTabbedControl() => null;
        /// <summary>
        /// CreateEditorControl uses this for numbers.
        /// </summary>
        public virtual INumericEditControl CreateNumericControl() => null;
        public virtual IObjectBrowserControl CreateObjectBrowserControl() => null;
        public virtual IPivotControl CreatePivotControl() => null;
        public virtual IPlaceholderControl CreatePlaceholderControl() => null;
        public virtual IWindow CreatePopupScreen() => null;
        public virtual IProgressBarControl CreateProgressBarControl() => null;
        public virtual IRecentViewControl CreateRecentViewControl() => null;
        public virtual IRibbonControl CreateRibbonControl() => null;
        public virtual ISchedulerViewControl CreateSchedulerControl() => null;
        public virtual IScrollViewControl CreateScrollViewControl() => null;
        public virtual ISearchBarControl CreateSearchBarControl() => null;
        public virtual ISeparatorControl CreateSeparatorControl() => null;
        public virtual ISpinnerControl CreateSpinnerControl() => null;
        public virtual ISplitContainerControl CreateSplitContainerControl() => null;
        public virtual ISplitLayoutControl CreateSplitLayoutControl() => null;
        public virtual IStackLayoutControl CreateStackLayoutControl() => null;
        public virtual IStaticControl CreateStaticControl() => null;
        public virtual ISwitchContentControl CreateSwitchContentControl() => null;
        public virtual ISwitchEditControl CreateSwitchEditControl() => null;
        public virtual ITabbedControl CreateTabbedControl() => null;
        public virtual ITextAreaEditControl CreateTextAreaEditControl() => null;
        public virtual ITextControl CreateTextControl() => null;
        /// <summary>
        /// CreateEditorControl's fallback editor.
        /// </summary>
        public virtual ITextEditControl CreateTextEditControl() => null;
        public virtual ITimeSpanEditControl CreateTimeSpanEditControl() => null;
        public virtual ITokenEditControl CreateTokenEditControl() => null;
        public virtual IToolTipManager CreateToolTipManager() => null;
        public virtual IToolboxMenuControl CreateToolboxMenuControl() => null;
        public virtual ITrackBarEditControl CreateTrackBarControl() => null;
        public virtual ITreeListControl CreateTreeListControl() => null;
        public virtual IWaitScreen CreateWaitScreen() => null;
        /// <summary>
        /// Web views are a kind of their own; a platform that returns null here has no web view.
        /// </summary>
        public virtual IWebViewControl CreateWebView() => null;
        public virtual IWrapGridLayoutControl CreateWrapGridLayoutControl() => null;
        public virtual IWrapLayoutControl CreateWrapLayoutControl() => null;
    }
}
