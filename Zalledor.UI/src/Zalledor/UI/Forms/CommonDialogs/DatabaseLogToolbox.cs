using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using FenraNix.DB;
using Zalledor.Data.DB;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// The SQL log: while its handle exists it lists each query the program's links run
    /// (DbManager.Query) with the time, the duration, the rows or the error, and the text with its
    /// values written in. The newest is on top; only the last MaxEntries are kept. The queries
    /// come from any thread and are added on the UI thread.
    /// </summary>
    public class DatabaseLogToolbox : UserControl
    {
        internal const int MaxEntries = 1000;

        private readonly ListView m_list;
        private readonly TextBox m_text;
        private readonly ConcurrentQueue<ListViewItem> m_pending = new ConcurrentQueue<ListViewItem>();
        private int m_flushPosted;

        public DatabaseLogToolbox()
        {
            m_list = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false
            };
            m_list.Columns.Add("Time", 90);
            m_list.Columns.Add("Duration", 80, HorizontalAlignment.Right);
            m_list.Columns.Add("Rows / error", 120);
            m_list.Columns.Add("Query", 600);
            m_list.SelectedIndexChanged += (s, e) =>
                m_text.Text = m_list.SelectedItems.Count > 0 ? (string)m_list.SelectedItems[0].Tag : string.Empty;

            m_text = new TextBox { Dock = DockStyle.Bottom, Height = 80, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

            var clear = new ToolStripButton("Clear");
            clear.Click += (s, e) => Clear();
            var tools = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            tools.Items.Add(clear);

            Controls.Add(m_list);
            Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            Controls.Add(m_text);
            Controls.Add(tools);
        }

        /// <summary>
        /// The rows shown, newest first.
        /// </summary>
        internal ListView.ListViewItemCollection Entries => m_list.Items;

        public void Clear()
        {
            m_list.Items.Clear();
            m_text.Text = string.Empty;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A flush posted to a handle that was destroyed never ran.
            Interlocked.Exchange(ref m_flushPosted, 0);
            DbManager.Query += OnQuery;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            DbManager.Query -= OnQuery;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Runs on the thread of the query: the row is made there and the UI thread is asked once
        /// to add all rows waiting.
        /// </summary>
        private void OnQuery(object sender, DbLinkQueryExecutedEventArgs e)
        {
            m_pending.Enqueue(CreateItem(e));

            if (Interlocked.Exchange(ref m_flushPosted, 1) == 1)
                return;

            try
            {
                BeginInvoke(new Action(Flush));
            }
            catch (InvalidOperationException)
            {
                // The handle went away meanwhile; nothing is shown any more.
                Interlocked.Exchange(ref m_flushPosted, 0);
            }
        }

        private void Flush()
        {
            Interlocked.Exchange(ref m_flushPosted, 0);

            m_list.BeginUpdate();
            try
            {
                while (m_pending.TryDequeue(out var item))
                    m_list.Items.Insert(0, item);
                while (m_list.Items.Count > MaxEntries)
                    m_list.Items.RemoveAt(m_list.Items.Count - 1);
            }
            finally
            {
                m_list.EndUpdate();
            }
        }

        private static ListViewItem CreateItem(DbLinkQueryExecutedEventArgs e)
        {
            string text;
            try
            {
                text = DbManager.GetUnsafeQueryString(e.Query);
            }
            catch (Exception ex)
            {
                text = e.Query?.ToString() + " /* " + ex.Message + " */";
            }

            var item = new ListViewItem(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture)) { Tag = text };
            item.SubItems.Add(e.Duration.TotalMilliseconds.ToString("0.0", CultureInfo.CurrentCulture) + " ms");
            item.SubItems.Add(e.Exception != null ? e.Exception.Message : e.RowCount?.ToString(CultureInfo.CurrentCulture) ?? string.Empty);
            item.SubItems.Add(text?.Replace("\r", " ").Replace("\n", " "));
            if (e.Exception != null)
                item.ForeColor = Color.Red;
            return item;
        }
    }
}
