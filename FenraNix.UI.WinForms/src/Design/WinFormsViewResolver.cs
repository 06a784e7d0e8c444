/*
 * Builds WinForms controls from the platform-independent UI models by overriding the visit and
 * layout steps of the base view resolver. Most overrides let the base build the control and then
 * adjust it: docking, auto-sizing, padding, tab stops and scrolling. Marking a control to fill
 * through ControlManager.SetFill depends on where its model sits in the window's content tree,
 * which IsInStacks and IsInPageStacks check against WindowModel.Content. Lists gain a bar of
 * buttons for their ListMenu commands, and collection commands get the created list or tree as
 * their Owner. For a form, window setup applies the window options and a minimum and initial size
 * taken from the window model's layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.ViewModels;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Windows;
using FenraNix.Utils;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Menus;
using FenraNix.UI.WinForms.Controls.Panels;

namespace FenraNix.UI.WinForms.Design
{
    using FenraNix.UI.Controls.Layouts;
    using Layouts = FenraNix.UI.WinForms.Controls.Layouts;

    public class WinFormsViewResolver : UIViewResolver
    {
        /// <summary>
        /// The settings object is taken from WinFormsSettings.Current when the resolver is created;
        /// the default spacings below are read from it on each access.
        /// </summary>
        private readonly WinFormsSettings _winFormsSettings = WinFormsSettings.Current;

        protected override Thickness DefaultContainerFullPadding => _winFormsSettings.DefaultContainerFullPadding;
        protected override Thickness DefaultPopupPadding => _winFormsSettings.DefaultPopupPadding;
        protected override Thickness DefaultContainerPadding => _winFormsSettings.DefaultContainerPadding;
        protected override Thickness DefaultLabelMargin => _winFormsSettings.DefaultLabelMargin;
        protected override Thickness DefaultTextMargin => _winFormsSettings.DefaultTextMargin;
        protected override Thickness DefaultDescriptionMargin => _winFormsSettings.DefaultDescriptionMargin;
        protected override Thickness DefaultControlMargin => _winFormsSettings.DefaultControlMargin;

        protected override object VisitTabbedPageModel(UIMultiPageModel model)
        {
            var control = base.VisitTabbedPageModel(model);

            // Tab pages that are scrollable controls scroll their own content when it does not
            // fit.
            if (control is ITabbedControl tabbedControl)
                foreach (var page in tabbedControl.Pages)
                    if (page is ScrollableControl sc)
                        sc.AutoScroll = true;

            // In the view's stacks (a view's details below its fields) the tabs fill the room the
            // others leave, as a list there does.
            if (IsInStacks(WindowModel.Content, model))
                ControlManager.SetFill(control);
            return control;
        }
        protected override object VisitGridLayoutModel(UIGridLayoutModel model)
        {
            // A single-row grid with at least two columns, whose first column is star-sized and
            // every other column auto-sized (a field or list with buttons to its right), is built
            // as a plain Panel instead of a table. The first child goes on the left, and the rest
            // go in a wrap layout docked right.
            if (model.RowDefinitions.Count == 1 && model.ColumnDefinitions.Count >= 2 && model.ColumnDefinitions[0].UnitType == GridUnitType.Star && model.ColumnDefinitions.Skip(1).All(x => x.UnitType == GridUnitType.Auto))
            {
                var control = new Panel();
                RegisterControl(control);

                // Only the first child becomes the left control; any further children are handed
                // to the right-hand wrap layout.
                var left = WinFormsControlManager.GetAsControl(Accept(model.Children[0].Content));
                // When auto-sized, the left control docks to Top so the panel's height follows its
                // content (a list keeps its own size, the panel at least as large); Fill would need
                // a height from outside.
                if (model.AutoSize)
                {
                    left.Dock = DockStyle.Top;
                    if (left is IListBaseControl || left is ListWithMenuPanel)
                        control.MinimumSize = left.Size;
                    else
                        left.AutoSize = true;
                    // GrowAndShrink lets the panel follow its children's size both up and down,
                    // bounded below by MinimumSize.
                    control.AutoSize = true;
                    control.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                }
                else
                {
                    // Not auto-sized (a list beside its buttons), the panel fills its place, as a grid
                    // given the remaining height does.
                    left.Dock = DockStyle.Fill;
                    ControlManager.SetFill(control);
                }

                // The remaining children are put in a new right-flowing, auto-sized wrap layout,
                // which is visited like any other model.
                var willBeRight = new UIWrapLayoutModel
                {
                    Direction = UIWrapDirection.Right,
                    AutoSize = true,
                };
                willBeRight.Children.AddRange(model.Children.Skip(1).Select(x => x.Content));
                var right = (Control)Accept(willBeRight);
                // The wrap layout's padding is cleared and it is docked to the panel's right edge,
                // taking the width its buttons need.
                right.Padding = Padding.Empty;
                right.Dock = DockStyle.Right;
                right.AutoSize = true;
                // An auto-sized panel is at least as high as its buttons (beside a check box they
                // were cut to its height).
                if (model.AutoSize)
                    control.MinimumSize = new Size(control.MinimumSize.Width, Math.Max(control.MinimumSize.Height, right.PreferredSize.Height));

                // WinForms docks the last added control first, so the right bar claims its edge
                // and the left control then fills or spans the width that is left.
                control.Controls.Add(left);
                control.Controls.Add(right);
                return control;
            }

            // Any other grid is built by the base resolver.
            var grid = base.VisitGridLayoutModel(model);
            // A grid with a row given the remaining height fills its view, its rows sized as the
            // model gives them.
            if (!model.AutoSize && grid is TableLayoutPanel table)
            {
                // Each row definition becomes a row style: a star row becomes a percent of its
                // value, a pixel row gets an absolute height, and any other row auto-sizes. For
                // example, rows Auto and Star 1 give AutoSize and Percent 1, so the star row takes
                // all the remaining height.
                foreach (var row in model.RowDefinitions)
                    table.RowStyles.Add(row.UnitType == GridUnitType.Star ? new RowStyle(SizeType.Percent, (float)row.Value) : row.UnitType == GridUnitType.Pixel ? new RowStyle(SizeType.Absolute, (float)row.Value) : new RowStyle(SizeType.AutoSize));
                ControlManager.SetFill(grid);
            }
            return grid;
        }
        protected override object VisitStackLayoutModel(UIStackLayoutModel model)
        {
            var stack = (Control)base.VisitStackLayoutModel(model);
            // A stack of the view's stacks holding one that fills (a list, a stack around one)
            // fills its own parent in turn.
            if (IsInStacks(WindowModel.Content, model) && stack.Controls.Cast<Control>().Any(x => x.Dock == DockStyle.Fill))
                ControlManager.SetFill(stack);
            return stack;
        }
        protected override object VisitGroupViewModel(UIGroupViewModel model)
        {
            return base.VisitGroupViewModel(model);
        }
        protected override object VisitButtonModel(UIButtonModel model)
        {
            // Buttons are left out of the tab order, so the Tab key passes over them.
            var button = base.VisitButtonModel(model);
            ((Control)button).TabStop = false;
            return button;
        }
        /// <summary>
        /// A list's menu (its ListMenu commands: add, remove, move up and down) is a bar of buttons
        /// above the list; the two take the list's place and size.
        /// </summary>
        protected override object VisitDataControlModel(UIDataControlModel model)
        {
            var control = base.VisitDataControlModel(model);
            // A custom editor that has no size of its own (a designer surface) fills the room its
            // view leaves it.
            if (model.Property.Kind == FenraNix.UI.Design.Models.Controls.UIControlKind.Custom && control is Control custom && custom.Size.IsEmpty)
                ControlManager.SetFill(custom);
            // These are the property's visible ListMenu commands, with duplicates removed and
            // sorted by Order; for example, orders 2, 0 and 1 become buttons in the order 0, 1, 2.
            var commands = model.Property.Commands.Where(x => x.IsVisible && x.Section == UICommandSection.ListMenu).Distinct().OrderBy(x => x.Order).ToList();
            // Without such commands, or when the control is not a WinForms list control, the
            // control is returned unchanged.
            if (commands.Count == 0 || !(control is IListBaseControl) || !(control is Control list))
                return control;

            // Each command becomes a button model in a right-flowing, auto-sized wrap layout,
            // which is visited to build the bar.
            var menu = new UIWrapLayoutModel { Direction = UIWrapDirection.Right, AutoSize = true };
            menu.Children.AddRange(commands.Select(x => new UIButtonModel { Command = x }));
            var bar = (Control)Accept(menu);
            bar.Padding = Padding.Empty;
            bar.Dock = DockStyle.Top;
            // The panel is the list's size plus the bar's preferred height and takes the list's
            // margin; for example, a 300×200 list with a 28-pixel bar gives a 300×228 panel.
            var panel = new ListWithMenuPanel { Size = new Size(list.Width, list.Height + bar.PreferredSize.Height), Margin = list.Margin };
            RegisterControl(panel);
            // Whether the list was to fill is noted before its Dock becomes Fill inside the panel,
            // so that the panel takes over the fill in its place.
            var fill = list.Dock == DockStyle.Fill;
            list.Dock = DockStyle.Fill;
            // The list is added first so that the bar docks above it.
            panel.Controls.Add(list);
            panel.Controls.Add(bar);
            if (fill)
                ControlManager.SetFill(panel);
            return panel;
        }
        /// <summary>
        /// A list with its menu: as large as it is made, also where its parent sizes itself to its
        /// children (a list's own size is kept there too).
        /// </summary>
        private sealed class ListWithMenuPanel : Panel
        {
            /// <summary>
            /// The panel reports its current size whatever size is proposed, so an auto-sizing
            /// parent measures it at the size it was given.
            /// </summary>
            public override Size GetPreferredSize(Size proposedSize) => Size;
        }
        protected override UIViewControl CreateTreeControl(UIDataControlModel model, TreeControlSettings settings)
        {
            var viewControl = base.CreateTreeControl(model, settings);

            // Every collection command of the first controller whose context property is this
            // tree's property gets the created tree control as its Owner; other controllers are
            // not searched.
            if (viewControl.Control is IListBaseControl control)
                foreach (var command in WindowModel.Logic.Controllers[0].Items)
                {
                    if (command.ContextPropertyName == model.Property.Name &&
                        command.Item is FenraNix.UI.WinForms.Controls.Commands.CollectionCommandBase winFormsCommand)
                        winFormsCommand.Owner = control;
                }

            return viewControl;
        }
        protected override UIViewControl CreateListControl(UIDataControlModel model, ListControlSettings settings)
        {
            var viewControl = base.CreateListControl(model, settings);
            // A list that is the whole view fills it; one in the view's stacks (or those of a page
            // of its tabs) fills the room the others leave it.
            if (IsInStacks(WindowModel.Content, model) || IsInPageStacks(WindowModel.Content, model))
                ControlManager.SetFill(viewControl.Control);

            // As for trees, the collection commands of the first controller that belong to this
            // list's property get the created list control as their Owner.
            if (viewControl.Control is IListBaseControl control)
                foreach (var command in WindowModel.Logic.Controllers[0].Items)
                {
                    if (command.ContextPropertyName == model.Property.Name &&
                        command.Item is FenraNix.UI.WinForms.Controls.Commands.CollectionCommandBase winFormsCommand)
                        winFormsCommand.Owner = control;
                }

            return viewControl;
        }
        /// <summary>
        /// This is true when the model is the content itself or is reached from it through nested
        /// stack layouts only. For example, in Stack[Grid, Stack[List]] the inner List is found,
        /// but a list inside the Grid is not.
        /// </summary>
        private static bool IsInStacks(UIVisualModel content, UIVisualModel model)
            => content == model || content is UIStackLayoutModel stack && stack.Children.Any(x => IsInStacks(x, model));
        /// <summary>
        /// In the stacks of a page of tabs that are in the view's stacks (a window's tabs).
        /// </summary>
        private static bool IsInPageStacks(UIVisualModel content, UIVisualModel model)
            => content is UIStackLayoutModel stack && stack.Children.Any(x => IsInPageStacks(x, model))
            || content is UIMultiPageModel pages && pages.Pages.Any(x => IsInStacks(x.Content, model) || IsInPageStacks(x.Content, model));
        protected override object VisitCollectionMasterDetailViewModel(UICollectionMasterDetailViewModel model)
        {
            // The collection's content is visited first; when no list control is found inside it,
            // it is returned without a details pane.
            var control = Accept(model.Content);

            var filterableControl = ControlManager.FindByType<IListBaseControl>(control);
            if (filterableControl is null)
                return control;

            filterableControl.ColumnHeadersVisible = false;

            // Sizes below are multiplied by the list control's scale factor, which GetScaleFactor
            // returns as 1, so 22 * factor stays 22 pixels.
            var factor = WinFormsControlManager.GetAsControl(filterableControl).GetScaleFactor();
            // When the content is a grid layout, its children lose their margins. A toolbox menu
            // among them becomes a top-docked header with a bottom line and a minimum height of 22
            // scaled pixels.
            if (control is Layouts.GridLayoutControl grid)
                foreach (var child in grid.Controls.OfType<Control>())
                {
                    child.Margin = Padding.Empty;
                    if (child is ToolboxMenuControl header)
                    {
                        header.DrawBottomLine = true;
                        header.MinimumSize = new Size(0, (int)(22 * factor));
                        header.Margin = new Padding(0, 2, 0, 0);
                        header.Dock = DockStyle.Top;
                    }
                }

            // The details go in a scrolling absolute layout built for the collection member, with
            // the found list passed in.
            var layout = Builder.Platform.ControlFactory.CreateAbsoluteLayoutControl();
            RegisterControl(layout);
            ((ScrollableControl)layout).AutoScroll = true;

            var details = CreateListControlDetails(model.CollectionMemberModel, model.CollectionSettings, filterableControl);
            // They take the layout's width, their height their own; the layout scrolls the rest.
            ((Control)details).Dock = DockStyle.Top;
            layout.Children.Add(details);

            // The list's own border is turned off, and the frame around it draws only its right
            // edge.
            if (filterableControl is IControlWithBorder controlWithBorder)
                controlWithBorder.ShowBorder = false;

            var frame = new FrameControl();
            RegisterControl(frame);
            frame.Edges = FrameControlEdge.Right;
            // The frame is at least 140 and initially 250 scaled pixels high, and the content
            // fills it.
            frame.MinimumSize = new Size(0, (int)(140 * factor));

            ((Control)control).Dock = DockStyle.Fill;
            frame.Controls.Add((Control)control);
            frame.Height = (int)(250 * factor);
            control = frame;

            // The frame and the details share a split with a hidden splitter: the frame is in the
            // first panel and the details in the second, with the splitter at 200 scaled pixels.
            var splitControl = Builder.Platform.ControlFactory.CreateSplitLayoutControl();
            RegisterControl(splitControl);
            splitControl.SplitterVisible = false;
            splitControl.SplitterPosition = (int)(200 * factor);
            ((WinFormsControlInfo)splitControl.VisualController).MinHeight = (int)(140 * factor);
            ((WinFormsControlInfo)splitControl.VisualController).Height = (int)(250 * factor);

            ((Control)control).Dock = DockStyle.Fill;
            splitControl.Panel1.Content = control;

            ((Control)layout).Dock = DockStyle.Fill;
            SetContainerLayout(splitControl.Panel2, layout);
            splitControl.Panel2.Content = layout;

            control = splitControl;
            // In the view's stacks (or those of a page of its tabs) it fills the room the others
            // leave, as a list there does.
            if (IsInStacks(WindowModel.Content, model) || IsInPageStacks(WindowModel.Content, model))
                ControlManager.SetFill(splitControl);

            return control;
        }
        protected override object VisitCollectionWithFiltersViewModel(UICollectionWithFiltersViewModel model)
        {
            // Registered below as the ToggleFilters action, this flips the split's collapsed
            // state, so calling it twice restores the split.
            void ToggleFilters(object control)
            {
                var splitControl = (ISplitLayoutControl) control;
                splitControl.IsCollapsed = !splitControl.IsCollapsed;
            };
            
            // Create
            var control = Builder.Platform.ControlFactory.CreateSplitLayoutControl();
            // The split is registered as a root control, with layout state registered under the
            // name Splitter.
            var viewControl = RegisterRootControl(control);
            var factor = WinFormsControlManager.GetAsControl(control).GetScaleFactor();
            RegisterControlLayoutState(viewControl, null, "Splitter");

            // The split is collapsible, has a visible splitter at 250 scaled pixels, and has a
            // minimum height of 140 and a height of 250 scaled pixels.
            control.AllowCollapse = true;
            control.SplitterVisible = true;
            ((WinFormsControlInfo)control.VisualController).MinHeight = (int)(140 * factor);
            ((WinFormsControlInfo)control.VisualController).Height = (int)(250 * factor);
            control.SplitterPosition = (int)(250 * factor);

            // Filter
            var filterPartial = Builder.Platform.ControlFactory.CreatePlaceholderControl();
            RegisterControl(filterPartial);
            ((Control)filterPartial).Dock = DockStyle.Fill;
            Builder.AddPartial(model.FilterViewProperty, filterPartial);
            SetContainerLayout(control.Panel1, filterPartial);
            control.Panel1.Content = filterPartial;

            // Content
            var content = Accept(model.Content);
            ((Control)content).Dock = DockStyle.Fill;
            SetContainerLayout(control.Panel2, content);
            SetChildLayout(control.Panel2, content, model.Content);
            control.Panel2.Content = content;

            viewControl.AddAction("ToggleFilters", ToggleFilters);
            // In the view's stacks (or those of a page of its tabs) it fills the room the others
            // leave, as the master-detail split does.
            if (IsInStacks(WindowModel.Content, model) || IsInPageStacks(WindowModel.Content, model))
                ControlManager.SetFill(control);
            return control;
        }

        protected override void SetWindowLayout(IWindow window, UIVisualModel? windowModel, object content)
        {
            base.SetWindowLayout(window, windowModel, content);

            // Only a Form is adjusted further; other windows keep the base layout.
            if (GetAsControl(window) is not Form form)
                return;

            var options = Builder.Settings.WindowOptions;
            // Window options, when set, decide taskbar presence, topmost and a maximized start,
            // and on a FormControllerBase also showing without activation and the backdrop.
            if (options != null)
            {
                form.ShowInTaskbar = options.ShowInTaskbar;
                form.TopMost = options.Topmost;

                if (options.ShowMaximized)
                    form.WindowState = FormWindowState.Maximized;

                if (window is Windows.FormControllerBase formController)
                {
                    formController.ShowWithoutActivation = options.ShowWithoutActivation;
                    formController.Backdrop = options.Backdrop;
                }
            }

            var layout = WindowModel.Layout;
            // A size is applied only when the layout gives both a width and a height, or both a
            // minimum width and a minimum height.
            if (layout != null)
                if (layout.Width > 0 && layout.Height > 0 || layout.MinWidth > 0 && layout.MinHeight > 0)
                {
                    var origin = form.Size;
                    var origin2 = form.ClientSize;
                    // The layout's sizes are client sizes; the difference between the form's size
                    // and its client size (border and title bar) is added to each of them.
                    var originSize = new Size(origin.Width - origin2.Width, origin.Height - origin2.Height);

                    // The minimum client width is 300 when a width is given and 400 otherwise,
                    // raised to MinWidth; the minimum height is at least 140. For example, Width
                    // 800 and Height 100 give a minimum of 300×140 and a size of 800×140.
                    var minWidth = layout.Width > 0 ? 300 : 400;
                    var min = new Size(Math.Max(minWidth, layout.MinWidth), Math.Max(140, layout.MinHeight));
                    var size = new Size(Math.Max(min.Width, layout.Width), Math.Max(min.Height, layout.Height));

                    form.MinimumSize = new Size(min.Width + originSize.Width, min.Height + originSize.Height);
                    form.Size = new Size(size.Width + originSize.Width, size.Height + originSize.Height);

                    // The form controller is told that its size was set from the layout.
                    if (window is Windows.FormControllerBase formWindow)
                        formWindow.HasWindowSize = true;
                }
        }
        protected override void SetContainerLayout(object container, object content)
        {
            base.SetContainerLayout(container, content);

            // Tab pages and switch-content containers scroll when their content is larger than
            // they are.
            if (container is ITabbedPage or ISwitchContentControl)
                if (GetAsControl(container) is ScrollableControl scrollable)
                    scrollable.AutoScroll = true;
        }
        protected override void SetChildLayout(object container, object content, UIVisualModel contentModel)
        {
            // A content page is laid out by the model of the content it holds.
            if (contentModel is UIContentPageModel contentPage)
                contentModel = contentPage.Content;

            base.SetChildLayout(container, content, contentModel);

            // Static controls without a border take the platform's default font color.
            if (content is IStaticControl staticControl)
                if (staticControl is Control control && !staticControl.ShowBorder)
                    control.ForeColor = WinFormsPlatform.Instance.DefaultFontColor;
        }
        protected override void SetControlId(object control, string id)
        {
            // A property control is named through its underlying visual control; objects that are
            // not WinForms controls get no name.
            if (control is IControl propertyControl)
                control = propertyControl.VisualController.Control;

            if (control is Control baseControl)
                baseControl.Name = id;
        }
        protected override Thickness GetContainerPadding(object container, object content)
        {
            // Content controls get no padding as containers and no margin as content, while button
            // layouts take the default control margin.
            if (container is Layouts.ContentControl)
                return Thickness.Empty;

            return base.GetContainerPadding(container, content);
        }
        protected override Thickness GetContentMargin(object content, UIVisualModel contentModel)
        {
            if (content is Layouts.ContentControl)
                return Thickness.Empty;

            if (content is Layouts.ButtonsLayoutControl)
                return DefaultControlMargin;

            return base.GetContentMargin(content, contentModel);
        }
        protected override object? GetDefaultWindowIcon()
        {
            // The base icon is used when there is one; otherwise the icon associated with the
            // entry assembly's file is used. When there is no entry assembly or its location is
            // empty, the result is null.
            var icon = base.GetDefaultWindowIcon();
            if (icon != null)
                return icon;

            var location = Assembly.GetEntryAssembly()?.Location;
            if (string.IsNullOrEmpty(location))
                return null;

            return Icon.ExtractAssociatedIcon(location);
        }
        protected override IControlVisualController? GetControlVisual(object control)
        {
            // A WinForms control that the base has no visual for is wrapped in a new
            // WinFormsControlInfo; any other object gives null.
            var visual = base.GetControlVisual(control);
            if (visual != null)
                return visual;

            if (control is Control nativeControl)
                return new WinFormsControlInfo(nativeControl);

            return null;
        }

        protected Control GetAsControl(object control) => WinFormsControlManager.GetAsControl(control);
    }
}
