namespace Zalledor.Data.Internal.CRM.Events.Flowchart.Models
{
    /// <summary>
    /// A ticket's attachments are its main attachment and the others.
    /// </summary>
    public enum FlowChartElementAttachmentType
    {
        Main,
        Other
    }
}
