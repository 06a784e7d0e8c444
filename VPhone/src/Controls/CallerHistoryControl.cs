using System.Windows.Forms;
using System.Windows.Forms.Integration;
using VPhone.Data;
using VPhone.Views;

namespace VPhone.Controls
{
    /// <summary>
    /// The call history of a card (client or contact person) as an editor of the card's
    /// WinForms view: it hosts the history list and passes it the bound Filter.
    /// </summary>
    public class CallerHistoryControl : UserControl
    {
        private readonly HistoryListView m_view = new HistoryListView();

        public HistoryFilter Filter
        {
            get { return m_view.Filter; }
            set { m_view.Filter = value; }
        }

        public CallerHistoryControl()
        {
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = m_view });
        }
    }
}
