/*
 * Hosts one FlowchartEditControl filling a maximized form and exposes that control, its flowchart
 * control, container and saver through pass-through properties. On closing, when a saver is set
 * and the control reports changed data, it asks whether to save and blocks the close on Cancel or
 * a failed save.
 */
using System.Windows.Forms;
using Zalledor.UI;
using Zalledor.UI.Forms;

namespace Zalledor.Controls.Flowchart
{
    public partial class FlowchartEditForm : ZalledorForm
    {
        public FlowchartEditControl FlowchartEditControl
        {
            get { return this.FC_Flowchart; }
        }

        public FlowchartControl FlowchartControl
        {
            get { return this.FC_Flowchart.FlowchartControl; }
        }
        
        public FlowchartContainer FlowchartContainer
        {
            get { return this.FC_Flowchart.FlowchartContainer; }
        }

        /// <summary>
        /// Forwards to the edit control; leaving it null skips the save prompt when the form
        /// closes.
        /// </summary>
        public IFlowchartSaver FlowchartSaver
        {
            get { return this.FC_Flowchart.FlowchartSaver; }
            set { this.FC_Flowchart.FlowchartSaver = value; }
        }

        public FlowchartEditForm()
        {
            InitializeComponent();

            // Replaces the title set in InitializeComponent with the localized resource string.
            this.Text = Forms.Flowchart.Resources.Names.FlowchartEditForm_FlowchartEditForm_Edytor_grafu;
        }

        private void FlowchartEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.FlowchartSaver != null && this.FlowchartEditControl.DataChanged)
            {
                var sr = AllarenUIManager.ShowMessageBox(
                    Forms.Flowchart.Resources.Names.FlowchartEditForm_FlowchartEditForm_FormClosing_Dane_ulegly_zmianie_Czy_zapisac, 
                    Forms.Flowchart.Resources.Names.FlowchartEditForm_FlowchartEditForm_FormClosing_Zapis_zmian,
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel);

                // Yes saves first, No closes without saving, Cancel keeps the form open.
                if (sr != System.Windows.Forms.DialogResult.Cancel)
                {
                    if (sr == System.Windows.Forms.DialogResult.Yes)
                    {
                        // A false result from Save keeps the form open so the changes are not
                        // lost.
                        if (!this.FlowchartEditControl.Save())
                            e.Cancel = true;
                    }
                }
                else 
                    e.Cancel = true;
            }
        }
    }
}
