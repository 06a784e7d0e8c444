using System;

namespace Zalledor.Data.Internal.CRM.Events.Flowchart.Models
{
    /// <summary>
    /// The split-ticket element's value: the stage type of the new ticket and which attachments
    /// it gets copies of.
    /// </summary>
    public class SplitTicketModel : ICloneable
    {
        public int? TicketStageID { get; set; }
        public bool CopyMainAttachement { get; set; }
        public bool CopyOtherAttachments { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
