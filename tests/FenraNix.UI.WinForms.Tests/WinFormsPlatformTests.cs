/*
 * Drives the WinForms platform end to end from plain view models, whose layout, window, command,
 * refresh and binding annotations UIManager turns into forms. Every test runs through a shared
 * StaThread fixture, which initializes the platform once and executes each test body on the same
 * STA thread. Most tests show a window, then find the generated controls by walking the form's
 * control tree. They then click, type, focus or resize, and check the editors, the command bar or
 * counters on the model and controller. Commands and refreshes run asynchronously, so those tests
 * pump messages with Application.DoEvents in bounded wait loops. The last tests build single
 * editors and layout controls directly and check one behaviour each.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Windows;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Common;
using FenraNix.UI.WinForms.Controls.Editors;
using FenraNix.UI.WinForms.Controls.Lists;
using Xunit;

namespace FenraNix.UI.WinForms.Tests
{
    public class Item
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Paired with Order by its UIController attribute; Save shows up as the form's "Save" button,
    /// and the counter lets a test see that a click ran it.
    /// </summary>
    public class OrderController
    {
        public int Saved;
        public void Save(Order order) => Saved++;
    }

    /// <summary>
    /// Supplied instead of OrderController through UIModelContext. When Name is empty, CanSave
    /// reports a false absolute status, and the command bar test expects Save to drop out of the
    /// bar.
    /// </summary>
    public class NotesController
    {
        public int Added, Saved;
        public void AddNote(Order order) => Added++;
        public void Save(Order order) => Saved++;
        public IUICommandStatus CanSave(Order order) => UICommandStatus.CreateAbsolute(!string.IsNullOrEmpty(order.Name));
    }

    /// <summary>
    /// Each UILayout gives a row and column, and Items spans both columns. The first test expects
    /// one text, date, numeric, check and grid editor from these members, plus a Save button from
    /// the controller.
    /// </summary>
    [UIController(typeof(OrderController)), UIWindow(UIWindowType.Dialog)]
    public class Order
    {
        [UILayout(0, 0)] public string Name { get; set; } = "First";
        [UILayout(0, 1), UIDateTime(UIDateTimeType.Date)] public DateTime Due { get; set; } = DateTime.Today;
        [UILayout(1, 0)] public decimal Amount { get; set; } = 2;
        [UILayout(1, 1)] public bool Paid { get; set; }
        [UILayout(2, 0, ColumnSpan = 2)] public List<Item> Items { get; } = new List<Item> { new Item { Text = "One" } };
    }

    /// <summary>
    /// Count is expected to get a numeric editor with a "Count" label, and Items a grid with one
    /// column and two rows.
    /// </summary>
    public class Stock
    {
        [UILayout(0, 0)] public int Count { get; set; } = 7;
        [UILayout(1, 0)] public List<Item> Items { get; } = new List<Item> { new Item { Text = "One" }, new Item { Text = "Two" } };
    }

    public class NotesSaver
    {
        /// <summary>
        /// Starts at -1 so a test can tell "not saved yet" from a save of an empty list; Save
        /// records the item count at that moment.
        /// </summary>
        public int Saved = -1;
        public void Save(Notes notes) => Saved = notes.Items.Count;
    }

    public class Notes
    {
        /// <summary>
        /// The new-row test expects the notes typed into the grid to be appended to this collection
        /// after the two starting items.
        /// </summary>
        [UILayout(0, 0)] public System.Collections.ObjectModel.ObservableCollection<Item> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<Item> { new Item { Text = "One" }, new Item { Text = "Two" } };
    }

    [UIWindow(UIWindowType.Form)]
    public class Chooser
    {
        public bool Stay;
        /// <summary>
        /// Throwing OperationCanceledException is the cancelled case, in which the form must stay
        /// open; returning normally lets the form close.
        /// </summary>
        public void Choose() { if (Stay) throw new OperationCanceledException(); }
        public bool CanChoose() => true;
    }

    /// <summary>
    /// OnRefresh and OnClosed are named by the attributes. OnRefresh records its calling thread so
    /// a test can check that refreshes run on the UI thread.
    /// </summary>
    [UIAutoRefresh(Interval = 20, OnRefresh = nameof(OnRefresh))]
    [UIWindowEvents(OnClosed = nameof(OnClosed))]
    public class Meter
    {
        public int Ticks, Closed;
        public Thread RefreshThread;
        [UILayout(0, 0)] public string Text => Ticks.ToString();
        public void OnRefresh() { Ticks++; RefreshThread = Thread.CurrentThread; }
        public void OnClosed() => Closed++;
    }

    public class Search
    {
        public int Focused;
        /// <summary>
        /// The binding ties the Text editor's GotFocus event to OnTextGotFocus; the test expects no
        /// button for that command.
        /// </summary>
        [UILayout(0, 0), UIControlCommandBinding("GotFocus", nameof(OnTextGotFocus))] public string Text { get; set; }
        [UILayout(1, 0)] public string Other { get; set; }
        [UICommand] public void OnTextGotFocus() => Focused++;
    }

    /// <summary>
    /// Runs the tests on one STA thread, where the platform and its app context live.
    /// </summary>
    public sealed class StaThread : IDisposable
    {
        /// <summary>
        /// Work queue consumed by the single STA thread in the order it was added.
        /// </summary>
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public StaThread()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends after CompleteAdding
            // once the queued work is drained, which lets the thread finish.
            _thread = new Thread(() =>
            {
                foreach (var action in _work.GetConsumingEnumerable())
                    action();
            });
            // WinForms controls must be used from an STA thread, and every window and control in
            // these tests is created here.
            _thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive if the loop is still
            // waiting.
            _thread.IsBackground = true;
            _thread.Start();
            // Platform initialization happens on the same thread as all later tests, and Run waits
            // for it to finish before the constructor returns.
            Run(() => WinFormsPlatform.Initialize());
        }

        /// <summary>
        /// Blocks the caller until the action has run on the STA thread. Any exception, including a
        /// failed assertion, is rethrown with the original as its inner exception, so the calling
        /// test fails.
        /// </summary>
        public void Run(Action action)
        {
            // Written on the STA thread and read here after done.Wait returns, which happens only
            // after the finally has run.
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("Failed on the UI thread", error);
        }

        /// <summary>
        /// Stops accepting work so the consuming loop, and with it the thread, ends.
        /// </summary>
        public void Dispose() => _work.CompleteAdding();
    }

    /// <summary>
    /// As a class fixture, one StaThread is created for all tests in this class and disposed after
    /// them, so the tests share the same UI thread and platform state.
    /// </summary>
    public class WinFormsPlatformTests : IClassFixture<StaThread>
    {
        private readonly StaThread _ui;

        public WinFormsPlatformTests(StaThread ui)
        {
            _ui = ui;
        }

        /// <summary>
        /// Result waits for the prepared window. The casts reach the Form behind the window
        /// container, and DoEvents lets it process its pending show and layout messages.
        /// </summary>
        private static Form Show(object viewModel)
        {
            var handle = (WindowContainer)UIManager.PrepareWindowAsync(viewModel).Result;
            var form = (Form)((IControl)handle.Window).VisualController.Control;
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Depth-first list of the descendants of root, each control before its children; root
        /// itself is not included.
        /// </summary>
        private static IEnumerable<Control> All(Control root)
            => root.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void ShownWindow_HoldsTheControlsItsAnnotationsAskFor()
        {
            _ui.Run(() =>
            {
                var form = Show(new Order());
                try
                {
                    Assert.True(form.Visible);
                    var controls = All(form).ToList();
                    Assert.Equal("First", Assert.Single(controls.OfType<TextEditControl>()).Text);
                    Assert.Single(controls.OfType<DateTimeEditControl>());
                    Assert.Equal(2m, Assert.Single(controls.OfType<NumericEditControl>()).Value);
                    // A check box carries its member's caption (it has no label).
                    Assert.Equal("Paid", Assert.Single(controls.OfType<CheckEditControl>()).Text);
                    // The Items list is bound to the grid as its data source.
                    Assert.NotNull(Assert.Single(controls.OfType<GridControl>()).DataSource);
                    // The button comes from OrderController.Save, which the Order model names
                    // through its UIController attribute.
                    Assert.Contains(controls.OfType<ButtonControl>(), x => x.Caption == "Save");
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ClickingACommandButton_RunsItsControllerMethod()
        {
            _ui.Run(() =>
            {
                var order = new Order();
                var controller = new OrderController();
                // UIModelContext pairs the model with a controller instance, so the Save command
                // runs on this controller.
                var form = Show(new UIModelContext(order, controller));
                try
                {
                    var save = All(form).OfType<ButtonControl>().Single(x => x.Caption == "Save");
                    save.PerformClick();
                    // The command runs asynchronously; the UI thread processes its posted work.
                    for (var i = 0; i < 100 && controller.Saved == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    // The loop allows up to 100 × 20 ms, about two seconds, for the command to
                    // run.
                    Assert.Equal(1, controller.Saved);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void Form_ClosesWhenACommandEnds_NotWhenItIsCancelled()
        {
            _ui.Run(() =>
            {
                var chooser = new Chooser { Stay = true };
                var form = Show(chooser);
                var choose = All(form).OfType<ButtonControl>().Single(x => x.Caption == "Choose");
                // With Stay set, Choose throws OperationCanceledException; ten DoEvents passes let
                // the command finish before the form is checked.
                choose.PerformClick();
                for (var i = 0; i < 10; i++)
                    Application.DoEvents();
                Assert.True(form.Visible);
                chooser.Stay = false;
                // This time Choose returns normally, and the loop waits up to about two seconds
                // for the form to hide.
                choose.PerformClick();
                for (var i = 0; i < 100 && form.Visible; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.False(form.Visible);
            });
        }

        [Fact]
        public void CommandBar_ButtonsRunTheirOwnCommandOnce_AndTheFirstThatDoNotFitWaitBehindFunctions()
        {
            _ui.Run(() =>
            {
                var order = new Order();
                var controller = new NotesController();
                var form = Show(new UIModelContext(order, controller));
                // Pumps messages for about 200 ms so commands, status checks and relayout can
                // finish.
                void Wait()
                {
                    for (var i = 0; i < 10; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                }
                // Only buttons that have a Parent count, since the bar lets go of the ones it no
                // longer places. Sorting keeps the string independent of layout order.
                string Bar() => string.Join(",", All(form).OfType<ButtonControl>().Where(x => x.Parent != null).Select(x => x.Caption).OrderBy(x => x));
                try
                {
                    Assert.Equal("AddNote,Save", Bar());
                    // Save hidden and back: the bar's buttons are given other commands.
                    var name = All(form).OfType<TextEditControl>().Single();
                    // An empty Name makes CanSave report false, so Save leaves the bar; setting a
                    // name again brings it back.
                    name.Text = "";
                    Wait();
                    Assert.Equal("AddNote", Bar());
                    name.Text = "Second";
                    Wait();
                    // The list is copied first because a click can change the control tree being
                    // enumerated.
                    foreach (var button in All(form).OfType<ButtonControl>().Where(x => x.Parent != null).ToList())
                        button.PerformClick();
                    Wait();
                    // Each command ran exactly once, although the bar's buttons were given other
                    // commands while Save left and came back.
                    Assert.Equal((1, 1), (controller.Added, controller.Saved));

                    // The bar lays buttons out from the last: narrowed, AddNote waits behind
                    // Functions; widened again, it is a button.
                    form.Width = 240;
                    Wait();
                    // At width 240 only Save fits, and AddNote is reached through a Functions
                    // button instead.
                    Assert.Equal("Functions,Save", Bar());
                    form.Width = 600;
                    Wait();
                    Assert.Equal("AddNote,Save", Bar());
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void MembersControlEvent_RunsTheMethodItsBindingNames_WhichIsNoButton()
        {
            _ui.Run(() =>
            {
                var search = new Search();
                var form = Show(search);
                try
                {
                    // A method named only by a control binding gets no command button.
                    Assert.DoesNotContain(All(form).OfType<ButtonControl>(), x => x.Caption == nameof(Search.OnTextGotFocus));
                    // The focus moved from the other editor to the text's runs it once.
                    All(form).OfType<TextEditControl>().Last().Focus();
                    Application.DoEvents();
                    // Read after focus has gone to the other editor, so only the next focus change
                    // is counted.
                    var focused = search.Focused;
                    Assert.True(All(form).OfType<TextEditControl>().First().Focus());
                    Application.DoEvents();
                    Assert.Equal(focused + 1, search.Focused);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ShownWindow_LabelsEditorsAndShowsListRowsByColumn()
        {
            _ui.Run(() =>
            {
                var stock = new Stock();
                var form = Show(stock);
                try
                {
                    var controls = All(form).ToList();
                    // The editor's label is a SimpleLink carrying the member's name.
                    Assert.Contains(controls.OfType<SimpleLink>(), x => x.Text == "Count");
                    var count = Assert.Single(controls.OfType<NumericEditControl>());
                    Assert.Equal(7m, count.Value);
                    // Setting the editor's value writes through to the model before the next line
                    // reads it.
                    count.Value = 9;
                    Assert.Equal(9, stock.Count);

                    var grid = Assert.Single(controls.OfType<GridControl>()).View;
                    // One column, from Item's only property, Text.
                    Assert.Equal("Text", Assert.Single(grid.Columns.Cast<DataGridViewColumn>()).HeaderText);
                    Assert.Equal(2, grid.RowCount);
                    Assert.Equal("Two", grid.Rows[1].Cells[0].Value);
                }
                finally
                {
                    form.Close();
                }
            });
        }
    
        [Fact]
        public void NotesTypedIntoTheGridsNewRow_AreSavedAfterTheOthers_AndNoBlankOnes()
        {
            _ui.Run(() =>
            {
                var notes = new Notes();
                var saver = new NotesSaver();
                // The window is prepared here and not through Show, because this test shows it
                // modally with ShowDialog.
                var handle = (WindowContainer)UIManager.PrepareWindowAsync(new UIModelContext(notes, saver)).Result;
                var form = (Form)((IControl)handle.Window).VisualController.Control;
                var grid = Assert.Single(All(form).OfType<GridControl>()).View;
                Exception error = null;
                // Real input while the window runs modally, as the example shows it: a click into
                // the empty new row, a note typed and Enter, another note and Enter, then Save.
                form.Shown += (s, e) => new Thread(() =>
                {
                    // The grid and form belong to the UI thread, so every read from this worker
                    // thread is marshalled there with Invoke.
                    T Read<T>(Func<T> read) => (T)form.Invoke(read);
                    // Sends real input with the external xdotool command, then polls up to 250 ×
                    // 20 ms, about five seconds, until done reports that the UI reacted.
                    void Input(string arguments, Func<bool> done)
                    {
                        System.Diagnostics.Process.Start("xdotool", arguments).WaitForExit();
                        for (var i = 0; i < 250 && !Read(done); i++)
                            Thread.Sleep(20);
                    }
                    // Moves the pointer to the centre of the screen rectangle and clicks there.
                    void Click(System.Drawing.Rectangle r, Func<bool> done) => Input($"mousemove --sync {r.X + r.Width / 2} {r.Y + r.Height / 2} click 1", done);
                    try
                    {
                        var row = Read(() => grid.NewRowIndex);
                        // The click counts as done once the current cell is in the new row.
                        Click(Read(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(0, row, false))), () => grid.CurrentCell?.RowIndex == row);
                        foreach (var text in new[] { "Three", "Four" })
                        {
                            Input("type " + text, () => grid.EditingControl?.Text == text);
                            // Enter commits the edit; the step is done when the cell has left edit
                            // mode.
                            Input("key Return", () => !grid.IsCurrentCellInEditMode);
                        }
                        var save = Read(() => All(form).OfType<ButtonControl>().Single(x => x.Caption == "Save"));
                        // Saved stays at -1 until the save command runs.
                        Click(Read(() => save.RectangleToScreen(save.ClientRectangle)), () => saver.Saved >= 0);
                    }
                    catch (Exception ex) { error = ex; }
                    finally { form.BeginInvoke(new Action(form.Close)); }
                }).Start();
                form.ShowDialog();
                Assert.Null(error);
                // The two starting notes plus the two typed ones make 4, so the grid's blank new
                // row was not saved.
                Assert.Equal(4, saver.Saved);
                Assert.Equal("One,Two,Three,Four", string.Join(",", notes.Items.Select(x => x.Text)));
            });
        }

        [Fact]
        public void AutoRefresh_RunsOnTheUIThreadAndClosingTheWindowStopsItAndCallsOnClosed()
        {
            _ui.Run(() =>
            {
                var monitor = new Meter();
                var form = Show(monitor);
                // Waits up to about two seconds for at least three refreshes.
                for (var i = 0; i < 100 && monitor.Ticks < 3; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(monitor.Ticks >= 3);
                Assert.Same(Thread.CurrentThread, monitor.RefreshThread);
                // The displayed text follows the model's Ticks after the refreshes.
                Assert.Equal(monitor.Text, Assert.Single(All(form).OfType<TextEditControl>()).Text);

                // Closed as by its close button: the view closes it and drops its view.
                form.Close();
                Application.DoEvents();
                Assert.False(form.Visible);
                Assert.Equal(1, monitor.Closed);
                // Ticks are sampled, then messages are pumped for about 200 ms; the count must not
                // change once the window has closed.
                var ticks = monitor.Ticks;
                for (var i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Equal(ticks, monitor.Ticks);
            });
        }

        [Fact]
        public void Run_ReturnsOnceTheTaskOfItsActionHasFinished()
        {
            _ui.Run(() =>
            {
                // Ends a loop that Run leaves running, so that the test fails instead of hanging.
                var stuck = new System.Windows.Forms.Timer { Interval = 5000, Enabled = true };
                stuck.Tick += (s, e) => { stuck.Stop(); Application.ExitThread(); };
                WinFormsPlatform.Run(() =>
                {
                    // Shown modally, as the examples' windows are, and closed once it shows.
                    var chooser = new Chooser();
                    // The close is posted, so it runs after ShowWindowAsync has begun showing the
                    // window; the window closes, its task ends and Run can return.
                    UIManager.Post(() => UIManager.CloseWindow(chooser));
                    return UIManager.ShowWindowAsync(chooser);
                });
                // A still-enabled timer means it never fired, so Run returned within the 5000
                // interval without the forced exit.
                Assert.True(stuck.Enabled);
                stuck.Dispose();
            });
        }

        /// <summary>
        /// Exposes the protected OnPreviewKeyDown so the test can send Enter without real keyboard
        /// input.
        /// </summary>
        private class Calculator : NumericEditControl
        {
            public void PressEnter() => OnPreviewKeyDown(new PreviewKeyDownEventArgs(Keys.Return));
        }

        [Fact]
        public void NumericEditor_CalculatesTypedExpressions_WithTrailingSpaceAndAPointForDecimals()
        {
            _ui.Run(() =>
            {
                var culture = Thread.CurrentThread.CurrentCulture;
                // en-US makes "." the decimal separator. The old culture is restored because later
                // tests share this thread.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                try
                {
                    using (var editor = new Calculator())
                    {
                        // "2*3 " evaluates to 6 despite the trailing space, and "1.5*2" evaluates
                        // to 3.
                        editor.Text = "2*3 ";
                        editor.PressEnter();
                        Assert.Equal(6m, editor.Value);

                        editor.Text = "1.5*2";
                        editor.PressEnter();
                        Assert.Equal(3m, editor.Value);
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            });
        }

        [Fact]
        public void CommandBar_ButtonsItDropsOnAResize_AreDisposed()
        {
            _ui.Run(() =>
            {
                var form = Show(new UIModelContext(new Order(), new NotesController()));
                void Resize(int width)
                {
                    form.Width = width;
                    for (var i = 0; i < 10; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                }
                try
                {
                    // Taken before narrowing, so the test still holds the instance after the bar
                    // replaces it.
                    var addNote = All(form).OfType<ButtonControl>().Single(x => x.Caption == "AddNote");
                    Resize(240);
                    Assert.True(addNote.IsDisposed);
                    var functions = All(form).OfType<ButtonControl>().Single(x => x.Caption == "Functions");
                    Resize(600);
                    // Widening brings AddNote back as a button, and the Functions button it had
                    // been hiding behind must be disposed.
                    Assert.True(functions.IsDisposed);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Minimal lookup that returns the value it is given and no search model.
        /// </summary>
        private class Lookup : FenraNix.UI.Controls.Editors.IItemLookup
        {
            public System.Threading.Tasks.Task<object> LookupAsync(object value) => System.Threading.Tasks.Task.FromResult(value);
            public object GetSearchModel() => null;
            public object GetSearchModelResult(object searchModel) => null;
        }

        [Fact]
        public void Editors_TakeNullThroughTheEditInterface_AndANumericOneAllowingNullShowsItEmpty()
        {
            _ui.Run(() =>
            {
                // A null through the edit interface sets the date and time editors to their
                // Minimum.
                var date = new DateTimeEditControl();
                ((FenraNix.UI.Controls.Editors.IEditControl)date).Value = null;
                Assert.Equal(date.Minimum, date.Value);
                var time = new TimeSpanEditControl();
                ((FenraNix.UI.Controls.Editors.IEditControl)time).Value = null;
                Assert.Equal(time.Minimum, time.Value);

                // With AllowNull, a null value stays null and the editor shows empty text.
                var number = new NumericEditControl { AllowNull = true, Value = 5 };
                ((FenraNix.UI.Controls.Editors.IEditControl)number).Value = null;
                Assert.Null(number.Value);
                Assert.Equal("", number.Text);
            });
        }

        [Fact]
        public void TimeSpanEditor_KeepsItsWidth_WhenItsFontChanges()
        {
            _ui.Run(() =>
            {
                var time = new TimeSpanEditControl { Width = 200 };
                // Assigning a larger font must not resize the editor away from its width of 200.
                time.Font = new System.Drawing.Font("Verdana", 16f);
                Assert.Equal(200, time.Width);
            });
        }

        [Fact]
        public void LookupEditor_StaysReadOnly_WhenItsLookupIsGiven()
        {
            _ui.Run(() =>
            {
                var lookup = new LookupEditControl { ReadOnly = true };
                // Assigning a lookup must not clear an earlier ReadOnly setting.
                lookup.ItemLookup = new Lookup();
                Assert.True(lookup.ReadOnly);
            });
        }

        [Fact]
        public void ButtonsLayout_StartsAWrappedRowBelowTheFirst_WhateverItsChildsHeight()
        {
            _ui.Run(() =>
            {
                var layout = new FenraNix.UI.WinForms.Controls.Layouts.ButtonsLayoutControl { Width = 100 };
                layout.Controls.Add(new Button { Text = "a", AutoSize = true });
                // The test expects this taller, large-font button to wrap onto a second row; that
                // row must start exactly at the first button's bottom.
                layout.Controls.Add(new Button { Text = "b", AutoSize = true, Font = new System.Drawing.Font("Verdana", 20f) });
                layout.PerformLayout();
                Assert.Equal(layout.Controls[0].Bottom, layout.Controls[1].Top);
            });
        }

        [Fact]
        public void SwitchContent_ListsEveryChild_AndARemovedOneLeavesItsControls()
        {
            _ui.Run(() =>
            {
                var content = new FenraNix.UI.WinForms.Controls.Layouts.SwitchContentControl();
                var first = new Panel();
                var second = new Panel();
                content.InsertChild(first, true);
                content.InsertChild(second, false);
                // GetChildren lists the children in the order they were inserted.
                Assert.Equal(new object[] { first, second }, content.GetChildren().Cast<object>());
                content.RemoveChild(first);
                // Removing a child detaches it from the content control.
                Assert.Null(first.Parent);
            });
        }

        [Fact]
        public void Grid_FocusedRowHandleSetToAnotherRow_FocusesThatRowsItem()
        {
            _ui.Run(() =>
            {
                var stock = new Stock();
                var form = Show(stock);
                try
                {
                    var grid = Assert.Single(All(form).OfType<GridControl>());
                    // Row handle 1 is the second row, so the focused item must be the model's
                    // second Item, "Two".
                    grid.FocusedRowHandle = 1;
                    Assert.Equal(1, grid.FocusedRowHandle);
                    Assert.Same(stock.Items[1], grid.FocusedItem);
                }
                finally
                {
                    form.Close();
                }
            });
        }
    }
}
