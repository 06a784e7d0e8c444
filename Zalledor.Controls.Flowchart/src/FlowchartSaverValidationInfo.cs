/*
 * Read-only validation message for a flowchart save; it counts as a warning only when warning is
 * passed as true.
 */
namespace Zalledor.Controls.Flowchart
{
    public class FlowchartSaverValidationInfo
    {
        public bool IsWarning { get; private set; }
        public string Message { get; private set; }

        public FlowchartSaverValidationInfo(string message, bool warning = false)
        {
            IsWarning = warning;
            Message = message;
        }
    }
}
