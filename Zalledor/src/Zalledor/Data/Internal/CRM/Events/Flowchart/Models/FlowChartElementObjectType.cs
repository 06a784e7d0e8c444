namespace Zalledor.Data.Internal.CRM.Events.Flowchart.Models
{
    /// <summary>
    /// The object an element acts on; None is not a choice (the editor asks for one).
    /// </summary>
    public enum FlowChartElementObjectType
    {
        None,
        Ticket
    }
}
