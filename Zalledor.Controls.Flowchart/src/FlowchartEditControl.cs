/*
 * Wraps a FlowchartControl in an editor with a toolbar for saving, printing, help, undo, redo,
 * deleting, and creating elements from a menu definition. Undo and redo use two stacks of cloned
 * data snapshots, filled by the container's DataInitalized and DataChanged events. While a
 * snapshot is being assigned back, m_lockHistory makes those handlers ignore the events. Saving
 * goes through an optional IFlowchartSaver: it checks the data, saves it, and the data it returns
 * replaces the container's. Element buttons and the trailing connection button appear only after
 * InitalizeElementMenu is called.
 */
using Zalledor.Controls.Flowchart.Elements;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Forms;
using Zalledor.UI.Forms.CommonDialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static Zalledor.Forms.Flowchart.Resources.Icons;

namespace Zalledor.Controls.Flowchart
{
    public partial class FlowchartEditControl : UserControl
    {
        /// <summary>
        /// The top entry is the snapshot of the current state and the bottom entry is the state at
        /// initialization, so undo needs at least two entries.
        /// </summary>
        private Stack<IFlowchartData> m_history = new Stack<IFlowchartData>();
        /// <summary>
        /// Holds the states that were undone, most recent on top; any newly recorded change clears
        /// it.
        /// </summary>
        private Stack<IFlowchartData> m_future = new Stack<IFlowchartData>();
        /// <summary>
        /// Set only while undo or redo assigns Data, so change events raised by that assignment
        /// don't push snapshots or clear the redo stack.
        /// </summary>
        private bool m_lockHistory;

        #region Properties

        public FlowchartControl FlowchartControl => FCB_FlowChart;
        public FlowchartContainer FlowchartContainer => FCB_FlowChart.Container;
        public IFlowchartSaver FlowchartSaver { get; set; }
        /// <summary>
        /// Becomes true on each recorded change and is reset to false only when the container
        /// reports fresh data.
        /// </summary>
        public bool DataChanged { get; private set; }

        public float Zoom
        {
            get => this.FlowchartContainer.Zoom;
            set => this.FlowchartContainer.Zoom = value;
        }

        #endregion

        #region Construcotr

        public FlowchartEditControl()
        {
            this.InitializeComponent();

            this.FlowchartContainer.DataChanged += this.Flowchart_DataChanged;
            this.FlowchartContainer.DataInitalized += this.FlowchartContainer_DataInitalized;

            // The prefixed ampersand makes the first letter an Alt mnemonic for save and print.
            this.TSB_Save.Text = "&" + Names.Save;
            this.TSB_Print.Text = "&" + Names.Print;
            this.TSB_Help.Text = Names.Help;
            this.TSB_Undo.Text = Names.Undo;
            this.TSB_Redo.Text = Names.Redo;
            this.TSB_Delete.Text = Names.Delete;
        }

        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.RefreshButtons();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Returns false when no saver is set, when Check reports a problem that is not a warning,
        /// or when checking or saving throws; warnings are shown and saving goes on.
        /// </summary>
        public bool Save()
        {
            if (this.FlowchartSaver is null) return false;

            try
            {
                var r = this.FlowchartSaver.Check(this.FlowchartContainer.Data);
                if (r != null)
                {
                    AllarenUIManager.ShowMessage(this, FenraNix.UI.Components.DataStateType.Warning, r.Message);
                    if (!r.IsWarning) return false;
                }

                var d = this.FlowchartSaver.Save(this.FlowchartContainer.Data);
                // The saver's result replaces the displayed data, so any changes made by saving
                // become visible.
                this.FlowchartContainer.Data = d;
            }
            catch (Exception ex)
            {
                AllarenUIManager.ShowException(this, ex);
                return false;
            }

            return true;
        }

        public void InitalizeElementMenu(FlowchartEditorMenuDefinition collection)
        {
            // Top-level items go straight onto the toolbar, after the designer's fixed buttons;
            // the connection button is appended last.
            this.AddToolItems(collection, null);

            var tsb = new ToolStripButton
            {
                Text = Names.Connection,
                Image = icon_connection,
            };
            tsb.Click += this.TSB_Connection_Click;
            this.TS_Tools.Items.Add(tsb);
        }
        private void AddToolItems(FlowchartEditorMenuDefinition collection, ToolStripDropDownButton parent)
        {
            foreach (var item in collection.Items)
                this.AddToolItems(item, parent, -1);
        }
        /// <summary>
        /// Recursive: a group becomes a drop-down whose children are added through the same method.
        /// An index of -1 appends the item, and any other value inserts it at that position in the
        /// toolbar or in the parent's drop-down.
        /// </summary>
        private void AddToolItems(FlowchartEditorMenuDefinition.ItemBase si, ToolStripDropDownButton parent, int index)
        {
            ToolStripItem btn = null;
            if (si is FlowchartEditorMenuDefinition.Group cp)
            {
                var tsb = new ToolStripDropDownButton
                {
                    Size = new Size(200, 22),
                    DisplayStyle = ToolStripItemDisplayStyle.ImageAndText
                };
                this.InitalizeToolButton(cp, tsb);
                this.AddToolItems(cp, tsb);

                // A group that produced no child items is not added at all.
                if (tsb.DropDownItems.Count > 0)
                    btn = tsb;

                foreach (var item in tsb.DropDownItems.OfType<ToolStripItem>())
                {
                    // Each child is sized to its text width plus 5 pixels, capped at 400. A text
                    // measuring 120 gets 125; one measuring 600 gets 400.
                    var w = TextRenderer.MeasureText(item.Text, item.Font).Width + 5;
                    item.Size = new Size(Math.Min(w, 400), 22);
                }
            }
            else
            {
                var tsb = new ToolStripButton();
                this.InitalizeToolButton(si, tsb);

                btn = tsb;
            }

            if (btn != null)
            {
                if (parent is null)
                    if (index == -1)
                        this.TS_Tools.Items.Add(btn);
                    else
                        this.TS_Tools.Items.Insert(index, btn);
                else
                    if (index == -1)
                    parent.DropDownItems.Add(btn);
                else
                    parent.DropDownItems.Insert(index, btn);
            }
        }
        /// <summary>
        /// The icon comes from the item if set. Otherwise a plain item gets an icon chosen by its
        /// element type, with null for types not listed, and a group gets icon_state. Tag keeps the
        /// menu entry for the click handler.
        /// </summary>
        private void InitalizeToolButton(FlowchartEditorMenuDefinition.ItemBase item, ToolStripItem button)
        {
            var im = item.Icon;
            if (im is null)
            {
                var cti = item as FlowchartEditorMenuDefinition.Item;
                var ctc = item as FlowchartEditorMenuDefinition.Group;

                if (cti != null)
                {
                    if (cti.Type == typeof(StartElement)) im = icon_start;
                    else if (cti.Type == typeof(StopElement)) im = icon_stop;
                    else if (cti.Type == typeof(IFElement)) im = icon_if;
                    else if (cti.Type == typeof(DelegationElement)) im = car_24x24;
                    else if (cti.Type == typeof(SwitchStateElement)) im = icon_switch;
                    else if (cti.Type == typeof(StateElement)) im = icon_state;
                    else if (cti.Type == typeof(ConnectPoint)) im = icon_point;
                    else if (cti.Type == typeof(AttachmentStateChanger)) im = seal_16x16;
                    else if (cti.Type == typeof(AttachmentClose)) im = document_24x24;
                    else if (cti.Type == typeof(SetCancelStateElement)) im = flag_silver_24x24;
                    else if (cti.Type == typeof(CancelReservationElement)) im = clock_delete_24x24;
                    else if (cti.Type == typeof(ChangeTicketOwnerElement)) im = user_go_24x24;
                    else if (cti.Type == typeof(AttachmentTemplateElement)) im = document_24x24;
                    else if (cti.Type == typeof(SplitTicketElement)) im = document_split_24x24;
                    else if (cti.Type == typeof(ScriptElement)) im = scripts_24x24;
                    else if (cti.Type == typeof(TaskElement)) im = message_24x24;
                }
                else if (ctc != null)
                {
                    // Writing the fallback back into the group makes later reads of its Icon
                    // return the same image.
                    im = ctc.Icon = icon_state;
                }
            }

            button.Text = item.Name;
            button.Image = im;
            button.Tag = item;
            button.Click += this.TS_Tools_ItemClicked;
        }

        /// <summary>
        /// Fresh data resets both stacks, leaving one snapshot as the undo baseline, so the loaded
        /// state cannot be undone past.
        /// </summary>
        private void FlowchartContainer_DataInitalized(object sender, EventArgs e)
        {
            if (m_lockHistory) return;
            m_future.Clear();
            m_history.Clear();
            // A clone is stored rather than the live data object held by the container.
            m_history.Push((IFlowchartData)this.FlowchartContainer.Data.Clone());

            this.DataChanged = false;
            this.RefreshButtons();
        }
        private void Flowchart_DataChanged(object sender, EventArgs e)
        {
            if (m_lockHistory) return;
            m_future.Clear();
            // The new snapshot goes on top and the redo stack is cleared, because undone states no
            // longer follow from this one.
            m_history.Push((IFlowchartData)this.FlowchartContainer.Data.Clone());

            this.DataChanged = true;
            this.RefreshButtons();
        }

        private void RefreshButtons()
        {
            // Two entries are needed because the top one is the current state, and undo returns to
            // the one below it.
            this.TSB_Undo.Enabled = m_history.Count >= 2;
            this.TSB_Redo.Enabled = m_future.Count > 0;
            this.TSB_Save.Enabled = this.FlowchartSaver != null;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Grows the chart to at least the panel's size but never shrinks it, so P_Main's
        /// auto-scroll can show the overflow. A 300x150 chart in a 258x219 panel becomes 300x219.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            //Zmiana wielkości kontrolki FCB_FlowChart
            int fw = FCB_FlowChart.Width < P_Main.Width ? P_Main.Width : FCB_FlowChart.Width;
            int fh = FCB_FlowChart.Height < P_Main.Height ? P_Main.Height : FCB_FlowChart.Height;
            FCB_FlowChart.Size = new Size(fw, fh);
        }
        /// <summary>
        /// Group drop-downs also route here but stop at the Tag check, since their Tag is a Group
        /// rather than an Item.
        /// </summary>
        private void TS_Tools_ItemClicked(object sender, EventArgs e)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(sender is ToolStripItem item)) return;
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(item.Tag is FlowchartEditorMenuDefinition.Item menuItem)) return;

            // Runs the work later through Post instead of inside the click handler.
            AllarenUIManager.Post(1, () =>
            {
                var value = menuItem.DefaultValue;
                // Without a default value, the controller for the element type creates one; if
                // CreateValue returns false, no element is added.
                if (value is null && !this.FCB_FlowChart.Container.Controllers.GetController(menuItem.Type).CreateValue(out value))
                    return;

                if (menuItem != null)
                    this.FCB_FlowChart.Container.AddElementMode(menuItem.Type, value);
            });
        }
        private void TSB_Connection_Click(object sender, EventArgs e)
        {
            this.FCB_FlowChart.Container.ConnectElementsMode();
        }

        private void TSB_Save_Click(object sender, EventArgs e)
        {
            this.Save();
        }
        /// <summary>
        /// Swaps the preview dialog's built-in print button, found by its control names, for one at
        /// the same position that asks for a printer first. If either name is not found, the
        /// preview opens unchanged.
        /// </summary>
        private void TSB_Print_Click(object sender, EventArgs e)
        {
            var ppd = new PrintPreviewDialog();

            if (ppd.Controls.Find("toolStrip1", true).FirstOrDefault() is ToolStrip toolStrip1)
            {
                if (toolStrip1.Items.Find("printToolStripButton", true).FirstOrDefault() is ToolStripButton printToolStripButton)
                {
                    var i = toolStrip1.Items.IndexOf(printToolStripButton);

                    toolStrip1.Items.Remove(printToolStripButton);

                    var pd = new ToolStripButton() { ImageIndex = printToolStripButton.ImageIndex, Visible = true };
                    pd.Click += (s, e2) =>
                    {
                        var printDialog = new PrintDialog();
                        // Printer settings come from the previewed document, but printing uses a
                        // new FlowchartPrintDocument.
                        printDialog.PrinterSettings = ppd.Document.PrinterSettings;
                        printDialog.Document = new FlowchartPrintDocument(this.FlowchartContainer);
                        if (printDialog.SafeShowDialog() == DialogResult.OK)
                            printDialog.Document.Print();
                    };

                    toolStrip1.Items.Insert(i, pd);
                }
            }

            ppd.ShowIcon = false;
            ppd.Text = Names.PrintPreview;
            ppd.Document = new FlowchartPrintDocument(this.FlowchartContainer);
            ppd.SafeShowDialog();

        }
        /// <summary>
        /// With history A,B,C (C on top), C moves to the redo stack and B is assigned, leaving A,B
        /// in history and C in the redo stack.
        /// </summary>
        private void TSB_Undo_Click(object sender, EventArgs e)
        {
            if (m_history.Count < 2)
                return;

            m_lockHistory = true;

            var tmp = m_history.Pop();
            m_future.Push(tmp);
            tmp = m_history.Peek();

            // This assignment can raise container events, which m_lockHistory makes the handlers
            // ignore.
            this.FlowchartContainer.Data = tmp;

            m_lockHistory = false;
            this.RefreshButtons();

        }
        /// <summary>
        /// Moves the top redo state back onto history and assigns it, reversing one undo step.
        /// </summary>
        private void TSB_Redo_Click(object sender, EventArgs e)
        {
            if (m_future.Count == 0)
                return;

            m_lockHistory = true;

            var tmp = m_future.Pop();
            m_history.Push(tmp);
            this.FlowchartContainer.Data = tmp;

            m_lockHistory = false;
            this.RefreshButtons();
        }
        private void TSB_Delete_Click(object sender, EventArgs e)
        {
            this.FlowchartContainer.DeleteSeleted();
        }
        private void TSB_Help_Click(object sender, EventArgs e)
        {
            // The help page is looked for in a help folder beside the application's executable.
            new BrowserForm(System.IO.Path.Combine(Application.StartupPath, "help", "flowchart.html"), Names.Help, true).SafeShowDialog();
        }
        /// <summary>
        /// Only an exact Ctrl+S while the chart has focus triggers a save, so Ctrl+Shift+S does
        /// not.
        /// </summary>
        private void FCB_FlowChart_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.S && e.Modifiers == Keys.Control)
            {
                this.Save();
            }
        }

        #endregion
    }
}
