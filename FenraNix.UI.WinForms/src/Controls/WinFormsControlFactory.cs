/*
 * Supplies the WinForms implementation of every control-creation hook of the shared ControlFactory
 * base. Each override builds a concrete WinForms control and hands it back through the
 * platform-neutral interface, so callers never depend on WinForms types. A few overrides also
 * configure the instance before returning it, such as hiding a border or fixing date precision.
 * The date-range editor is assembled from a core control and its parts. CreateControl combines the
 * base class's type-driven editor choice with WinForms data binding, so an editor comes back
 * already wired to a data source property.
 */
using FenraNix.UI.Annotations;
using System;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Controls.Widgets;
using FenraNix.UI.Windows;
using FenraNix.UI.WinForms.Controls.Common;
using FenraNix.UI.WinForms.Controls.Editors;
using FenraNix.UI.WinForms.Controls.Features;
using FenraNix.UI.WinForms.Controls.Layouts;
using FenraNix.UI.WinForms.Controls.Lists;
using FenraNix.UI.WinForms.Controls.Menus;
using FenraNix.UI.WinForms.Controls.Navigations;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Controls.Views;
using FenraNix.UI.WinForms.Controls.Widgets;
using FenraNix.UI.WinForms.Screens;
using FenraNix.UI.WinForms.Windows;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls
{
    /// <summary>
    /// Each call returns a new instance, so nothing is shared between the controls it hands out.
    /// </summary>
    public class WinFormsControlFactory : ControlFactory
    {
        #region Windows

        /// <summary>
        /// Each call pairs a new FormTarget with a new DialogFormController and returns the
        /// controller as the window.
        /// </summary>
        public override IWindow CreateDialogWindow()
        {
            return new DialogFormController(new FormTarget());
        }

        #endregion
        #region Menus

        public override UI.Controls.Menus.IToolboxMenuControl CreateToolboxMenuControl()
        {
            return new ToolboxMenuControl();
        }
        public override UI.Controls.Navigations.ICrumbBarControl CreateCrumbBarControl()
        {
            return new CrumbBar();
        }
        public override IContextMenu CreateContextMenu()
        {
            // The Menus. prefix selects the ContextMenu class from this project's Menus namespace.
            return new Menus.ContextMenu();
        }
        public override IContextMenuButton CreateContextMenuButton()
        {
            return new ContextMenuButton();
        }

        #endregion
        #region Panels

        /// <summary>
        /// Navigation tabs use ViewTabPanel, while CreateTabbedControl uses TabPanel, even though
        /// both return ITabbedControl.
        /// </summary>
        public override ITabbedControl CreateNavTabbedControl()
        {
            return new ViewTabPanel();
        }
        public override IGridControl CreateGridControl()
        {
            return new GridControl();
        }
        public override ITabbedControl CreateTabbedControl()
        {
            return new TabPanel();
        }
        public override IGroupPanelControl CreateGroupPanelControl()
        {
            return new GroupPanelControl();
        }
        /// <summary>
        /// This is the same class as CreateGroupPanelControl, with the object initializer turning
        /// the border off before the caller receives it.
        /// </summary>
        public override IGroupPanelControl CreateGroupPanelControlWithoutBorder()
        {
            return new GroupPanelControl() { ShowBorder = false };
        }
        public override IFrameControl CreateFrameControl()
        {
            return new FrameControl();
        }

        #endregion
        #region Layouts

        public override UI.Controls.IContentControl CreateContentControl()
        {
            return new Layouts.ContentControl();
        }
        public override ISwitchContentControl CreateSwitchContentControl()
        {
            return new SwitchContentControl();
        }
        /// <summary>
        /// The button group is exposed only as a general IContainerControl, backed by
        /// ButtonsLayoutControl.
        /// </summary>
        public override UI.Controls.IContainerControl CreateButtonGroupControl()
        {
            return new ButtonsLayoutControl();
        }
        public override IStackLayoutControl CreateStackLayoutControl()
        {
            return new StackLayoutControl();
        }
        public override IWrapLayoutControl CreateWrapLayoutControl()
        {
            return new WrapLayoutControl();
        }
        public override IWrapGridLayoutControl CreateWrapGridLayoutControl()
        {
            return new WrapGridLayoutControl();
        }
        public override IGridLayoutControl CreateGridLayoutControl()
        {
            return new GridLayoutControl();
        }
        public override IAbsoluteLayoutControl CreateAbsoluteLayoutControl()
        {
            return new AbsoluteLayoutControl();
        }
        public override ISplitLayoutControl CreateSplitLayoutControl()
        {
            return new SplitLayoutControl();
        }

        #endregion
        #region Widgets

        public override IProgressBarControl CreateProgressBarControl()
        {
            return new ProgressBarControl();
        }
        public override IMarqueeProgressBarControl CreateMarqueeProgressBarControl()
        {
            return new MarqueeProgressBarControl();
        }

        #endregion
        #region Screens

        public override UI.Screens.IWaitScreen CreateWaitScreen()
        {
            return new WaitScreen();
        }
        /// <summary>
        /// Execution-plan progress is shown with the general ProgressScreen class.
        /// </summary>
        public override UI.Screens.IExecutionPlanProgressScreen CreateExecutionPlanProgressScreen()
        {
            return new ProgressScreen();
        }

        #endregion
        #region Common

        public override IPlaceholderControl CreatePlaceholderControl()
        {
            return new PlaceholderControl();
        }
        public override ILabelControl CreateLabelControl()
        {
            // Labels are served by SimpleLink rather than a separate label class.
            return new SimpleLink();
        }
        public override ITextControl CreateTextControl()
        {
            return new TextControl();
        }
        public override IBadgeControl CreateBadgeControl()
        {
            return new BadgeControl();
        }
        public override IStaticControl CreateStaticControl()
        {
            return new StaticControl();
        }
        public override ISeparatorControl CreateSeparatorControl()
        {
            return new SeparatorControl();
        }
        public override UI.Controls.Common.IButtonControl CreateButtonControl()
        {
            return new ButtonControl();
        }
        public override ISearchBarControl CreateSearchBarControl()
        {
            return new SearchBarControl();
        }
        public override IImageViewControl CreateImageViewControl()
        {
            return new ImageViewControl();
        }

        #endregion
        #region Editors

        public override ITextEditControl CreateTextEditControl()
        {
            return new TextEditControl();
        }
        public override ITextAreaEditControl CreateTextAreaEditControl()
        {
            return new TextAreaEditControl();
        }
        public override ISwitchEditControl CreateSwitchEditControl()
        {
            return null;
        }
        public override ICheckEditControl CreateCheckEditControl()
        {
            return new CheckEditControl();
        }
        public override IDateTimeRangeEditControl CreateDateTimeRangeEditControl()
        {
            // The core control is built first, because the wrapper below needs its start date
            // part, end date part and picker button.
            var c = new DateTimeRangeEditControlCore();

            // The caller receives the binding wrapper, not the core control, so binding goes
            // through BindingDateTimeRangeEditControl.
            return new UI.Controls.BindingWrappers.BindingDateTimeRangeEditControl(c, c.StartDateControl, c.EndDateControl, c.RangePickerButton);
        }
        public override IDateTimeEditControl CreateDateTimeEditControl()
        {
            // The same DateTimeEditControl class backs both date-and-time and date-only editors;
            // only Precision differs, DateTime here and Date in CreateDateEditControl.
            return new DateTimeEditControl() { Precision = UIDateTimeType.DateTime };
        }
        public override IDateEditControl CreateDateEditControl()
        {
            return new DateTimeEditControl() { Precision = UIDateTimeType.Date };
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
            // Combo boxes are backed by NullableComboBox.
            return new NullableComboBox();
        }
        public override ILookupEditCoreControl CreateLookupEditCoreControl()
        {
            return base.CreateLookupEditCoreControl();
        }
        public override IColorEditControl CreateColorEditControl()
        {
            return new ColorEditControl();
        }

        #endregion
        #region Views

        public override IDynamicViewControl CreateDynamicViewControl()
        {
            return new DynamicView();
        }
        public override IObjectBrowserControl CreateObjectBrowserControl()
        {
            return new ObjectBrowserControl();
        }
        public override IScrollViewControl CreateScrollViewControl()
        {
            return new ScrollViewControl();
        }
        public override IWebViewControl CreateWebView()
        {
            return new WebViewControl();
        }
        public override UI.Controls.Features.IToolTipManager CreateToolTipManager()
        {
            return new WinFormsToolTipManager();
        }

        #endregion
        #region Others

        /// <summary>
        /// Builds an editor for a property type and binds its Value property to
        /// dataSource.propertyName, so the control returned is ready to edit that property.
        /// </summary>
        public override object CreateControl(Type propertyType, object dataSource, string propertyName)
        {
            // All three arguments are checked before any control is made, so a null argument
            // throws without creating anything.
            Guard.ArgumentNotNull(propertyType, nameof(propertyType));
            Guard.ArgumentNotNull(dataSource, nameof(dataSource));
            Guard.ArgumentNotNull(propertyName, nameof(propertyName));

            // The inherited CreateEditorControl chooses the editor from propertyType. The cast
            // requires that editor to be a WinForms Control, because DataBindings exists only
            // there; any other result fails the cast with InvalidCastException.
            var control = (System.Windows.Forms.Control)CreateEditorControl(propertyType);
            // With formatting enabled, the binding converts between the property's type and the
            // control's Value. OnPropertyChanged writes each edit back to the source at once, not
            // only when the control validates. For example, propertyName "Count" on an object with
            // an int property keeps Count in step with every change of the editor's Value.
            control.DataBindings.Add("Value", dataSource, propertyName, true, DataSourceUpdateMode.OnPropertyChanged);
            return control;
        }

        #endregion
    }
}
