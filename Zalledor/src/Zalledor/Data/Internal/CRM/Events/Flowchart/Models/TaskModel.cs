using System;

namespace Zalledor.Data.Internal.CRM.Events.Flowchart.Models
{
    /// <summary>
    /// The task element's value: a task (or, as a message, a note) for an employee.
    /// </summary>
    public class TaskModel : ICloneable
    {
        public int? UserID { get; set; }
        public bool AsMessage { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
