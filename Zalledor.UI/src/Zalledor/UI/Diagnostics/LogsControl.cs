using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace Zalledor.UI.Diagnostics
{
    /// <summary>
    /// The view of a member marked AllarenUILogs: its lines as a read-only log, numbered when
    /// ShowLineNumbers, following the collection as lines come (the last line kept in sight).
    /// </summary>
    public class LogsControl : TextBox, IEditControl
    {
        private object m_value;

        public IControlVisualController VisualController { get; }
        public bool ShowLineNumbers { get; set; }

        public object Value
        {
            get => m_value;
            set
            {
                if (ReferenceEquals(m_value, value))
                    return;
                if (m_value is INotifyCollectionChanged old)
                    old.CollectionChanged -= Lines_CollectionChanged;
                m_value = value;
                if (m_value is INotifyCollectionChanged lines)
                    lines.CollectionChanged += Lines_CollectionChanged;
                ShowAll();
            }
        }

        public event EventHandler ValueChanged { add { } remove { } }

        public LogsControl()
        {
            VisualController = new WinFormsControlInfo(this);
            Multiline = true;
            ReadOnly = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            // It takes the height its view leaves, shared with the view's other filling controls (lists).
            Dock = DockStyle.Fill;
            Font = new Font(FontFamily.GenericMonospace, Font.Size);
        }

        private string Line(int index, object line)
        {
            var text = Convert.ToString(line)?.TrimEnd('\r', '\n') ?? "";
            return (ShowLineNumbers ? (index + 1) + ": " : "") + text + Environment.NewLine;
        }

        private void ShowAll()
        {
            Text = m_value is IEnumerable lines ? string.Concat(lines.Cast<object>().Select((x, i) => Line(i, x))) : "";
            ShowEnd();
        }

        private void ShowEnd()
        {
            SelectionStart = TextLength;
            ScrollToCaret();
        }

        /// <summary>
        /// Lines may come from any thread: they are shown on the control's.
        /// </summary>
        private void Lines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Lines_CollectionChanged(sender, e)));
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex == ((IList)sender).Count - e.NewItems.Count)
            {
                AppendText(string.Concat(e.NewItems.Cast<object>().Select((x, i) => Line(e.NewStartingIndex + i, x))));
                ShowEnd();
            }
            else
                ShowAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Value = null;
            base.Dispose(disposing);
        }
    }
}
