/*
 * Tests the view engine that turns view models and controllers into window models and then into
 * controls. The platform's Factory makes in-memory controls and records each one, so a test can
 * find the editors, buttons, grids and tabs a view produced and drive them by setting values,
 * raising clicks or entering rows. Resolve stops at the window model to check layout, editor kinds
 * and commands, while Platform.Show builds and binds controls, so values flow from editor to model
 * and back, and command statuses refresh after each change. Each view model class carries the
 * annotations that one test needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design.Controls;
using FenraNix.UI.Design.Models;
using FenraNix.UI.Design.Models.Controls;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Windows;
using Xunit;

namespace FenraNix.UI.Tests;

public class ViewEngineTests
{
    #region Fake platform

    /// <summary>
    /// Holds the state a binding sets: tests read IsVisible and IsEnabled to see command statuses
    /// and access rules.
    /// </summary>
    private class Visual : IControlVisualController
    {
        public Visual(object control) => Control = control;
        public object Control { get; }
        public UIPlatform Platform => null;
        public object Parent => null;
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsContentVisible => IsVisible;
        public bool IsActive => false;
        public ControlVisibilityState State => default;
        /// <summary>
        /// Empty accessors, so visibility changes are never reported from here.
        /// </summary>
        public event EventHandler VisibleChanged { add { } remove { } }
    }
    private class Fake : IControl
    {
        public Fake() => VisualController = new Visual(this);
        public IControlVisualController VisualController { get; }
    }
    /// <summary>
    /// One class serves every editor interface; Kind tells which factory method made it.
    /// </summary>
    private class Editor : Fake, ITextEditControl, ITextAreaEditControl, IDateEditControl, IDateTimeEditControl, INumericEditControl, ICheckEditControl
    {
        private object _value;
        public string Kind { get; set; }
        public DateTime Minimum { get; set; }
        public DateTime Maximum { get; set; }
        /// <summary>
        /// Explicit implementations keep the numeric range apart from the DateTime Minimum and
        /// Maximum.
        /// </summary>
        decimal INumericEditControl.Minimum { get => 0; set { } }
        decimal INumericEditControl.Maximum { get => 0; set { } }
        public decimal Increment { get; set; }
        public int DecimalPlaces { get; set; }
        public object Unit { get; set; }
        public int MinimumHeightLines { get; set; }
        public int MaximumHeightLines { get; set; }
        /// <summary>
        /// Raises ValueChanged on every set, so the engine writes the value to the model as it
        /// would for a user edit.
        /// </summary>
        public object Value { get => _value; set { _value = value; ValueChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler ValueChanged;
        public bool ReadOnly { get; set; }
        public UIKeyboard Keyboard { get; set; }
        public bool IsPassword { get; set; }
    }
    private class Button : Fake, IButtonControl, IButton, IControlWithCaption
    {
        public string Caption { get; set; }
        public object Icon { get; set; }
        public event EventHandler Click;
        /// <summary>
        /// Raises Click regardless of IsEnabled, so a test can check that the engine itself refuses
        /// a disabled command.
        /// </summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
    private class Window : Fake, IWindow
    {
        public object Content { get; set; }
        public object Container { get; set; }
        public string Caption { get; set; }
        public object Icon { get; set; }
        public event EventHandler Opened, Activated, Deactivated, CloseButtonClicked, Closed;
        /// <summary>
        /// Close raises only Closed; ClickClose raises the close-button event that starts the
        /// closing sequence.
        /// </summary>
        public void Close() => Closed?.Invoke(this, EventArgs.Empty);
        public void ClickClose() => CloseButtonClicked?.Invoke(this, EventArgs.Empty);
        public void Open() => Opened?.Invoke(this, EventArgs.Empty);
        public bool TryBringToFront() => true;
    }
    private class Label : Fake, ILabelControl
    {
        public string Text { get; set; }
        public UIColor Color { get; set; }
        public UIFont Font { get; set; }
    }
    /// <summary>
    /// Made only when labels are on; the label and then the editor are appended, so the editor sits
    /// at index 1.
    /// </summary>
    private class Stack : Fake, IStackLayoutControl
    {
        public readonly List<object> Children = new List<object>();
        public System.Collections.IList GetChildren() => Children;
        public object GetChildLayoutInfo(object child) => null;
        public void InsertChild(object child, object childLayoutInfo) => Children.Add(child);
        public bool RemoveChild(object child) => Children.Remove(child);
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
    }
    private class GridColumn : IGridControlColumn
    {
        public IColumnDescriptor ColumnDescriptor { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
        public int GroupIndex { get; set; }
        public bool AutoSize { get; set; }
        public int Width { get; set; }
    }
    private class Page : Fake, ITabbedPage
    {
        public object Content { get; set; }
        public string Caption { get; set; }
        public object Icon { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
    }
    private class Tabs : Fake, ITabbedControl
    {
        public IList<ITabbedPage> Pages { get; } = new List<ITabbedPage>();
        public ITabbedPage ActivePage { get; set; }
        public ITabbedPage CreatePage() => new Page();
        public event EventHandler ActivePageChanged { add { } remove { } }
    }
    private class Grid : Fake, IGridControl
    {
        public IList<IGridControlColumn> Columns { get; } = new List<IGridControlColumn>();
        public IGridControlColumn CreateColumn(IColumnDescriptor descriptor) => new GridColumn { ColumnDescriptor = descriptor };
        public object DataSource { get; set; }
        private object _focusedItem;
        /// <summary>
        /// Setting FocusedItem raises FocusedItemChanged, as a user selection would.
        /// </summary>
        public object FocusedItem { get => _focusedItem; set { _focusedItem = value; FocusedItemChanged?.Invoke(this, EventArgs.Empty); } }
        public bool AllowEditItems { get; set; }
        public bool AllowEditCollection { get; set; }
        public bool AllowNewItem { get; set; }
        public bool ColumnHeadersVisible { get; set; }
        public bool AllowSorting { get; set; }
        public System.Collections.IList SelectedItems => null;
        public event EventHandler DataSourceChanged { add { } remove { } }
        public event EventHandler FocusedItemChanged;
        public event EventHandler SelectedItemsChanged { add { } remove { } }
        public event EventHandler<UIItemEventArgs> ItemClick;
        /// <summary>
        /// Entering a row raises ItemClick with that row.
        /// </summary>
        public void Enter(object item) => ItemClick?.Invoke(this, new UIItemEventArgs(item));
        public void RefreshItems() { }
    }
    private class Factory : ControlFactory
    {
        /// <summary>
        /// Off by default, so no labels or stacks are made and editors stand alone.
        /// </summary>
        public bool WithLabels;
        /// <summary>
        /// Every control the factory made, in creation order; tests find their controls here.
        /// </summary>
        public readonly List<object> Created = new List<object>();
        private T Add<T>(T control) { Created.Add(control); return control; }
        public override ITextEditControl CreateTextEditControl() => Add(new Editor { Kind = "Text" });
        public override ITextAreaEditControl CreateTextAreaEditControl() => Add(new Editor { Kind = "TextArea" });
        public override IDateEditControl CreateDateEditControl() => Add(new Editor { Kind = "Date" });
        public override IDateTimeEditControl CreateDateTimeEditControl() => Add(new Editor { Kind = "DateTime" });
        public override INumericEditControl CreateNumericControl() => Add(new Editor { Kind = "Numeric" });
        public override ICheckEditControl CreateCheckEditControl() => Add(new Editor { Kind = "Check" });
        public override IButtonControl CreateButtonControl() => Add(new Button());
        public override IWindow CreateDialogWindow() => Add(new Window());
        public override IGridControl CreateGridControl() => Add(new Grid());
        public override ITabbedControl CreateTabbedControl() => Add(new Tabs());
        /// <summary>
        /// Returns null when labels are off, and views are still built without them.
        /// </summary>
        public override ILabelControl CreateLabelControl() => WithLabels ? Add(new Label()) : null;
        public override IStackLayoutControl CreateStackLayoutControl() => WithLabels ? Add(new Stack()) : null;
    }
    private class Manager : ControlManager
    {
        protected override IControlVisualController CreateControlInfo(object control) => null;
    }
    private class Platform : UIPlatform
    {
        public override UIPlatformKind Kind => UIPlatformKind.WinForms;
        public override string Name => "Fake";
        /// <summary>
        /// The factory the platform made through CreateControlFactory.
        /// </summary>
        public Factory Factory => (Factory)ControlFactory;
        /// <summary>
        /// No app context is ever current for this platform.
        /// </summary>
        protected override UIAppContext GetCurrentAppContext(bool forPost) => null;
        protected override ControlFactory CreateControlFactory() => new Factory();
        protected override ControlManager CreateControlManager() => new Manager();
        /// <summary>
        /// Builds and binds the controls of a view model's window without showing it anywhere.
        /// </summary>
        public IWindow Show(object viewModel) => CreateWindow(viewModel, new UIWindowOptions());
    }

    #endregion
    #region View models

    public class OrderController
    {
        /// <summary>
        /// Counts Save calls, so a test can tell whether a disabled Save was refused.
        /// </summary>
        public int Saved;
        public void Save(Order order) => Saved++;
        /// <summary>
        /// Found as Save's status by the Can prefix: Save is enabled only for an order with a name.
        /// </summary>
        public bool CanSave(Order order) => !string.IsNullOrEmpty(order.Name);
        [UICommand(UICommandSection.InPanel, StatusMethod = nameof(IsClosable))]
        public void Archive(Order order) { }
        /// <summary>
        /// Named through StatusMethod; UnavailableHidden hides Archive's button.
        /// </summary>
        public IUICommandStatus IsClosable(Order order) => UICommandStatus.UnavailableHidden;
        /// <summary>
        /// Attached to the Lines member and offered in its list menu.
        /// </summary>
        [UICommand(nameof(Order.Lines), UICommandSection.ListMenu)]
        public void AddLine(Order order) { }
        /// <summary>
        /// Takes a string instead of the model, so it is not a command.
        /// </summary>
        public void Unrelated(string text) { }
    }

    [UIController(typeof(OrderController)), UIWindow(UIWindowType.Dialog)]
    public class Order : INotifyPropertyChanged
    {
        private string _name;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged, so a change made on the model reaches the editor.
        /// </summary>
        [UILayout(0, 0)] public string Name { get => _name; set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); } }
        [UILayout(0, 1), UIString(UIStringType.MultiLine)] public string Notes { get; set; }
        /// <summary>
        /// Spans both columns and fills the remaining height (a Star row); entering a row runs
        /// Open, and the focused row is written to Line.
        /// </summary>
        [UILayout(1, 0, ColumnSpan = 2, RowSizeMode = SizeMode.Fill)]
        [UIList(EnterCommand = nameof(Open), FocusedItemProperty = nameof(Line))]
        public List<string> Lines { get; } = new List<string>();
        /// <summary>
        /// Kept off the layout; it only receives the focused row.
        /// </summary>
        [Browsable(false)] public string Line { get; set; }
        [UILabel] public DateTime Created { get; set; }
        [UIDateTime(UIDateTimeType.Date)] public DateTime Due { get; set; }
        [UILabel] public int Count { get; set; }
        [UILabel] public bool Paid { get; set; }
        [UILabel] public DayOfWeek Day { get; set; }
        /// <summary>
        /// UIBrowsable(false) keeps it out of the view.
        /// </summary>
        [UIBrowsable(false)] public int Hidden { get; set; }

        public int Opened;
        /// <summary>
        /// A model method becomes a command only through UICommand; Enter is its key, and
        /// Browsable(false) hides it.
        /// </summary>
        [UICommand(UICommandBehavior.Single, UIKey.Enter), Browsable(false)] public void Open() => Opened++;
        public void NotACommand() { }
    }

    public class Bot
    {
        /// <summary>
        /// Groups of "Tabs" marked true become tab pages captioned with the properties' values.
        /// </summary>
        [UIGroup("Tabs", true), UILayout(0)] public string GeneralGroup => "General";
        [UIGroup("Tabs", true), UILayout(1)] public string LogsGroup => "Logs";
        [UIGroup("GeneralGroup"), UILayout(0, 0)] public string State { get; set; }
        [UIGroup("GeneralGroup"), UILayout(0, 1)] public string Service { get; set; }
        [UIGroup("LogsGroup")] public string Log { get; set; }
        /// <summary>
        /// A path: Deep sits in group Inner inside group Other.
        /// </summary>
        [UIGroup("Other/Inner")] public string Deep { get; set; }
    }

    public class Line
    {
        /// <summary>
        /// Second column, 80 wide.
        /// </summary>
        [UIListColumn(1, Size = 80)] public decimal Amount { get; set; }
        /// <summary>
        /// First column, captioned by DisplayName.
        /// </summary>
        [UIListColumn(0), DisplayName("Product")] public string Name { get; set; }
        /// <summary>
        /// No UIListColumn, so no column.
        /// </summary>
        public string Note { get; set; }
    }
    public class Invoice
    {
        public List<Line> Lines { get; } = new List<Line> { new Line { Name = "Chai", Amount = 3 } };
        public string[] Tags { get; } = { "new" };
        public int Count { get; set; } = 2;
    }

    public class Notifying : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    public class Win
    {
        public string Caption { get; set; }
        public object Content { get; set; }
    }
    public class Desk : Notifying
    {
        private Win _active;
        public Shell Owner { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Each item of Windows is a page, and Active picks the active one.
        /// </summary>
        [UIWorkspace(nameof(Active), "Id", nameof(Active), "IsPanel")]
        public System.Collections.ObjectModel.ObservableCollection<Win> Windows { get; } = new System.Collections.ObjectModel.ObservableCollection<Win>();
        /// <summary>
        /// Raises PropertyChanged, so setting Active moves the page selection.
        /// </summary>
        public Win Active { get => _active; set { _active = value; Changed(nameof(Active)); } }
    }
    [UIWindow(UIWindowType.Dialog)]
    public class Shell : Notifying
    {
        public Shell() => Desks = new List<Desk> { new Desk { Owner = this, Caption = "One" }, new Desk { Owner = this, Caption = "Two" } };
        /// <summary>
        /// Each desk is a page, and ActiveDesk picks the active one when the window is built.
        /// </summary>
        [UIMultiWorkspace(nameof(ActiveDesk), "Id")]
        public List<Desk> Desks { get; }
        public Desk ActiveDesk { get; set; }
    }

    public class Variant
    {
        public bool ShowA { get; set; }
        public bool CanEdit { get; set; }
        /// <summary>
        /// Visible only while ShowA is true; B has the opposite rule.
        /// </summary>
        [UIAccess(nameof(ShowA), true)] public string A { get; set; }
        [UIAccess(nameof(ShowA), false)] public string B { get; set; }
        /// <summary>
        /// Writable only while CanEdit is true.
        /// </summary>
        [UIAccess(CanWriteProperty = nameof(CanEdit))] public string C { get; set; }
        [UILabel] public string D { get; }
    }

    /// <summary>
    /// Names the model methods for the view's and the window's life cycle.
    /// </summary>
    [UIViewEvents(OnViewCreating = nameof(Creating), OnViewCreated = nameof(Created), OnViewDestroyed = nameof(Destroyed))]
    [UIWindowEvents(OnClosing = nameof(Closing), OnClosed = nameof(Closed))]
    public class Editing
    {
        public readonly List<string> Events = new List<string>();
        public IUICommandResult Answer;
        public string Name { get; set; }
        public void Creating() => Events.Add("Creating");
        public void Created() => Events.Add("Created");
        public void Destroyed() => Events.Add("Destroyed");
        /// <summary>
        /// The result decides the close: null lets the window close, and a result is carried out
        /// instead.
        /// </summary>
        public IUICommandResult Closing() { Events.Add("Closing"); return Answer; }
        public void Closed() => Events.Add("Closed");
    }

    public class Term
    {
        private DateTime _start = new DateTime(2031, 7, 7);
        /// <summary>
        /// Refuses any value in another year, so the editor test sees a rejected write.
        /// </summary>
        public DateTime Start { get => _start; set => _start = value.Year == 2031 ? value : throw new InvalidOperationException("Conflict"); }
    }

    /// <summary>
    /// No names are given, so methods are found by the events' names with an On prefix.
    /// </summary>
    [UIWindowEvents]
    public class Hinted
    {
        public readonly List<string> Events = new List<string>();
        public void OnShowing() => Events.Add("Showing");
        public void OnClosed() => Events.Add("Closed");
    }

    public class Picker
    {
        public int Picked;
        public string Name { get; set; }
        public void Pick() => Picked++;
        /// <summary>
        /// Caption of Pick, so its button reads "Choose".
        /// </summary>
        public string GetPickText() => "Choose";
        public void Clear() => Name = null;
        /// <summary>
        /// Status of Clear, so its button is disabled while Name is null.
        /// </summary>
        public bool CanClear() => Name != null;
        public void Reset() { }
    }

    public class Titled : Notifying
    {
        private string _user = "admin";
        public string User { get => _user; set { _user = value; Changed(nameof(User)); } }
        /// <summary>
        /// With no annotated caption, the window shows this text.
        /// </summary>
        public override string ToString() => "App - " + User;
    }
    /// <summary>
    /// An annotated name wins over ToString.
    /// </summary>
    [DisplayName("Fixed")]
    public class Named : Titled
    {
    }

    public class Report
    {
        /// <summary>
        /// Binds the list control's GotFocus event to OnListGotFocus.
        /// </summary>
        [UIControlCommandBinding("GotFocus", nameof(OnListGotFocus))]
        [UIList(AddCommand = nameof(OnAdd), EnterCommand = nameof(Open))]
        public List<string> List { get; } = new List<string>();
        [UICommand] public void OnListGotFocus() { }
        [UICommand, EditorBrowsable(EditorBrowsableState.Never)] public void OnAdd() { }
        [UICommand] public void Open() { }
    }

    /// <summary>
    /// The short interval lets the test see several refreshes within its wait.
    /// </summary>
    [UIAutoRefresh(Interval = 20, OnRefresh = nameof(OnRefresh))]
    public class Clock
    {
        public int Ticks;
        public string Time => Ticks.ToString();
        /// <summary>
        /// Interlocked, because refreshes run on another thread while the test reads Ticks.
        /// </summary>
        public void OnRefresh() => Interlocked.Increment(ref Ticks);
    }

    public class TemplatesController
    {
        /// <summary>
        /// Filled with the model that the controller serves.
        /// </summary>
        [UIInject] public Templates Model { get; set; }
        [UICommand(nameof(Templates.Items), UICommandSection.Top)] public void Add() => Model.Items.Add("T");
        [UICommand(nameof(Templates.Items), UICommandSection.Bottom)] public void Remove() => Model.Items.RemoveAt(0);
        /// <summary>
        /// Status of Remove: disabled while the list is empty.
        /// </summary>
        public bool CanRemove() => Model.Items.Count > 0;
        [UICommand(nameof(Templates.Items), UICommandSection.CommandBar), Browsable(false)] public void Reload() { }
    }
    [UIController(typeof(TemplatesController)), UIWindow(UIWindowType.Dialog)]
    public class Templates
    {
        /// <summary>
        /// Filled with the platform that shows the view.
        /// </summary>
        [UIInject] public UIPlatform Platform { get; set; }
        [UILayout(0, 0)] public List<string> Items { get; } = new List<string>();
    }

    public class Ruled
    {
        [UILayout(0, 0)] public string Code { get; set; }
        /// <summary>
        /// Members named after a member plus CanWrite or CanRead act as its access rules: Code's
        /// editor is read-only and Note's is hidden.
        /// </summary>
        public bool CodeCanWrite => false;
        [UILayout(1, 0)] public string Note { get; set; }
        public bool NoteCanRead => false;
    }

    #endregion

    /// <summary>
    /// Resolves to a window model only; no controls are made.
    /// </summary>
    private static (Platform Platform, Design.ViewModels.UIWindowModel Window) Resolve(object viewModel, object controller = null)
    {
        var platform = new Platform();
        return (platform, platform.ModelResolver.Resolve(viewModel, controller));
    }

    [Fact]
    public void Layout_PlacesMembersOnGridAndGroupsIntoTabs()
    {
        var (_, window) = Resolve(new Order());
        // The window's stack holds the member grid first and the button row second.
        var grid = Assert.IsType<UIGridLayoutModel>(((UIStackLayoutModel)window.Content).Children[0]);
        var cells = grid.Children.ToDictionary(x => ((UIDataControlModel)x.Content).Property.Name);
        Assert.Equal((0, 1), (cells["Notes"].Row, cells["Notes"].Column));
        Assert.Equal((1, 0, 2), (cells["Lines"].Row, cells["Lines"].Column, cells["Lines"].ColumnSpan));
        // Members without a place take the rows after the placed ones, in declaration order.
        Assert.Equal(new[] { 2, 3, 4, 5, 6 }, new[] { "Created", "Due", "Count", "Paid", "Day" }.Select(x => cells[x].Row));
        // Row 1 fills because Lines asks for Fill, while row 0 sizes to its content.
        Assert.Equal(GridUnitType.Star, grid.RowDefinitions[1].UnitType);
        Assert.Equal(GridUnitType.Auto, grid.RowDefinitions[0].UnitType);
        Assert.Equal(2, grid.ColumnDefinitions.Count);
        Assert.DoesNotContain("Hidden", cells.Keys);
        Assert.DoesNotContain("Line", cells.Keys);

        var (_, bot) = Resolve(new Bot());
        var root = (UIStackLayoutModel)bot.Content;
        // The two tab groups become one multi-page at the top, ahead of the Other group.
        var tabs = Assert.IsType<UIMultiPageModel>(root.Children[0]);
        Assert.Equal(new[] { "General", "Logs" }, tabs.Pages.Select(x => x.Caption));
        var general = Assert.IsType<UIGridLayoutModel>(tabs.Pages[0].Content);
        // Log belongs to the Logs page, so the General page holds only State and Service.
        Assert.Equal(new[] { "State", "Service" }, general.Children.Select(x => ((UIDataControlModel)x.Content).Property.Name));
        var other = Assert.IsType<UIGroupViewModel>(root.Children[1]);
        Assert.Equal("Inner", Assert.IsType<UIGroupViewModel>(other.Content).Caption);
    }

    [Fact]
    public void Workspaces_ShowTheirItemsAsPages_AndFollowTheListAndTheActiveItem()
    {
        var platform = new Platform();
        var shell = new Shell { };
        // Set before Show, so the active page starts from this value.
        shell.ActiveDesk = shell.Desks[1];
        var window = (Window)platform.Show(shell);

        // The shell's own members (a desk's owner) stay out: only the annotated workspaces show.
        var desks = Assert.IsType<Tabs>(window.Content);
        Assert.Equal(new[] { "One", "Two" }, desks.Pages.Select(x => x.Caption));
        Assert.Same(desks.Pages[1], desks.ActivePage);

        var windows = Assert.IsType<Tabs>(desks.Pages[0].Content);
        var control = new Editor();
        var win = new Win { Caption = "Clock", Content = control };
        // Adding to the ObservableCollection adds a page whose content is the item's Content.
        shell.Desks[0].Windows.Add(win);
        Assert.Same(control, Assert.Single(windows.Pages).Content);
        shell.Desks[0].Active = win;
        Assert.Same(windows.Pages[0], windows.ActivePage);
        // Removal drops the page.
        shell.Desks[0].Windows.Remove(win);
        Assert.Empty(windows.Pages);
    }

    [Fact]
    public void Editors_FollowTypeAndAnnotations()
    {
        var (platform, window) = Resolve(new Order());
        // Kinds follow member types (DateTime, number, bool, and an enum as Dictionary) unless
        // annotations say otherwise.
        var kinds = window.Logic.Properties.ToDictionary(x => x.Name, x => x.Kind);
        Assert.Equal(UIControlKind.String, kinds["Name"]);
        Assert.Equal(UIControlKind.List, kinds["Lines"]);
        Assert.Equal(UIControlKind.DateTime, kinds["Due"]);
        Assert.Equal(UIControlKind.Numeric, kinds["Count"]);
        Assert.Equal(UIControlKind.Boolean, kinds["Paid"]);
        Assert.Equal(UIControlKind.Dictionary, kinds["Day"]);

        // Lines and Day make no Editor; the rest give Text (Name), TextArea (Notes), DateTime
        // (Created), Date (Due), Numeric (Count) and Check (Paid), in member order.
        platform.Show(new Order());
        var editors = platform.Factory.Created.OfType<Editor>().Select(x => x.Kind).ToList();
        Assert.Equal(new[] { "Text", "TextArea", "DateTime", "Date", "Numeric", "Check" }, editors);
    }

    [Fact]
    public void Commands_ComeFromControllerMethodsAndAnnotatedModelMethods()
    {
        var (_, window) = Resolve(new Order());
        var model = window.Logic;
        // OrderBy only moves Open to the end, so the test does not fix where the model's command
        // falls among the controller's.
        Assert.Equal(new[] { "Save", "Archive", "AddLine", "Open" }, model.MenuElements.Select(x => x.Name).OrderBy(x => x == "Open").ToArray());
        Assert.Equal(UIKey.Enter, model.FindCommand("Open").Key);
        Assert.False(model.FindCommand("Open").IsVisible);
        // AddLine names Lines, so it is that member's only command.
        Assert.Same(model.FindCommand("AddLine"), Assert.Single(model.FindProperty("Lines").Commands));

        var list = (ListControlSettings)model.FindProperty("Lines").Control;
        // UIList's names resolve to the list's enter command and focused-item member.
        Assert.Same(model.FindCommand("Open"), list.EnterCommand);
        Assert.Equal("Line", list.FocusedItemMember);

        // Only the controller's own window commands that are visible end as buttons.
        var buttons = ((UIWrapLayoutModel)((UIStackLayoutModel)window.Content).Children[1]).Children.Cast<UIButtonModel>();
        // AddLine belongs to the list and Open is hidden, so Save and Archive get buttons, Archive
        // even though its status later hides it.
        Assert.Equal(new[] { "Save", "Archive" }, buttons.Select(x => x.Command.Name));
    }

    [Fact]
    public void ModelMethods_AMembersAnnotationsNameAsItsHandlers_AreThatMembers_NoButtons()
    {
        var (_, window) = Resolve(new Report());
        var model = window.Logic;
        // The list's focus handler and its hidden add are the list's (its add still found by
        // name); the command its Enter runs, which the view offers too, stays a button.
        Assert.Equal(new[] { "OnListGotFocus", "OnAdd" }, model.FindProperty("List").Commands.Select(x => x.Name));
        // The AddCommand name surfaces on the list settings as InsertCommand.
        Assert.Same(model.FindCommand("OnAdd"), ((ListControlSettings)model.FindProperty("List").Control).InsertCommand);
        var buttons = ((UIWrapLayoutModel)((UIStackLayoutModel)window.Content).Children[1]).Children.Cast<UIButtonModel>();
        Assert.Equal(new[] { "Open" }, buttons.Select(x => x.Command.Name));
    }

    [Fact]
    public void ModelMethods_WithTheirStatusOrCaptionMethodBeside_AreButtons()
    {
        var platform = new Platform();
        var picker = new Picker();
        platform.Show(picker);
        // Its other methods are its logic's (Reset): no button.
        var buttons = platform.Factory.Created.OfType<Button>().ToList();
        // Buttons follow declaration order: Pick, captioned by GetPickText, then Clear.
        Assert.Equal(new[] { "Choose", "Clear" }, buttons.Select(x => x.Caption));
        Assert.False(buttons[1].VisualController.IsEnabled);
        buttons[0].PerformClick();
        Assert.Equal(1, picker.Picked);
    }

    [Fact]
    public void Access_ShowsVariantsAndGuardsWrites()
    {
        var (_, window) = Resolve(new Variant());
        var p = window.Logic.Properties.ToDictionary(x => x.Name);
        var model = new Variant { ShowA = true };
        Assert.True(p["A"].IsVisible(model));
        Assert.False(p["B"].IsVisible(model));
        model.ShowA = false;
        Assert.False(p["A"].IsVisible(model));
        Assert.True(p["B"].IsVisible(model));

        Assert.False(p["C"].IsWritable(model));
        model.CanEdit = true;
        Assert.True(p["C"].IsWritable(model));
        Assert.False(p["D"].IsWritable(model));
        // A model that annotates members for the view shows those alone: its flags stay out.
        Assert.DoesNotContain("ShowA", p.Keys);
    }

    [Fact]
    public void MembersCommands_AreButtonsAroundTheMember_RunByAControllerGivenItsModel()
    {
        var platform = new Platform();
        var templates = new Templates();
        platform.Show(templates);
        // UIInject on the model gets the showing platform.
        Assert.Same(platform, templates.Platform);
        // Top, Bottom and CommandBar (Browsable(false) too) commands are the member's buttons.
        var buttons = platform.Factory.Created.OfType<Button>().ToDictionary(x => x.Caption);
        Assert.Equal(new[] { "Add", "Reload", "Remove" }, buttons.Keys.OrderBy(x => x));
        // CanRemove is false while Items is empty.
        Assert.False(buttons["Remove"].VisualController.IsEnabled);
        buttons["Add"].PerformClick();
        Assert.Single(templates.Items);
        // Running Add refreshes every status, so Remove becomes enabled.
        Assert.True(buttons["Remove"].VisualController.IsEnabled);
    }

    [Fact]
    public void MembersCanWriteAndCanRead_MakeTheirEditorsReadOnlyAndHidden()
    {
        var platform = new Platform();
        platform.Show(new Ruled());
        var editors = platform.Factory.Created.OfType<Editor>().ToList();
        // Code is read-only but shown; Note is writable but hidden.
        Assert.Equal((true, true), (editors[0].ReadOnly, editors[0].VisualController.IsVisible));
        Assert.Equal((false, false), (editors[1].ReadOnly, editors[1].VisualController.IsVisible));
    }

    [Fact]
    public void Window_BindsEditorsAndCommandsToModelAndController()
    {
        var platform = new Platform();
        var order = new Order();
        var controller = new OrderController();
        // The controller passed here is the one whose Save runs.
        var window = (Window)platform.Show(new UIModelContext(order, controller));
        // Nothing names a caption, and the test expects the plain type name.
        Assert.Equal(nameof(Order), window.Caption);

        var save = platform.Factory.Created.OfType<Button>().Single(x => x.Caption == "Save");
        var archive = platform.Factory.Created.OfType<Button>().Single(x => x.Caption == "Archive");
        Assert.False(save.VisualController.IsEnabled);
        Assert.False(archive.VisualController.IsVisible);

        var name = platform.Factory.Created.OfType<Editor>().First(x => x.Kind == "Text");
        // Setting the editor writes Name and refreshes Save's status.
        name.Value = "Order 1";
        Assert.Equal("Order 1", order.Name);
        Assert.True(save.VisualController.IsEnabled);

        save.PerformClick();
        Assert.Equal(1, controller.Saved);

        // PropertyChanged from the model updates the editor.
        order.Name = "Order 2";
        Assert.Equal("Order 2", name.Value);
        order.Name = "";
        // This button raises Click even while disabled, but CanSave is false for an empty name, so
        // Save does not run.
        save.PerformClick();
        Assert.Equal(1, controller.Saved);
    }

    [Fact]
    public void Window_TakesItsCaptionFromTheModelsText_WhereNoneIsAnnotated_AndFollowsItsChanges()
    {
        var platform = new Platform();
        var titled = new Titled();
        var window = (Window)platform.Show(titled);
        // The caption comes from ToString, and User's PropertyChanged makes the window read it
        // again.
        Assert.Equal("App - admin", window.Caption);
        titled.User = "anna";
        Assert.Equal("App - anna", window.Caption);

        Assert.Equal("Fixed", ((Window)platform.Show(new Named())).Caption);
    }

    [Fact]
    public void List_GetsColumnsFromUIListColumnOrTheItemItself()
    {
        var platform = new Platform();
        var invoice = new Invoice();
        platform.Show(invoice);
        var grids = platform.Factory.Created.OfType<Grid>().ToList();
        // Grids get the lists through the platform's adapter. Only the annotated members, in
        // UIListColumn order, read from the row by their descriptor.
        var lines = grids.Single(x => ((DataSourceAdapter)x.DataSource).DataSource == invoice.Lines).Columns;
        Assert.Equal(new[] { "Product", "Amount" }, lines.Select(x => x.Caption));
        Assert.Equal(new[] { 0, 1 }, lines.Select(x => x.VisibleIndex));
        // Size in UIListColumn becomes the column width.
        Assert.Equal(80, lines[1].Width);
        // The column reads Amount from the row itself, with no context.
        Assert.Equal(3m, lines[1].ColumnDescriptor.GetValue(null, invoice.Lines[0]));
        // Items of a simple type are their own column.
        var tag = Assert.Single(grids.Single(x => ((DataSourceAdapter)x.DataSource).DataSource == invoice.Tags).Columns);
        Assert.Equal("new", tag.ColumnDescriptor.GetValue(null, "new"));
    }

    [Fact]
    public void List_FocusGoesToTheModel_AndARowEnteredIsFocusedAndRunsTheEnterCommand()
    {
        var platform = new Platform();
        var order = new Order();
        platform.Show(order);
        var grid = platform.Factory.Created.OfType<Grid>().Single();
        // Focusing a row writes it to the member named by FocusedItemProperty.
        grid.FocusedItem = "Chai";
        Assert.Equal("Chai", order.Line);
        // Entering a row both focuses it and runs Open.
        grid.Enter("Chang");
        Assert.Equal(("Chang", 1), (order.Line, order.Opened));
    }

    [Fact]
    public void Editors_GetLabelsAndNumbersAsDecimals()
    {
        var platform = new Platform();
        platform.Factory.WithLabels = true;
        var invoice = new Invoice();
        platform.Show(invoice);
        // Only Count gets a label; the two list members get none.
        var label = Assert.Single(platform.Factory.Created.OfType<Label>());
        Assert.Equal("Count", label.Text);
        var stack = platform.Factory.Created.OfType<Stack>().Single(x => x.Children.Contains(label));
        // Index 1, because the label was inserted first.
        var count = (Editor)stack.Children[1];
        // The numeric editor holds decimals, so int 2 shows as 2m, and 5m is written back as int
        // 5.
        Assert.Equal(2m, count.Value);
        count.Value = 5m;
        Assert.Equal(5, invoice.Count);
    }

    [Fact]
    public void Window_CallsTheViewAndWindowEventsTheModelNames()
    {
        var platform = new Platform();
        var editing = new Editing { Answer = UICommand.Close() };
        var window = (Window)platform.Show(editing);
        // Both run during Show, Creating first.
        Assert.Equal(new[] { "Creating", "Created" }, editing.Events);

        // A result of OnClosing decides (here no app context carries it out): the window stays.
        window.ClickClose();
        Assert.Equal(new[] { "Creating", "Created", "Closing" }, editing.Events);
        editing.Answer = null;
        window.ClickClose();
        // Without a result the close goes on: Closing, then Closed, then Destroyed.
        Assert.Equal(new[] { "Creating", "Created", "Closing", "Closing", "Closed", "Destroyed" }, editing.Events);
        // A closed window's view is dropped: nothing is called again.
        window.ClickClose();
        Assert.Equal(6, editing.Events.Count);
    }

    [Fact]
    public void Editor_OfAValueTheSetterRefuses_ShowsTheModelsValueAgain()
    {
        var platform = new Platform();
        var term = new Term();
        platform.Show(term);
        var start = platform.Factory.Created.OfType<Editor>().Single();
        // The setter throws; the exception does not reach the editor, and the model's current
        // value is put back.
        start.Value = new DateTime(2032, 1, 1);
        Assert.Equal(new DateTime(2031, 7, 7), start.Value);
        start.Value = new DateTime(2031, 7, 8);
        Assert.Equal(new DateTime(2031, 7, 8), term.Start);
    }

    [Fact]
    public void Window_OfEventsNamingNone_CallsTheModelsMethodsOfTheEventsNames()
    {
        var hinted = new Hinted();
        var window = (Window)new Platform().Show(hinted);
        // Open raises Opened, which calls OnShowing, and ClickClose ends in OnClosed.
        window.Open();
        window.ClickClose();
        Assert.Equal(new[] { "Showing", "Closed" }, hinted.Events);
    }

    [Fact]
    public void AutoRefresh_CallsOnRefreshAndRereadsTheViewUntilTheWindowCloses()
    {
        var platform = new Platform();
        var clock = new Clock();
        var window = (Window)platform.Show(clock);
        var time = platform.Factory.Created.OfType<Editor>().Single();
        // Waits until several refreshes have run and the editor shows a new Time, so the view is
        // re-read after OnRefresh.
        Assert.True(SpinWait.SpinUntil(() => clock.Ticks >= 3 && (string)time.Value != "0", 5000));

        window.Close();
        // Leaves time for a refresh already under way to finish before Ticks is sampled.
        Thread.Sleep(100);
        var ticks = clock.Ticks;
        Thread.Sleep(200);
        // No tick within 200 ms means closing stopped the refresh.
        Assert.Equal(ticks, clock.Ticks);
    }
}
