/*
 * Tests the DevExpress-based WinForms platform in two ways. Some tests build windows from
 * attributed view models and inspect the control tree that results; others create single controls
 * directly. All control work goes through the StaThread fixture. It owns one STA thread,
 * initializes the platform there first, and runs each queued action synchronously, rethrowing
 * failures on the calling thread. The model classes near the top supply the attributes the
 * platform reads: layout cells, list columns, hidden columns, date precisions, per-row dictionary
 * lookups, and a controller whose CanSave gates its Save command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms;
using FenraNix.UI.Windows;
using Xunit;

namespace FenraNix.UI.DevForms.Tests
{
    public class Note
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Save only counts its calls; CanSave is false for a null or empty title, and the ribbon test
    /// expects that to disable Save.
    /// </summary>
    public class TaskController
    {
        public int Saved;
        public void Save(TaskModel task) => Saved++;
        public bool CanSave(TaskModel task) => !string.IsNullOrEmpty(task.Title);
    }

    /// <summary>
    /// The attributes name the controller type and the window kind; Title and Hours share row 0,
    /// and Notes spans both columns of row 1, where it becomes a grid.
    /// </summary>
    [UIController(typeof(TaskController)), UIWindow(UIWindowType.Window)]
    public class TaskModel
    {
        [UILayout(0, 0)] public string Title { get; set; } = "Write the report";
        [UILayout(0, 1)] public decimal Hours { get; set; } = 4;
        [UILayout(1, 0, ColumnSpan = 2)] public List<Note> Notes { get; } = new List<Note> { new Note { Text = "One" }, new Note { Text = "Two" } };
    }

    public class Step
    {
        [UIListColumn(0)] public string Text { get; set; }
        /// <summary>
        /// Hidden keeps this column out of view, so only "Text" shows as a visible header.
        /// </summary>
        [UIListColumn(1, Hidden = true)] public bool Preprocessed { get; set; }
    }

    public class StepLists
    {
        /// <summary>
        /// The items are deliberately out of alphabetical order ("Two", "One"), so any sort caused
        /// by a header click would show.
        /// </summary>
        [UILayout(0, 0), UIList(AllowSorting = false)] public List<Step> Kept { get; } = new List<Step> { new Step { Text = "Two" }, new Step { Text = "One" } };
    }

    public class Shown
    {
        public bool Visible { get; set; } = true;
    }

    public class Visit
    {
        [UIListColumn(0), UIDateTime(UIDateTimeType.DateTime)] public DateTime At { get; set; }
        [UIListColumn(1), UIDateTime(UIDateTimeType.Date)] public DateTime Day { get; set; }
    }

    public class VisitLists
    {
        /// <summary>
        /// At asks for date and time, Day only for the date, so Day's 9:15 must not appear in its
        /// cell.
        /// </summary>
        [UILayout(0, 0)] public List<Visit> Visits { get; } = new List<Visit> { new Visit { At = new DateTime(2025, 5, 1, 14, 30, 0), Day = new DateTime(2025, 5, 2, 9, 15, 0) } };
    }

    public class Sale
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }

    public class Colour
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Pick
    {
        /// <summary>
        /// Each row's ColourId of 1 is looked up in that row's own Colours list; both lists map 1
        /// to different names, so a shared lookup would show one name twice.
        /// </summary>
        [UIListColumn(0), UIDictionary(nameof(Colours), ValueMember = nameof(Colour.Id), DisplayMember = nameof(Colour.Name))] public int ColourId { get; set; } = 1;
        [UIListColumn(1, Hidden = true)] public List<Colour> Colours { get; set; }
    }

    public class PickLists
    {
        [UILayout(0, 0)] public List<Pick> Picks { get; } = new List<Pick>
        {
            new Pick { Colours = new List<Colour> { new Colour { Id = 1, Name = "Red" } } },
            new Pick { Colours = new List<Colour> { new Colour { Id = 1, Name = "Blue" } } },
        };
    }

    /// <summary>
    /// Runs the tests on one STA thread, where the platform and its app context live.
    /// </summary>
    public sealed class StaThread : IDisposable
    {
        /// <summary>
        /// A queue of actions that only the STA thread consumes; CompleteAdding ends its loop.
        /// </summary>
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public StaThread()
        {
            // The loop runs until _work is marked complete; as a background thread it does not
            // keep the process alive.
            var thread = new Thread(() =>
            {
                foreach (var action in _work.GetConsumingEnumerable())
                    action();
            });
            // The apartment state must be set before Start; WinForms controls and their message
            // handling need STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Platform initialization is the first queued action, so it runs before any test
            // action on this thread.
            Run(() => DevFormsPlatform.Initialize());
        }

        /// <summary>
        /// Blocks the caller until the action has run on the STA thread; calling it from inside a
        /// queued action would wait on its own queue forever.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                // The wait stays inside the using block, so the event is not disposed before the
                // action's finally sets it.
                done.Wait();
            }
            // An exception from the UI thread is wrapped and rethrown here, so the test fails on
            // the calling thread with the original as inner exception.
            if (error != null)
                throw new Exception("Failed on the UI thread", error);
        }

        /// <summary>
        /// Ends the consuming loop once queued actions are done; it does not wait for the thread to
        /// exit.
        /// </summary>
        public void Dispose() => _work.CompleteAdding();
    }

    /// <summary>
    /// IClassFixture makes every test in this class share one StaThread and so one initialized
    /// platform.
    /// </summary>
    public class DevFormsPlatformTests : IClassFixture<StaThread>
    {
        private readonly StaThread _ui;

        public DevFormsPlatformTests(StaThread ui)
        {
            _ui = ui;
        }

        /// <summary>
        /// Depth-first: each child comes before its own descendants; the root itself is not
        /// included.
        /// </summary>
        private static IEnumerable<Control> All(Control root)
            => root.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void ShownViewModel_IsARibbonWindowWithAGridBoundToTheListAndEditors()
        {
            _ui.Run(() =>
            {
                var model = new TaskModel();
                // Result blocks the UI thread until the window is prepared from the model alone,
                // with no explicit controller.
                var handle = (WindowContainer)UIManager.PrepareWindowAsync(model).Result;
                var form = (Form)((IControl)handle.Window).VisualController.Control;
                form.Show();
                // DoEvents lets the messages queued by Show run, so layout has happened before the
                // tree is inspected.
                Application.DoEvents();
                try
                {
                    var controls = All(form).ToList();
                    Assert.Single(controls.OfType<DevExpress.XtraBars.Ribbon.RibbonControl>());

                    var grid = Assert.Single(controls.OfType<IGridControl>());
                    // The grid reads the list through the platform's adapter, which finds its rows.
                    Assert.Same(model.Notes, Assert.IsType<DataSourceAdapter>(grid.DataSource).DataSource);
                    Assert.Same(model.Notes[0], grid.FocusedItem);
                    // A height above 1 shows the layout gave the grid real room.
                    Assert.True(((Control)grid).Height > 1);

                    Assert.Contains(controls.OfType<DevExpress.XtraEditors.TextEdit>(), x => x.Text == "Write the report");
                    // The controller's Save command is not rendered as a plain button on the form.
                    Assert.DoesNotContain(controls.OfType<DevExpress.XtraEditors.SimpleButton>(), x => x.Text == "Save");
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void TheRibbonHoldsTheViewsCommand_AndClickingItRunsTheControllerMethod()
        {
            _ui.Run(() =>
            {
                var model = new TaskModel();
                var controller = new TaskController();
                // UIModelContext pairs the model with this controller instance, whose Saved count
                // is checked at the end.
                var handle = (WindowContainer)UIManager.PrepareWindowAsync(new UIModelContext(model, controller)).Result;
                var form = (Form)((IControl)handle.Window).VisualController.Control;
                form.Show();
                Application.DoEvents();
                try
                {
                    var ribbon = All(form).OfType<DevExpress.XtraBars.Ribbon.RibbonControl>().Single();
                    // A local function, so each call finds the ribbon item again and reads its
                    // current Enabled state.
                    DevExpress.XtraBars.BarItem Save() => ribbon.Items.Cast<DevExpress.XtraBars.BarItem>().Single(x => x.Caption == "Save");
                    Assert.True(Save().Enabled);

                    // Emptying the title makes CanSave false; the assert right after runs without
                    // DoEvents, so Enabled must follow the edit synchronously.
                    All(form).OfType<DevExpress.XtraEditors.TextEdit>().First(x => x.Text == "Write the report").Text = "";
                    Assert.False(Save().Enabled);
                    // The cleared editor is found by its empty text and given a title again, which
                    // enables Save once more.
                    All(form).OfType<DevExpress.XtraEditors.TextEdit>().First(x => x.Text == "").Text = "Report";

                    Save().PerformClick();
                    // The save may finish later, so messages are pumped for up to 100 × 20 ms,
                    // about 2 s, until the controller counts it.
                    for (var i = 0; i < 100 && controller.Saved == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.Equal(1, controller.Saved);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Shared by the list tests; the caller closes the returned form.
        /// </summary>
        private static Form ShowWindow(object model)
        {
            var handle = (WindowContainer)UIManager.PrepareWindowAsync(model).Result;
            var form = (Form)((IControl)handle.Window).VisualController.Control;
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void AHeaderClick_DoesNotSortAListThatAllowsNoSorting()
        {
            _ui.Run(() =>
            {
                var form = ShowWindow(new StepLists());
                try
                {
                    // The platform's grid holds a WinForms DataGridView among its descendants, and
                    // rows and columns are read from that view.
                    var grid = All(All(form).OfType<DevExpress.XtraGrid.GridControl>().Single()).OfType<DataGridView>().Single();
                    var mouseUps = 0;
                    grid.MouseUp += (s, e) => mouseUps++;
                    // A real click on the list's header.
                    var header = grid.RectangleToScreen(grid.GetCellDisplayRectangle(0, -1, false));
                    // An external command moves the real pointer and clicks; the test waits for it
                    // to exit, so this needs a desktop session where that tool runs.
                    System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {header.X + header.Width / 2} {header.Y + header.Height / 2} click 1").WaitForExit();
                    // Polls up to 250 × 20 ms, about 5 s, until a MouseUp proves the click
                    // arrived, then pumps once more before reading the order.
                    for (var i = 0; i < 250 && mouseUps == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Application.DoEvents();
                    // The rows must still be "Two,One", the model's order, with no sort applied.
                    Assert.Equal("Two,One", string.Join(",", Enumerable.Range(0, grid.RowCount).Select(r => grid.Rows[r].Cells[0].FormattedValue)));
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void AHiddenListColumn_IsNotShown()
        {
            _ui.Run(() =>
            {
                var form = ShowWindow(new StepLists());
                try
                {
                    var grid = All(All(form).OfType<DevExpress.XtraGrid.GridControl>().Single()).OfType<DataGridView>().Single();
                    // Only visible columns are compared, so the hidden Preprocessed column must be
                    // absent from the result.
                    Assert.Equal(new[] { "Text" }, grid.Columns.Cast<DataGridViewColumn>().Where(x => x.Visible).Select(x => x.HeaderText));
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void AYesNoMembersEditor_AsTheControlFactoryMakesIt_OpensShowingTheMembersValue_AndAClickChangesIt()
        {
            _ui.Run(() =>
            {
                var model = new Shown();
                var form = new Form();
                form.Show();
                try
                {
                    // As a designer's editor item opens it: made for the member, then placed.
                    var editor = (DevExpress.XtraEditors.CheckEdit)FenraNix.UI.WinForms.WinFormsPlatform.Instance.ControlFactory.CreateControl(model, nameof(Shown.Visible));
                    form.Controls.Add(editor);
                    Application.DoEvents();
                    // The member's initial true shows as Checked once the form has pumped its
                    // messages.
                    Assert.Equal(CheckState.Checked, editor.CheckState);
                    Assert.True(model.Visible);

                    editor.Toggle();
                    // Toggle writes back to the model at once, with no further message pumping.
                    Assert.False(model.Visible);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void RibbonSynchManager_PutsTheMenuButtonsOnARibbonPage()
        {
            _ui.Run(() =>
            {
                var clicked = 0;
                Assert.Equal(0, clicked);
                var ribbon = new FenraNix.UI.DevForms.Controls.Ribbons.DvRibbonControl();
                var menu = new MenuSource();
                // One default section holding a single Save button whose action counts clicks.
                menu.Sections.Add(new MenuSourceSection(UICommandSection.Default, new List<MenuSourceItem> { new MenuSourceButton("Save", null, () => clicked++) }));

                // Built with a null first argument; only the ribbon is needed to receive the menu.
                var synch = new RibbonSynchManager(null, ribbon);
                synch.Synchronize(menu);

                // The menu becomes one page with one group, which holds a single link to the Save
                // item.
                var page = Assert.Single(((IRibbonControl)ribbon).Pages);
                var group = Assert.Single(page.Groups);
                Assert.Single(group.ItemLinks);
                Assert.Single(((IRibbonControl)ribbon).Items, x => x.Caption == "Save");

                // Synchronizing with null removes the pages added before.
                synch.Synchronize(null);
                Assert.Empty(((IRibbonControl)ribbon).Pages);
            });
        }

        [Fact]
        public void ListDateColumns_ShowTheTimeOnlyWhereTheirAttributeAsksForIt()
        {
            _ui.Run(() =>
            {
                var form = ShowWindow(new VisitLists());
                try
                {
                    var grid = All(All(form).OfType<DevExpress.XtraGrid.GridControl>().Single()).OfType<DataGridView>().Single();
                    // Convert.ToString keeps the check from throwing if a formatted value is null.
                    Assert.Contains("14:30", Convert.ToString(grid.Rows[0].Cells[0].FormattedValue));
                    Assert.DoesNotContain("9:15", Convert.ToString(grid.Rows[0].Cells[1].FormattedValue));
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ADictionaryColumnWithAListPerRow_ShowsEachRowsValueFromItsOwnList()
        {
            _ui.Run(() =>
            {
                var form = ShowWindow(new PickLists());
                try
                {
                    var grid = All(All(form).OfType<DevExpress.XtraGrid.GridControl>().Single()).OfType<DataGridView>().Single();
                    // Each row shows the name found in its own list for id 1: "Red", then "Blue".
                    Assert.Equal("Red,Blue", string.Join(",", Enumerable.Range(0, grid.RowCount).Select(r => grid.Rows[r].Cells[0].FormattedValue)));
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void DateEditors_ShowHoursAndMinutesOnlyWithATimePrecision()
        {
            _ui.Run(() =>
            {
                var at = new DateTime(2025, 5, 1, 14, 30, 0);
                // Two editors with the same value that differ only in Precision; each is disposed
                // by its using block.
                using (var minutes = new FenraNix.UI.DevForms.Controls.Editors.DvDateTimeEdit { Precision = UIDateTimeType.DateTimeInMinutes, Value = at })
                using (var date = new FenraNix.UI.DevForms.Controls.Editors.DvDateTimeEdit { Precision = UIDateTimeType.Date, Value = at })
                {
                    Assert.Contains("14:30", minutes.Text);
                    Assert.Equal(UIDateTimeType.DateTimeInMinutes, minutes.Precision);
                    Assert.DoesNotContain("14:30", date.Text);
                    Assert.Equal(UIDateTimeType.Date, date.Precision);
                }
            });
        }

        [Fact]
        public void ATokenEdit_WhoseDisplayMemberIsSetAfterItsSource_ListsEachItemOnce()
        {
            _ui.Run(() =>
            {
                // DataSource is set in the initializer, before DisplayMember, which is the order
                // this test covers.
                using (var tokens = new FenraNix.UI.DevForms.Controls.Editors.DvTokenEdit { DataSource = new List<Note> { new Note { Text = "One" }, new Note { Text = "Two" } } })
                {
                    tokens.DisplayMember = nameof(Note.Text);
                    // Setting DisplayMember afterwards must leave each note as a single token,
                    // with its text as the description.
                    Assert.Equal(new[] { "One", "Two" }, tokens.Properties.Tokens.Select(x => x.Description));
                }
            });
        }

        [Fact]
        public void ATrackBar_OverAWideRange_PutsTheValueAtItsTick()
        {
            _ui.Run(() =>
            {
                // Initializer order is Maximum, Increment, Value. Worked: 20000 / 10 gives 2000
                // ticks as the inner maximum, and 15000 / 10 gives tick 1500.
                using (var bar = new FenraNix.UI.DevForms.Controls.Editors.DvTrackBarEditControl { Maximum = 20000, Increment = 10, Value = 15000 })
                {
                    Assert.Equal(2000, bar.Properties.Maximum);
                    Assert.Equal(1500, ((DevExpress.XtraEditors.TrackBarControl)bar).Value);
                }
            });
        }

        [Fact]
        public void ALineChart_WithOneSeriesPerArgument_BindsAndColoursItsSeries()
        {
            _ui.Run(() =>
            {
                // SeriesMember and ArgumentMember are both Name, so each distinct name gets its
                // own series.
                using (var chart = new FenraNix.UI.DevForms.Controls.Charts.DvChartControl { ViewType = UIChartViewType.Line, SeriesMember = nameof(Sale.Name), ArgumentMember = nameof(Sale.Name), ValueMember = nameof(Sale.Amount) })
                {
                    // Two sales with distinct names yield two series; DoEvents lets the binding
                    // run before the check.
                    chart.DataSource = new List<Sale> { new Sale { Name = "B", Amount = 2 }, new Sale { Name = "A", Amount = 1 } };
                    Application.DoEvents();

                    Assert.Equal(2, chart.Series.Count);
                    // Every series view must have been given a colour, not left empty.
                    Assert.All(chart.Series.Cast<DevExpress.XtraCharts.Series>(), x => Assert.False(x.View.Color.IsEmpty));
                }
            });
        }

        [Fact]
        public void ACancelledPageChange_LeavesTheTabsLayingOut()
        {
            _ui.Run(() =>
            {
                var form = new Form();
                var tabs = (ITabbedControl)FenraNix.UI.WinForms.WinFormsPlatform.Instance.ControlFactory.CreateTabbedControl();
                var control = (DevExpress.XtraTab.XtraTabControl)tabs;
                control.Size = new System.Drawing.Size(300, 200);
                form.Controls.Add(control);
                form.Show();
                try
                {
                    // Two pages are added, and the first one is active.
                    tabs.Pages.Add(tabs.CreatePage());
                    tabs.Pages.Add(tabs.CreatePage());
                    // This handler cancels every page change from now on.
                    control.SelectedPageChanging += (s, e) => e.Cancel = true;
                    tabs.ActivePage = tabs.Pages[1];
                    // The switch to the second page is refused, so the first stays active.
                    Assert.Same(tabs.Pages[0], tabs.ActivePage);

                    control.Size = new System.Drawing.Size(400, 300);
                    // After the refusal, resizing must still lay out the page: its width follows
                    // the control's new width of 400.
                    Assert.Equal(400, control.TabPages[0].Width);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ARecentViewPanel_ReadsTheTabItemsItHolds()
        {
            _ui.Run(() =>
            {
                using (var recent = (DevExpress.XtraBars.Ribbon.RecentItemControl)FenraNix.UI.WinForms.WinFormsPlatform.Instance.ControlFactory.CreateRecentViewControl())
                {
                    // A tab put in the toolkit panel, and one the control made.
                    recent.MainPanel.Items.Add(new DevExpress.XtraBars.Ribbon.RecentTabItem());
                    // The panel is read through the platform interface; its Items list is not on
                    // that interface, so reflection fetches it.
                    var panel = ((IRecentViewControl)recent).MainPanel;
                    var items = (IList<IRecentViewItemBase>)panel.GetType().GetProperty("Items").GetValue(panel);
                    // CreateTabItem is invoked by reflection, and the tab item it returns is added
                    // beside the one placed in the toolkit panel.
                    items.Add((IRecentViewItemBase)recent.GetType().GetMethod("CreateTabItem").Invoke(recent, null));
                    // Both the toolkit's tab item and the control's own must be read as tab items.
                    Assert.Equal(2, items.OfType<IRecentViewTabItem>().Count());
                }
            });
        }

        [Fact]
        public void AButtonWithTextAndIcon_CentresTheIconWhileItShowsTheIconOnly()
        {
            _ui.Run(() =>
            {
                // With caption and icon the image starts at MiddleLeft; IconOnly centres it, and
                // clearing IconOnly moves it back to the left.
                using (var button = new FenraNix.UI.DevForms.Controls.Common.DvCheckButtonControl { Size = new System.Drawing.Size(80, 23), Caption = "Bold", Icon = new System.Drawing.Bitmap(16, 16) })
                {
                    Assert.Equal(DevExpress.XtraEditors.ImageLocation.MiddleLeft, button.ImageLocation);
                    button.IconOnly = true;
                    Assert.Equal(DevExpress.XtraEditors.ImageLocation.MiddleCenter, button.ImageLocation);
                    button.IconOnly = false;
                    Assert.Equal(DevExpress.XtraEditors.ImageLocation.MiddleLeft, button.ImageLocation);
                }
                // The plain button must centre its image the same way when IconOnly is set.
                using (var button = new FenraNix.UI.DevForms.Controls.Common.DvButtonControl { Size = new System.Drawing.Size(80, 23), Caption = "Bold", Icon = new System.Drawing.Bitmap(16, 16) })
                {
                    button.IconOnly = true;
                    Assert.Equal(DevExpress.XtraEditors.ImageLocation.MiddleCenter, button.ImageLocation);
                }
            });
        }

        [Fact]
        public void AnAccordionThatAllowsReorder_TakesAPressAndMovesAGroupDroppedOnAnother()
        {
            _ui.Run(() =>
            {
                var nav = FenraNix.UI.WinForms.WinFormsPlatform.Instance.ControlFactory.CreateNavBarControl();
                var control = (DevExpress.XtraBars.Navigation.AccordionControl)nav;
                var form = new Form { Size = new System.Drawing.Size(300, 400) };
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                try
                {
                    foreach (var caption in new[] { "A", "B", "C" })
                    {
                        var group = nav.CreateGroup();
                        group.Caption = caption;
                        nav.Groups.Add(group);
                    }
                    // AllowReorder is set by reflection; setting it must also turn on AllowDrop.
                    control.GetType().GetProperty("AllowReorder").SetValue(control, true);
                    Assert.True(control.AllowDrop);
                    Application.DoEvents();
                    // Raise calls the protected Control handlers directly, so no real input or
                    // pointer is needed.
                    void Raise(string name, EventArgs e) => typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { e });

                    // Group headers appear as Button controls inside the accordion, and C's header
                    // is found by its text.
                    var c = All(control).OfType<Button>().Single(x => x.Text == "C");
                    var screen = c.PointToScreen(new System.Drawing.Point(c.Width / 2, c.Height / 2));
                    // Mouse events take client coordinates, while drag events below take screen
                    // coordinates, so both forms are kept.
                    var local = control.PointToClient(screen);
                    Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, local.X, local.Y, 0));
                    Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, local.X, local.Y, 0));

                    // The drag data carries Elements[0], the first group, and points at the middle
                    // of C's header.
                    var over = new DragEventArgs(new DataObject(control.Elements[0]), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
                    Raise("OnDragOver", over);
                    // A Move effect means the drag over C was accepted.
                    Assert.Equal(DragDropEffects.Move, over.Effect);
                    Raise("OnDragDrop", new DragEventArgs(new DataObject(control.Elements[0]), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move));
                    // The dragged first group, A, now follows C, giving B, C, A.
                    Assert.Equal(new[] { "B", "C", "A" }, nav.Groups.Select(x => x.Caption));
                }
                finally
                {
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Runs on the test thread without the fixture, since the adapter creates no controls.
        /// </summary>
        [Fact]
        public void DataSourceAdapter_ReadsItemsAndFindsTheirRows()
        {
            var notes = new List<Note> { new Note { Text = "a" }, new Note { Text = "b" } };
            var adapter = new DataSourceAdapter(notes);
            adapter.InitializeAsync().Wait();

            Assert.Equal(2, adapter.RowCount);
            Assert.Same(notes[1], adapter.GetItem(1));
            // An index one past the end gives null rather than throwing.
            Assert.Null(adapter.GetItem(2));
            // FindRowHandle locates the second note at row index 1.
            Assert.Equal(1, adapter.AdapterContext.FindRowHandle(notes[1], null).Index);
            // An item that is not in the list gives no row handle.
            Assert.Null(adapter.AdapterContext.FindRowHandle(new Note(), null));
            // Looking up a set holding the first note returns a single handle at index 0.
            Assert.Equal(new[] { 0 }, adapter.AdapterContext.FindRowHandles(new HashSet<object> { notes[0] }, null, true).Select(x => x.Index));
            Assert.False(adapter.IsAsync);
        }
    }
}
