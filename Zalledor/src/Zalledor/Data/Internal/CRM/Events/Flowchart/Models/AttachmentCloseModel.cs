using System;

namespace Zalledor.Data.Internal.CRM.Events.Flowchart.Models
{
    /// <summary>
    /// The attachment-close element's value: which attachment of which object is closed.
    /// </summary>
    public class AttachmentCloseModel : ICloneable
    {
        public FlowChartElementAttachmentType AttachmentType { get; set; }
        public FlowChartElementObjectType ObjectType { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
