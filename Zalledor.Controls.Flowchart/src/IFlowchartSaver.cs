/*
 * Validates flowchart data through Check, and Save returns the saved data.
 */
namespace Zalledor.Controls.Flowchart
{
    public interface IFlowchartSaver
    {
        FlowchartSaverValidationInfo Check(IFlowchartData data);
        IFlowchartData Save(IFlowchartData data);
    }
}
