/*
 * Builds the controls of a view from its window model through the platform's control factory.
 * UIViewModelResolver is the entry: it turns a view model or a UIModelContext into a window model,
 * a UIView and a builder, and hands them to the platform's view resolver. UIViewResolver.Resolve
 * keeps the builder and window model in its properties while Accept walks the model tree. Accept
 * sends each model to a virtual Visit method, which creates, registers and binds its control and
 * visits its children first. Layout hooks such as SetContainerLayout and SetChildLayout do nothing
 * here, so overriding resolvers supply spacing.
 */
using System;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Descriptors;
using FenraNix.UI.Design.Models.Controls;
using FenraNix.UI.Design.ViewModels;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Windows;

namespace FenraNix.UI.Design
{
    /// <summary>
    /// Turns visual models into controls through the platform's control factory: each Visit*
    /// makes the control of one kind of model, and the platform resolvers override them.
    /// </summary>
    public class UIViewResolver
    {
        /// <summary>
        /// Both properties are set only while Resolve runs and are restored when it ends. Factory,
        /// ControlManager and every Visit read through them, so Accept needs a Resolve in progress.
        /// </summary>
        protected UIViewBuilder Builder { get; private set; }
        protected UIWindowModel WindowModel { get; private set; }
        /// <summary>
        /// Read through the builder on each use, so the resolver always uses the platform of the
        /// builder the current Resolve holds.
        /// </summary>
        protected ControlManager ControlManager => Builder.Platform.ControlManager;
        protected ControlFactory Factory => Builder.Platform.ControlFactory;

        /// <summary>
        /// Spacing defaults for overriding resolvers. GetContainerPadding uses the full padding for
        /// a window and the smaller one for any other container, so 8 units per side against 4.
        /// </summary>
        protected virtual Thickness DefaultContainerFullPadding => new Thickness(8);
        protected virtual Thickness DefaultPopupPadding => new Thickness(8);
        protected virtual Thickness DefaultContainerPadding => new Thickness(4);
        protected virtual Thickness DefaultLabelMargin => new Thickness(0, 0, 0, 2);
        protected virtual Thickness DefaultTextMargin => new Thickness(0, 2, 0, 2);
        protected virtual Thickness DefaultDescriptionMargin => new Thickness(0, 2, 0, 4);
        protected virtual Thickness DefaultControlMargin => new Thickness(0, 0, 0, 4);

        /// <summary>
        /// Builds the view of the window model: a window of its type holding the content when the
        /// settings ask for a window, the content alone otherwise.
        /// </summary>
        public object Resolve(UIViewBuilder builder, UIWindowModel windowModel)
        {
            // The outer builder and model are saved and put back in the finally block, so a view
            // can be resolved while another is being built without losing the outer state.
            var (oldBuilder, oldModel) = (Builder, WindowModel);
            Builder = builder;
            WindowModel = windowModel;
            try
            {
                // There are three outcomes: the menu holder's commands with no control returned,
                // the content alone registered as root, or a window that holds the content.
                if (!builder.Settings.IsWindow)
                {
                    // The view a control with a menu holds (a workspace's window) is that menu
                    // alone, its commands; the control shows the window's content itself.
                    if (builder.Settings.MenuHolder != null)
                    {
                        // Only view buttons are taken, in ascending Order. Since MenuHolder is
                        // set, AddToWindowMenu turns down only InPanel commands and commands of a
                        // member, and those are skipped here without any control.
                        foreach (var command in windowModel.Logic.MenuElements.Where(UIModelResolver.IsViewButton).OrderBy(x => x.Order))
                            AddToWindowMenu(new UIButtonModel { Command = command });
                        // The holder gets no control of its own and no root is registered on this
                        // path.
                        return null;
                    }
                    // On this path the content is built first and registered as root afterwards.
                    var content = Accept(windowModel.Content);
                    builder.RegisterRootControl(content);
                    return content;
                }

                // On this path the window is created and registered as root before its content is
                // visited.
                var window = CreateWindow(windowModel.WindowType);
                builder.RegisterRootControl(window);
                var windowContent = Accept(windowModel.Content);
                SetWindowLayout(window, windowModel.Content, windowContent);
                return window;
            }
            finally
            {
                // Finish runs even when a visit throws, for example the NotSupportedException from
                // Accept, and the saved state is restored after it.
                builder.Finish();
                (Builder, WindowModel) = (oldBuilder, oldModel);
            }
        }

        /// <summary>
        /// Form and popup windows fall back to a dialog when the factory returns null for them. For
        /// example, PopupWindow on a platform with no popup screen gets a dialog, and any type not
        /// listed gets one directly. The result can still be null, which SetWindowLayout accepts.
        /// </summary>
        protected virtual IWindow CreateWindow(UIWindowType type)
        {
            switch (type)
            {
                case UIWindowType.Window:
                case UIWindowType.WindowWithControlBox:
                case UIWindowType.NonModal:
                case UIWindowType.Designer:
                case UIWindowType.Tab:
                    return Factory.CreateFormWindow() ?? Factory.CreateDialogWindow();
                case UIWindowType.PopupWindow:
                    return Factory.CreatePopupScreen() ?? Factory.CreateDialogWindow();
                default:
                    return Factory.CreateDialogWindow();
            }
        }

        /// <summary>
        /// Sends a model to its Visit method and then applies the model's Id. It returns null for a
        /// button that went to the window menu, or for a control the platform cannot make; AddChild
        /// skips such a null.
        /// </summary>
        public object Accept(UIVisualModel model)
        {
            object control;
            switch (model)
            {
                case UIGridLayoutModel grid: control = VisitGridLayoutModel(grid); break;
                case UIStackLayoutModel stack: control = VisitStackLayoutModel(stack); break;
                case UIWrapLayoutModel wrap: control = VisitWrapLayoutModel(wrap); break;
                case UIGroupViewModel group: control = VisitGroupViewModel(group); break;
                case UIMultiPageModel pages: control = VisitTabbedPageModel(pages); break;
                // A content page adds no control of its own and yields whatever its content
                // resolves to.
                case UIContentPageModel page: control = Accept(page.Content); break;
                // A button that is taken into the window menu gets no control here.
                case UIButtonModel button: control = AddToWindowMenu(button) ? null : VisitButtonModel(button); break;
                case UIDataControlModel data: control = VisitDataControlModel(data); break;
                case UICollectionMasterDetailViewModel masterDetail: control = VisitCollectionMasterDetailViewModel(masterDetail); break;
                case UICollectionWithFiltersViewModel withFilters: control = VisitCollectionWithFiltersViewModel(withFilters); break;
                // For a null model the message names no type, because model?.GetType() yields
                // null.
                default: throw new NotSupportedException("No control for " + model?.GetType().Name + ".");
            }

            // The Id is applied only when there is both a control and an Id.
            if (control != null && model.Id != null)
                SetControlId(control, model.Id);
            return control;
        }

        #region Visits

        /// <summary>
        /// Each cell's content is visited in order, and the cell itself is passed as layout info so
        /// the control manager can place the child within the grid.
        /// </summary>
        protected virtual object VisitGridLayoutModel(UIGridLayoutModel model)
        {
            var control = Factory.CreateGridLayoutControl();
            RegisterControl(control);
            foreach (var cell in model.Children)
                AddChild(control, Accept(cell.Content), cell.Content, cell);
            return control;
        }
        /// <summary>
        /// Children are visited and added in model order with no layout info. The wrap layout below
        /// works the same way.
        /// </summary>
        protected virtual object VisitStackLayoutModel(UIStackLayoutModel model)
        {
            var control = Factory.CreateStackLayoutControl();
            RegisterControl(control);
            foreach (var child in model.Children)
                AddChild(control, Accept(child), child, null);
            return control;
        }
        protected virtual object VisitWrapLayoutModel(UIWrapLayoutModel model)
        {
            var control = Factory.CreateWrapLayoutControl();
            RegisterControl(control);
            foreach (var child in model.Children)
                AddChild(control, Accept(child), child, null);
            return control;
        }
        /// <summary>
        /// The border choice picks the factory method. The caption is set only when the panel
        /// supports one.
        /// </summary>
        protected virtual object VisitGroupViewModel(UIGroupViewModel model)
        {
            object control = model.ShowBorder ? Factory.CreateGroupPanelControl() : Factory.CreateGroupPanelControlWithoutBorder();
            RegisterControl(control);
            if (control is IControlWithCaption caption)
                caption.Caption = model.Caption;

            // The content is built before it is placed, and the container's layout is set before
            // the content is assigned, the same order CreateSplit and SetWindowLayout use.
            var content = Accept(model.Content);
            SetContainerLayout(control, content);
            SetContent(control, content, model.Content);
            return control;
        }
        /// <summary>
        /// The tabbed control creates each page itself. Each page is registered and filled with its
        /// content before it joins the Pages list.
        /// </summary>
        protected virtual object VisitTabbedPageModel(UIMultiPageModel model)
        {
            var control = Factory.CreateTabbedControl();
            RegisterControl(control);
            foreach (var pageModel in model.Pages)
            {
                var page = control.CreatePage();
                RegisterControl(page);
                if (page is IControlWithCaption caption)
                    caption.Caption = pageModel.Caption;

                var content = Accept(pageModel.Content);
                SetContainerLayout(page, content);
                SetContent(page, content, pageModel);
                control.Pages.Add(page);
            }
            // The tabs a window's content opens with take the whole window.
            if (WindowModel?.Content == model || (WindowModel?.Content as UIStackLayoutModel)?.Children.FirstOrDefault() == model)
                Builder.Platform.ControlManager?.SetFill(control);
            return control;
        }
        /// <summary>
        /// A window with a menu (or the control with a menu the view is for) shows its view's
        /// commands there, all but the InPanel ones and a member's (beside the member); the
        /// runtime binds them to menu buttons.
        /// </summary>
        private bool AddToWindowMenu(UIButtonModel model)
        {
            // Only a view whose root has a menu, or a build for a menu holder, takes commands. In
            // panel commands and commands of a member stay as buttons. A taken command is bound
            // with no control, and Accept then makes no button for it.
            if (!(Builder.View.Content is IControlWithMenu || Builder.Settings.MenuHolder != null) || model.Command.Section == UICommandSection.InPanel || model.Command.ContextMemberName != null)
                return false;
            Builder.AddCommandBinding(null, model.Command);
            return true;
        }
        /// <summary>
        /// The caption comes from the command. An icon is set only when the command's Command is an
        /// IUIMenuItem and the control accepts icons.
        /// </summary>
        protected virtual object VisitButtonModel(UIButtonModel model)
        {
            var control = Factory.CreateButtonControl();
            RegisterControl(control);
            if (control is IControlWithCaption caption)
                caption.Caption = model.Command.Caption;
            if (control is IControlWithIcon icon && model.Command.Command is IUIMenuItem item)
                icon.Icon = item.Icon;
            Builder.AddCommandBinding(control, model.Command);
            return control;
        }
        /// <summary>
        /// The steps run in a fixed order: a design template on the member's type, then the special
        /// kinds in the switch, then an editor. Lists, trees, tabs and button bars come back
        /// without a label. Other controls go through WithLabel.
        /// </summary>
        protected virtual object VisitDataControlModel(UIDataControlModel model)
        {
            var property = model.Property;
            // A member whose type names a design template is made by that template's resolver.
            if (property.Type.GetCustomAttributes(typeof(UIDesignTemplateAttribute), true).FirstOrDefault() is UIDesignTemplateAttribute template && Activator.CreateInstance(template.TemplateType) is IUITemplateResolver resolver)
            {
                var control = resolver.CreateControl(Builder, property.BindingDescriptor).Control;
                Builder.AddPropertyBinding(control, property);
                return WithLabel(model, control);
            }
            switch (property.Kind)
            {
                // The guard sends every list except a Page list to a grid. When the settings are
                // not ListControlSettings, ViewType reads as null, which differs from Page, so the
                // list becomes a grid with default settings. A Page list falls through to the
                // later List label and is shown as pages.
                case UIControlKind.List when (property.Control as ListControlSettings)?.ViewType != UIListViewType.Page:
                    return CreateListControl(model, property.Control as ListControlSettings ?? new ListControlSettings())?.Control;
                case UIControlKind.Tree:
                    return CreateTreeControl(model, property.Control as TreeControlSettings ?? new TreeControlSettings())?.Control;
                case UIControlKind.List:
                case UIControlKind.MultiWorkspace:
                case UIControlKind.Workspace:
                case UIControlKind.Tabs:
                    {
                        // The member's items (a page list's or tabs', workspaces, or the windows of one)
                        // show as pages; the runtime keeps the pages in step with the list. A
                        // workspace's windows are the platform's dock pages where it has them (tabs
                        // that close).
                        var tabs = (property.Kind == UIControlKind.Workspace ? Factory.CreateDockPagesControl() : null) ?? (object)Factory.CreateTabbedControl();
                        // Null when the platform can make neither control; the member then shows
                        // nothing.
                        if (tabs == null)
                            return null;
                        RegisterControl(tabs);
                        Builder.AddPropertyBinding(tabs, property);
                        return tabs;
                    }
                case UIControlKind.Buttons:
                    {
                        // A bar of buttons, one per item of the member, made when the view is
                        // bound; it has no label.
                        var bar = Factory.CreateWrapLayoutControl();
                        // RegisterControl ignores null, and the binding is added only when a bar
                        // exists.
                        RegisterControl(bar);
                        if (bar != null)
                            Builder.AddPropertyBinding(bar, property);
                        return bar;
                    }
                case UIControlKind.Instance:
                    {
                        // A member marked UIControl holds a control, shown as it is.
                        if (property.GetAttribute<UIControlAttribute>() != null)
                        {
                            // The member's value is read from the view model instance and shown as
                            // the control itself, with a label when ShowLabel is set.
                            var instance = property.GetValue(WindowModel.Logic.Instance);
                            RegisterControl(instance);
                            return WithLabel(model, instance);
                        }
                        // A nested view model shows in its own section.
                        var placeholder = Factory.CreatePlaceholderControl();
                        RegisterControl(placeholder);
                        // The partial is keyed by the member name, and the nested view fills this
                        // placeholder.
                        Builder.AddPartial(property.Name, placeholder);
                        return WithLabel(model, placeholder);
                    }
            }

            // Every remaining kind, including List and Tree cases not handled above, comes here
            // only when the switch did not return.
            var editor = CreateEditor(property);
            if (editor == null)
                return null;

            RegisterControl(editor);
            // A check box carries its member's caption (it has no label of its own).
            if (property.Kind == UIControlKind.Boolean && editor is IControlWithCaption caption)
                caption.Caption = property.DisplayName;
            Builder.AddPropertyBinding(editor, property);
            return WithLabel(model, editor);
        }

        /// <summary>
        /// The editor of a member by its kind and annotations.
        /// </summary>
        protected virtual object CreateEditor(UIProperty property)
        {
            switch (property.Kind)
            {
                case UIControlKind.Custom:
                    // A Custom member must carry UIEditorAttribute, because the attribute's
                    // CreateControl makes the editor with no fallback.
                    return property.GetAttribute<UIEditorAttribute>().CreateControl();
                case UIControlKind.String:
                    {
                        // Without UIStringAttribute the type is Default, which gives a single line
                        // editor.
                        var type = property.GetAttribute<UIStringAttribute>()?.Type ?? UIStringType.Default;
                        if (type == UIStringType.MultiLine || type == UIStringType.Memo || type == UIStringType.Code)
                        {
                            // At least MinimumLineCount lines high, at most MaximumLineCount (the
                            // minimum when not set).
                            var area = Factory.CreateTextAreaEditControl();
                            // This branch runs only when the type came from the attribute, so
                            // lines is not null here. For example, minimum 3 and maximum 10 give 3
                            // to 10 lines, and minimum 3 with maximum 0 gives exactly 3. A minimum
                            // of 0 leaves the heights unset.
                            var lines = property.GetAttribute<UIStringAttribute>();
                            if (area != null && lines.MinimumLineCount > 0)
                            {
                                area.MinimumHeightLines = lines.MinimumLineCount;
                                area.MaximumHeightLines = Math.Max(lines.MinimumLineCount, lines.MaximumLineCount);
                            }
                            return area;
                        }
                        // A password's editor hides what is typed.
                        var control = Factory.CreateTextEditControl();
                        if (control != null)
                            control.IsPassword = type == UIStringType.Password;
                        return control;
                    }
                case UIControlKind.Numeric:
                    {
                        // The range UINumeric sets, else the member's number type's; whole numbers
                        // step by one and show no decimals, others the platform settings' default.
                        var control = Factory.CreateNumericControl();
                        var numeric = property.GetAttribute<UINumericAttribute>();
                        var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                        // Whole means any type other than decimal, double or float. Its bounds are
                        // read from public static MaxValue and MinValue fields, as the built-in
                        // integer types have.
                        var whole = type != typeof(decimal) && type != typeof(double) && type != typeof(float);
                        if (control == null)
                            return null;
                        // Equal bounds, such as both 0, count as no range, and the type's own
                        // limits apply.
                        var range = numeric != null && numeric.Minimum != numeric.Maximum;
                        // A bound past decimal's range (double.MaxValue: none) is decimal's own.
                        decimal ToDecimal(double x) => x >= (double)decimal.MaxValue ? decimal.MaxValue : x <= (double)decimal.MinValue ? decimal.MinValue : (decimal)x;
                        control.Maximum = range ? ToDecimal(numeric.Maximum) : whole ? Convert.ToDecimal(type.GetField("MaxValue").GetValue(null)) : decimal.MaxValue;
                        control.Minimum = range ? ToDecimal(numeric.Minimum) : whole ? Convert.ToDecimal(type.GetField("MinValue").GetValue(null)) : decimal.MinValue;
                        control.DecimalPlaces = numeric?.HasDecimalPlaces == true ? numeric.DecimalPlaces : whole ? 0 : UIPlatformSettings.Current.DefaultDecimalPlaces;
                        if (whole)
                            control.Increment = 1;
                        control.Unit = numeric?.Unit;
                        return control;
                    }
                case UIControlKind.Boolean:
                    return Factory.CreateCheckEditControl();
                case UIControlKind.DateTime:
                    {
                        // Without UIDateTimeAttribute the type is DateTime. Only Date, ShortDate
                        // and DateOnly get the date editor; every other type gets date and time.
                        var type = property.GetAttribute<UIDateTimeAttribute>()?.Type ?? UIDateTimeType.DateTime;
                        return type == UIDateTimeType.Date || type == UIDateTimeType.ShortDate || type == UIDateTimeType.DateOnly
                            ? Factory.CreateDateEditControl()
                            : (object)Factory.CreateDateTimeEditControl();
                    }
                case UIControlKind.TimeSpan:
                    return Factory.CreateTimeSpanEditControl();
                case UIControlKind.Dictionary:
                    {
                        // The attribute, when present, sets the members, the null option and the
                        // items. Without it, the items are the values of an enum.
                        var control = Factory.CreateComboBoxEditControl();
                        var dictionary = property.GetAttribute<UIDictionaryAttribute>();
                        if (control != null && dictionary != null)
                        {
                            control.ValueMember = dictionary.ValueMember;
                            control.DisplayMember = dictionary.DisplayMember;
                            control.AllowNull = dictionary.AllowNull;
                            // The items: the attribute's own, else those of the view model's
                            // member it names.
                            var instance = WindowModel.Logic.Instance;
                            // The view model property is found by reflection on its runtime type.
                            // A null instance or a missing property leaves the data source null.
                            control.DataSource = dictionary.GetDataSource() ?? instance?.GetType().GetProperty(dictionary.DataSourceProperty)?.GetValue(instance, null);
                            // Key/value items with no members given: the key is the value, the
                            // value its text.
                            if (string.IsNullOrEmpty(control.ValueMember) && string.IsNullOrEmpty(control.DisplayMember) && IsKeyValueSource(control.DataSource))
                            {
                                control.ValueMember = "Key";
                                control.DisplayMember = "Value";
                            }
                        }
                        else if (control != null)
                        {
                            // A nullable enum allows null. For example, DayOfWeek? lists the
                            // DayOfWeek values with AllowNull true, while a string member gets no
                            // items and AllowNull false.
                            var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                            control.DataSource = type.IsEnum ? Enum.GetValues(type) : null;
                            control.AllowNull = type != property.Type;
                        }
                        return control;
                    }
                case UIControlKind.Lookup:
                    // Lookups, statics, images, progress, web and crumb bar get their editors with
                    // no settings from the member.
                    return Factory.CreateLookupEditCoreControl();
                case UIControlKind.File:
                    {
                        // The picker lists the extensions UIFile names.
                        var control = Factory.CreateFileEditControl();
                        if (control != null)
                            control.Filter = property.GetAttribute<UIFileAttribute>()?.Extensions;
                        return control;
                    }
                case UIControlKind.Static:
                    return Factory.CreateStaticControl();
                case UIControlKind.Image:
                    return Factory.CreateImageViewControl();
                case UIControlKind.Progress:
                    return Factory.CreateProgressBarControl();
                case UIControlKind.Web:
                    return Factory.CreateWebView();
                case UIControlKind.CrumbBar:
                    return Factory.CreateCrumbBarControl();
                default:
                    // A text control for any kind not listed.
                    return Factory.CreateTextControl();
            }
        }
        /// <summary>
        /// True for a dictionary's items (KeyValuePair values).
        /// </summary>
        private static bool IsKeyValueSource(object source)
        {
            // This is true for an IDictionary, or for any type implementing
            // IEnumerable<KeyValuePair<K,V>>, such as List<KeyValuePair<string,int>>. The
            // interface scan runs on the runtime type, and a null source yields false through the
            // == true comparison.
            return source is System.Collections.IDictionary || source?.GetType().GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>)
                && x.GetGenericArguments()[0].IsGenericType && x.GetGenericArguments()[0].GetGenericTypeDefinition() == typeof(System.Collections.Generic.KeyValuePair<,>)) == true;
        }
        /// <summary>
        /// Returns the control unchanged when ShowLabel is off or the platform has no label, and
        /// then no description is added. Otherwise it builds a new stack holding the label, the
        /// control and the description. Only the control is added with its model, so SetChildLayout
        /// can give it the data control margin.
        /// </summary>
        private object WithLabel(UIDataControlModel model, object control)
        {
            if (!model.Property.ShowLabel)
                return control;

            var label = Factory.CreateLabelControl();
            if (label == null)
                return control;

            RegisterControl(label);
            label.Text = model.Property.DisplayName;
            var stack = Factory.CreateStackLayoutControl();
            RegisterControl(stack);
            AddChild(stack, label, null, null);
            AddChild(stack, control, model, null);
            AddDescription(stack, model.Property);
            return stack;
        }
        /// <summary>
        /// The member's description (its DescriptionAttribute, as UIDescription) under its control.
        /// </summary>
        private void AddDescription(object stack, UIProperty property)
        {
            // Nothing is added for an empty description, or when the text control cannot take a
            // caption.
            var description = property.GetAttribute<System.ComponentModel.DescriptionAttribute>()?.Description;
            if (string.IsNullOrEmpty(description) || !(Factory.CreateTextControl() is IControlWithCaption text))
                return;

            RegisterControl(text);
            text.Caption = description;
            // The description margin is applied only through a visual controller that controls
            // layout.
            if (GetControlVisual(text) is IControlLayoutController layout)
                layout.Margin = DefaultDescriptionMargin;
            AddChild(stack, text, null, null);
        }

        /// <summary>
        /// The grid settings apply only when the factory made a grid. The result is the view
        /// control the builder registered for the grid, and VisitDataControlModel returns its
        /// Control.
        /// </summary>
        protected virtual UIViewControl CreateListControl(UIDataControlModel model, ListControlSettings settings)
        {
            var control = Factory.CreateGridControl();
            RegisterControl(control);
            if (control != null)
            {
                control.AllowSorting = settings.AllowSorting;
                // A list that selects several items selects them by rows (the platform list's SelectMode).
                if (settings.SelectMode == UIListSelectMode.Multiple)
                    control.GetType().GetProperty("SelectMode")?.SetValue(control, GridControlSelectMode.MultipleRow, null);
                AddColumns(control, settings);
                // A list marked ShowColumns = false shows no column headers.
                if (!settings.ShowColumns)
                    control.ColumnHeadersVisible = false;
            }
            ShowFind(control, settings);
            Builder.AddPropertyBinding(control, model.Property);
            return Builder.View.FindControl(control);
        }
        /// <summary>
        /// The parent member names the field linking each node to its parent, and the modelled
        /// columns are added as given.
        /// </summary>
        protected virtual UIViewControl CreateTreeControl(UIDataControlModel model, TreeControlSettings settings)
        {
            var control = Factory.CreateTreeListControl();
            RegisterControl(control);
            if (control != null)
            {
                control.ParentFieldName = settings.ParentMember;
                foreach (var column in settings.Columns)
                    control.Columns.Add(column);
            }
            ShowFind(control, settings);
            Builder.AddPropertyBinding(control, model.Property);
            return Builder.View.FindControl(control);
        }
        /// <summary>
        /// A list marked ShowFind shows the platform list's find box (its FindPanelVisible).
        /// </summary>
        protected virtual void ShowFind(object control, UIListControlSettings settings)
        {
            // This is set by reflection, so it does nothing for a control that has no
            // FindPanelVisible property.
            if (control != null && settings.ShowFind)
                control.GetType().GetProperty("FindPanelVisible")?.SetValue(control, true, null);
        }
        /// <summary>
        /// The modelled columns as columns of the grid's own kind, in their order, in one batch
        /// (whose end settles the grid's column widths).
        /// </summary>
        protected virtual void AddColumns(IGridControl control, ListControlSettings settings)
        {
            // The batch is used only when the grid supports one. Without it, columns are added one
            // by one with no batch.
            var batch = control as IControlWithBatchUpdate;
            batch?.BeginUpdate();
            foreach (var column in settings.Columns)
            {
                var gridColumn = control.CreateColumn(new ComponentModel.PropertyColumnDescriptor(column.Descriptor));
                gridColumn.Caption = column.Caption;
                gridColumn.Visible = column.Visible;
                gridColumn.GroupIndex = column.GroupIndex;
                gridColumn.AutoSize = column.AutoSize;
                gridColumn.Width = column.Width;
                control.Columns.Add(gridColumn);
                // A grid may show a column as it is added: a hidden one is hidden again.
                if (column.Visible)
                    gridColumn.VisibleIndex = control.Columns.Count - 1;
                else
                    gridColumn.Visible = false;
            }
            batch?.EndUpdate();
        }
        /// <summary>
        /// The details of the list's focused item: the view of the member that holds it.
        /// </summary>
        protected virtual object CreateListControlDetails(UIDataControlModel model, ListControlSettings settings, IListBaseControl list)
        {
            // A named FocusedItemMember wins. Otherwise, lists that show their own focused item
            // get a partial named after the member plus the suffix, so a member Orders gives
            // "Orders/FocusedItem". Other lists get an empty placeholder.
            var placeholder = Factory.CreatePlaceholderControl();
            RegisterControl(placeholder);
            if (settings.FocusedItemMember != null)
                Builder.AddPartial(settings.FocusedItemMember, placeholder);
            else if (ShowsFocusedItemDetails(settings))
                Builder.AddPartial(model.Property.Name + FocusedItemPartialSuffix, placeholder);
            return placeholder;
        }
        /// <summary>
        /// A hierarchical grid, a resizable list, a list view, and a tile list whose view model does
        /// not keep its focused item, show the details of their item focused themselves.
        /// </summary>
        public static bool ShowsFocusedItemDetails(UIListControlSettings settings)
            => settings.ViewType == UIListViewType.HierarchicalGrid || settings.ViewType == UIListViewType.Resizable || settings.ViewType == UIListViewType.ListView
            || settings.ViewType == UIListViewType.Tile && settings.FocusedItemMember == null;

        /// <summary>
        /// Names the details of a list's item focused (no member of the view model holds them).
        /// </summary>
        internal const string FocusedItemPartialSuffix = "/FocusedItem";

        /// <summary>
        /// When the content holds no list, it comes back alone with no split and no details.
        /// </summary>
        protected virtual object VisitCollectionMasterDetailViewModel(UICollectionMasterDetailViewModel model)
        {
            var content = Accept(model.Content);
            var list = ControlManager.FindByType<IListBaseControl>(content);
            if (list == null)
                return content;

            var details = CreateListControlDetails(model.CollectionMemberModel, model.CollectionSettings, list);
            return CreateSplit(content, model.Content, details);
        }
        /// <summary>
        /// The filter view is bound as a partial under FilterViewProperty and takes the first
        /// panel, with the collection in the second.
        /// </summary>
        protected virtual object VisitCollectionWithFiltersViewModel(UICollectionWithFiltersViewModel model)
        {
            var filters = Factory.CreatePlaceholderControl();
            RegisterControl(filters);
            Builder.AddPartial(model.FilterViewProperty, filters);
            var content = Accept(model.Content);
            return CreateSplit(filters, null, content);
        }
        /// <summary>
        /// Each panel's layout is set before its content is assigned.
        /// </summary>
        private object CreateSplit(object first, UIVisualModel firstModel, object second)
        {
            var split = Factory.CreateSplitLayoutControl();
            RegisterControl(split);
            SetContainerLayout(split.Panel1, first);
            split.Panel1.Content = first;
            SetContainerLayout(split.Panel2, second);
            split.Panel2.Content = second;
            return split;
        }

        #endregion
        #region Registration and layout

        /// <summary>
        /// Ignores null, so every visit can register whatever the factory returned without checking
        /// it first.
        /// </summary>
        protected void RegisterControl(object control)
        {
            if (control != null)
                Builder.RegisterControl(control);
        }
        /// <summary>
        /// Returns the view's entry for the control, which the builder creates when it registers
        /// it.
        /// </summary>
        protected UIViewControl RegisterRootControl(object control)
        {
            RegisterControl(control);
            return Builder.View.FindControl(control);
        }
        /// <summary>
        /// Names the control's layout in the view model's state container: under the member's
        /// name, or, for a control of no member, under the view model's type name ("Type/Name").
        /// </summary>
        protected void RegisterControlLayoutState(UIViewControl control, UIProperty property, string name)
        {
            // For example, member Orders and name Grid give "Orders.Grid". With no member, a view
            // model of type CustomerView gives "CustomerView/Grid", and a missing logic or
            // instance gives "/Grid".
            control.LayoutStateName = property == null ? WindowModel.Logic?.Instance?.GetType().Name + "/" + name : property.Name + "." + name;
        }

        protected virtual void AddChild(object container, object child, UIVisualModel childModel, object layoutInfo)
        {
            // A missing container or child is skipped. This is how menu buttons and controls the
            // platform cannot make drop out of their parents.
            if (container == null || child == null)
                return;

            ControlManager.InsertChild(container, child, layoutInfo);
            SetChildLayout(container, child, childModel);
        }
        private void SetContent(object container, object content, UIVisualModel contentModel)
        {
            // Content controls take the content directly; any other container gets it as a child.
            // SetChildLayout runs in both cases.
            if (container is IContentControl contentControl)
                contentControl.Content = content;
            else
                ControlManager.InsertChild(container, content, null);
            SetChildLayout(container, content, contentModel);
        }

        /// <summary>
        /// Puts the content into the window with its caption and icon.
        /// </summary>
        protected virtual void SetWindowLayout(IWindow window, UIVisualModel windowModel, object content)
        {
            if (window == null)
                return;

            // The caption comes from WindowModel, the model being resolved, and the icon from
            // GetDefaultWindowIcon.
            window.Caption = WindowModel.Caption;
            window.Icon = GetDefaultWindowIcon();
            SetContainerLayout(window, content);
            window.Content = content;
        }
        /// <summary>
        /// Does nothing here. Overriding resolvers set padding, for example from
        /// GetContainerPadding.
        /// </summary>
        protected virtual void SetContainerLayout(object container, object content)
        {
        }
        /// <summary>
        /// Does nothing here. Overriding resolvers set margins, for example from GetContentMargin.
        /// </summary>
        protected virtual void SetChildLayout(object container, object content, UIVisualModel contentModel)
        {
        }
        /// <summary>
        /// Does nothing here. Accept calls it only for a control whose model has an Id.
        /// </summary>
        protected virtual void SetControlId(object control, string id)
        {
        }
        protected virtual Thickness GetContainerPadding(object container, object content) => container is IWindow ? DefaultContainerFullPadding : DefaultContainerPadding;
        /// <summary>
        /// Data controls get the bottom control margin of 4; every other model gets no margin.
        /// </summary>
        protected virtual Thickness GetContentMargin(object content, UIVisualModel contentModel) => contentModel is UIDataControlModel ? DefaultControlMargin : Thickness.Empty;
        protected virtual object GetDefaultWindowIcon() => Builder.Platform.DefaultIcon;
        /// <summary>
        /// Only IControl instances have a visual controller; any other control gives null.
        /// </summary>
        protected virtual IControlVisualController GetControlVisual(object control) => (control as IControl)?.VisualController;
        internal IControlVisualController GetControlVisualInternal(object control) => GetControlVisual(control);

        #endregion
    }

    /// <summary>
    /// Finds the view of a source (a view model or a UIModelContext) and builds it.
    /// </summary>
    public class UIViewModelResolver
    {
        /// <summary>
        /// A UIModelContext supplies both the view model and the controller; any other source is
        /// the view model itself, with no controller. The view resolver fills the view through the
        /// builder, and its returned control is not kept here.
        /// </summary>
        public virtual UIView Resolve(UIPlatform platform, object source, UIViewModelResolverSettings settings)
        {
            var viewModel = source is UIModelContext context ? context.ViewModel : source;
            var controller = (source as UIModelContext)?.Controller;

            var windowModel = platform.ModelResolver.Resolve(viewModel, controller);
            var view = new UIView(windowModel);
            var builder = platform.CreateViewBuilderInternal(view, settings);
            platform.ViewResolver.Resolve(builder, windowModel);
            return view;
        }
    }
}
