using System.Collections.Generic;

namespace ImportPlugin.Models
{
    /// <summary>
    /// An import procedure as stored in settings: its stages run in order for each file row.
    /// </summary>
    public class ProcedureModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Empty values of the row are not passed to the API (the field keeps its default).
        /// </summary>
        public bool IgnoreNullValues { get; set; }
        public List<StageModel> Stages { get; set; } = new List<StageModel>();
    }
}
