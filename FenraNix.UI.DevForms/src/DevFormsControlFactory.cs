/*
 * Supplies the skin-based implementation of every control interface the WinForms factory exposes,
 * so screens written against those interfaces get this control set once the platform installs the
 * factory. Each method builds a new instance per call and nothing is cached or shared between
 * calls. A few creators keep inherited WinForms types (wait screen, progress screen, placeholder,
 * text control). Some concrete types serve more than one interface: DvSplitContainerControl backs
 * both split containers and split layouts, DvGridControl backs single and multi-line grids, and
 * DvDateTimeEdit backs date and date-time editors.
 */
using System;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.BindingWrappers;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Controls.Widgets;
using FenraNix.UI.DevForms.Controls.Charts;
using FenraNix.UI.DevForms.Controls.Common;
using FenraNix.UI.DevForms.Controls.Editors;
using FenraNix.UI.DevForms.Controls.Layouts;
using FenraNix.UI.DevForms.Controls.Lists;
using FenraNix.UI.DevForms.Controls.Menus;
using FenraNix.UI.DevForms.Controls.Navigations;
using FenraNix.UI.DevForms.Controls.Panels;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Views;
using FenraNix.UI.DevForms.Controls.Widgets;
using FenraNix.UI.DevForms.Windows;
using FenraNix.UI.Screens;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Common;
using FenraNix.UI.WinForms.Controls.Widgets;
using FenraNix.UI.WinForms.Screens;
using FenraNix.UI.WinForms.Windows;
using FenraNix.UI.Windows;

namespace FenraNix.UI.DevForms
{
    public class DevFormsControlFactory : WinFormsControlFactory
    {
        /// <summary>
        /// Window creators pair a controller with a form target: top-level windows get the ribbon
        /// form target, dialogs a plain form target and popup screens a popup form target.
        /// </summary>
        public override IWindow CreateFormWindow() => new DvRibbonFormController(new DvRibbonFormTarget());
        public override IWindow CreateDialogWindow() => new DialogFormController(new DvFormTarget());
        public override IWindow CreatePopupScreen() => new PopupFormController(new DvPopupScreenFormTarget());

        public override IRibbonControl CreateRibbonControl() => new DvRibbonControl();
        public override IBackstageViewControl CreateBackstageViewControl() => new DvBackstageViewControl();
        public override IRecentViewControl CreateRecentViewControl() => new DvRecentViewControl();
        public override IContextMenu CreateContextMenu() => new DvContextMenu();
        public override IContextMenuButton CreateContextMenuButton() => new DvContextSubMenuButton();

        public override INavBarControl CreateNavBarControl() => new DvAccordionNavBarControl();
        /// <summary>
        /// Navigation tabs use a different type from the general CreateTabbedControl result, even
        /// though both return ITabbedControl.
        /// </summary>
        public override ITabbedControl CreateNavTabbedControl() => new DvNavTabbedControl();

        /// <summary>
        /// Both grid creators build the same control type, and only the GridViewType argument
        /// decides between single-line and multi-line rows.
        /// </summary>
        public override IGridControl CreateGridControl() => new DvGridControl(GridViewType.Grid);
        public override IGridControl CreateMultilineGridControl() => new DvGridControl(GridViewType.MultiLineGrid);
        public override ITreeListControl CreateTreeListControl() => new DvTreeControl();

        public override IDockPagesControl CreateDockPagesControl() => new DvDockManagerControl();
        public override ISplitContainerControl CreateSplitContainerControl() => new DvSplitContainerControl();
        public override ITabbedControl CreateTabbedControl() => new DvTabbedControl();
        public override IGroupPanelControl CreateGroupPanelControl() => new DvGroupPanelControl();
        public override IFrameControl CreateFrameControl() => new DvFrameControl();
        public override IContentControl CreateContentControlWithMenu() => new DvContainerWithRibbon();

        public override IGridLayoutControl CreateGridLayoutControl() => new DvGridLayoutControl();
        public override IAbsoluteLayoutControl CreateAbsoluteLayoutControl() => new DvAbsoluteLayoutControl();
        public override IStackLayoutControl CreateStackLayoutControl() => new DvStackLayoutControl();
        /// <summary>
        /// Returns the same type as CreateSplitContainerControl, so split layouts and split
        /// containers share one implementation, each call still getting its own instance.
        /// </summary>
        public override ISplitLayoutControl CreateSplitLayoutControl() => new DvSplitContainerControl();

        public override IProgressBarControl CreateProgressBarControl() => new DvProgressBarControl();
        public override IMarqueeProgressBarControl CreateMarqueeProgressBarControl() => new DvMarqueeProgressBarControl();
        public override ISpinnerControl CreateSpinnerControl() => new DvSpinnerControl();

        public override IChartControl CreateChartControl() => new DvChartControl();
        public override IPivotControl CreatePivotControl() => new DvPivotControl();

        /// <summary>
        /// The wait and progress screens, like the placeholder and text controls below, come from
        /// the inherited WinForms types rather than Dv ones.
        /// </summary>
        public override IWaitScreen CreateWaitScreen() => new WaitScreen();
        public override IExecutionPlanProgressScreen CreateExecutionPlanProgressScreen() => new ProgressScreen();

        public override ITrackBarEditControl CreateTrackBarControl() => new DvTrackBarEditControl();
        public override IPlaceholderControl CreatePlaceholderControl() => new PlaceholderControl();
        public override ITextControl CreateTextControl() => new TextControl();
        public override ILabelControl CreateLabelControl() => new DvLabelControl();
        public override IStaticControl CreateStaticControl() => new DvStaticControl();
        public override IButtonControl CreateButtonControl() => new DvButtonControl();
        public override ICheckButtonControl CreateCheckButtonControl() => new DvCheckButtonControl();
        public override ISearchBarControl CreateSearchBarControl() => new DvSearchControl();
        public override ITextEditControl CreateTextEditControl() => new DvTextEdit();
        public override ITextAreaEditControl CreateTextAreaEditControl() => new DvTextAreaEditControl();
        public override ICheckEditControl CreateCheckEditControl() => new DvCheckEdit();
        public override INumericEditControl CreateNumericControl() => new DvNumericEdit();
        /// <summary>
        /// The date-time and date editors are one type, and the Precision set in the initializer is
        /// the only difference between the two results.
        /// </summary>
        public override IDateTimeEditControl CreateDateTimeEditControl() => new DvDateTimeEdit { Precision = UIDateTimeType.DateTime };
        public override IDateEditControl CreateDateEditControl() => new DvDateTimeEdit { Precision = UIDateTimeType.Date };
        public override IDateTimeRangeEditControl CreateDateTimeRangeEditControl()
        {
            // The range editor is built in two layers. The core control holds the start date, end
            // date and picker button, and the binding wrapper receives the core plus each of those
            // parts. The wrapper, not the core, is what callers get back.
            var c = new DvDateRangeEditControlCore();
            return new BindingDateTimeRangeEditControl(c, c.StartDateControl, c.EndDateControl, c.RangePickerButton);
        }
        public override ITimeSpanEditControl CreateTimeSpanEditControl() => new DvTimeSpanEdit();
        public override IComboBoxEditControl CreateComboBoxEditControl() => new DvComboBoxEditControl();
        public override ITokenEditControl CreateTokenEditControl() => new DvTokenEdit();
        public override ILookupEditCoreControl CreateLookupEditCoreControl() => new DvLookupEditCoreControl();
        public override IFileEditControl CreateFileEditControl() => new DvFileEditControl();
        public override IDirectoryEditControl CreateDirectoryEditControl() => new DvDirectoryEditControl();

        public override IScrollViewControl CreateScrollViewControl() => new DvScrollViewControl();
        public override ISchedulerViewControl CreateSchedulerControl() => new DvSchedulerControl();
    }
}
