/*
 * A SQL console control. The toolbar button or F5 starts ExecuteAsync, which runs the statement on
 * a worker thread and gives the QueryResult to ShowResult. The grid is virtual and holds no cell
 * data: it asks CellValueNeeded for each visible cell, and that handler reads m_result and turns
 * the value into text with FormatValue. m_result is the state the grid and the runs share, and
 * only ShowResult changes it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.DB;
using Zalledor.Data.DB;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// The SQL console: Execute (or F5) runs the SQL typed — the selected part when there is one —
    /// as it is, over a link of DbManager and off the UI thread; the rows it returns fill the grid
    /// and the status says how many there are or what the error was.
    /// </summary>
    public class DatabaseConsoleToolbox : UserControl
    {
        private readonly TextBox m_sql;
        private readonly DataGridView m_grid;
        private readonly ToolStripButton m_execute;
        private readonly ToolStripLabel m_status;
        private QueryResult m_result;

        public DatabaseConsoleToolbox()
        {
            m_sql = new TextBox
            {
                Dock = DockStyle.Top,
                Height = 120,
                Multiline = true,
                AcceptsReturn = true,
                AcceptsTab = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Font = new Font(FontFamily.GenericMonospace, 10f)
            };

            m_grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToOrderColumns = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect
            };
            m_grid.CellValueNeeded += (s, e) =>
            {
                // The bounds check means a cell request can only read inside the current result. A
                // cell asked for while the result is being swapped stays blank.
                if (m_result != null && e.RowIndex < m_result.RowCount && e.ColumnIndex < m_result.ColumnCount)
                    e.Value = FormatValue(m_result[e.RowIndex, e.ColumnIndex]);
            };

            m_execute = new ToolStripButton("Execute (F5)");
            m_execute.Click += async (s, e) => await ExecuteAsync();
            m_status = new ToolStripLabel();
            var tools = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            tools.Items.Add(m_execute);
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add(m_status);

            // Docking goes from the last added: the bar, the SQL, the splitter, then the grid fills.
            Controls.Add(m_grid);
            Controls.Add(new Splitter { Dock = DockStyle.Top });
            Controls.Add(m_sql);
            Controls.Add(tools);
        }

        /// <summary>
        /// The SQL text typed.
        /// </summary>
        internal string Sql
        {
            get => m_sql.Text;
            set => m_sql.Text = value;
        }
        internal DataGridView Grid => m_grid;
        internal string Status => m_status.Text;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                // The task is not awaited here, because ExecuteAsync catches query errors itself
                // and shows them in the status.
                _ = ExecuteAsync();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runs the SQL (the selection, else all of it); a run already going is not doubled.
        /// </summary>
        internal async Task ExecuteAsync()
        {
            var sql = m_sql.SelectionLength > 0 ? m_sql.SelectedText : m_sql.Text;
            // The disabled button doubles as the busy flag. The button and F5 both call in on the
            // UI thread, so a second call made while the first awaits its query finds the button
            // disabled and returns. Blank SQL does nothing.
            if (!m_execute.Enabled || string.IsNullOrWhiteSpace(sql))
                return;

            m_execute.Enabled = false;
            m_status.ForeColor = SystemColors.ControlText;
            m_status.Text = "Running...";
            var watch = Stopwatch.StartNew();
            try
            {
                // The link is made, used and disposed on a pool thread, so the window stays
                // responsive. The await comes back on the UI thread, so the controls below are
                // touched there. The time shown includes making the link.
                var result = await Task.Run(() =>
                {
                    using (var link = DbManager.CreateLink())
                        return link.Execute(new Query(sql));
                });
                ShowResult(result);
                // A result with no columns means the statement returned no row set. Otherwise the
                // count is shown: for example, 3 rows after 12 ms gives "3 row(s) in 12 ms".
                m_status.Text = result.ColumnCount == 0
                    ? string.Format(CultureInfo.CurrentCulture, "Done in {0} ms (no rows returned)", watch.ElapsedMilliseconds)
                    : string.Format(CultureInfo.CurrentCulture, "{0} row(s) in {1} ms", result.RowCount, watch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // On failure the previous rows are cleared, so they cannot be taken for this run's
                // output.
                ShowResult(null);
                m_status.ForeColor = Color.Red;
                m_status.Text = ex.Message;
            }
            finally
            {
                m_execute.Enabled = true;
            }
        }

        private void ShowResult(QueryResult result)
        {
            // The old result and its rows and columns go first, so the grid never asks for the new
            // columns' cells against the old result. m_result is set again before RowCount, so the
            // rows then requested find it.
            m_result = null;
            m_grid.RowCount = 0;
            m_grid.Columns.Clear();
            if (result == null || result.ColumnCount == 0)
                return;

            for (var i = 0; i < result.ColumnCount; i++)
                m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = result.GetColumnName(i), SortMode = DataGridViewColumnSortMode.NotSortable });

            m_result = result;
            m_grid.RowCount = result.RowCount;
        }

        /// <summary>
        /// Database null as NULL, byte arrays in hex (at most 64 bytes), other arrays as {a,b}.
        /// </summary>
        internal static string FormatValue(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case byte[] bytes:
                    // Byte arrays are caught before the general Array case. Bytes 0x01 and 0xAB
                    // give "\x01ab", and a 100-byte array shows its first 64 bytes followed by
                    // "...".
                    return "\\x" + string.Concat(bytes.Take(64).Select(x => x.ToString("x2", CultureInfo.InvariantCulture))) + (bytes.Length > 64 ? "..." : string.Empty);
                case string text:
                    return text;
                case Array array:
                    // Elements go through FormatValue again, so an int array of 1 and 2 gives
                    // "{1,2}" and null elements show as NULL.
                    return "{" + string.Join(",", array.Cast<object>().Select(FormatValue)) + "}";
                case IFormattable formattable:
                    // Numbers and dates follow the user's culture, like the status line.
                    return formattable.ToString(null, CultureInfo.CurrentCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
