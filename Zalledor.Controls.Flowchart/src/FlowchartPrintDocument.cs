/*
 * Prints a FlowchartContainer by drawing it onto the page's Graphics. HasMorePages stays false,
 * giving one page, and base.OnPrintPage isn't called, so PrintPage handlers don't run.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    public class FlowchartPrintDocument : PrintDocument
    {
        public FlowchartContainer Flowchart { get; private set; }

        public FlowchartPrintDocument(FlowchartContainer flowchart)
        {
            Flowchart = flowchart;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            Flowchart.Draw(e.Graphics);
        }
    }
}
