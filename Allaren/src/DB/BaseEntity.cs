using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Allaren.DB
{
    /// <summary>
    /// A row of one of the module's tables (see Allaren.HrDB.DbUnit).
    /// </summary>
    public abstract class BaseEntity
    {
        public int? Id { get; set; }

        [NotMapped]
        public bool IsNew => !Id.HasValue;

        /// <summary>
        /// The calculation analysis saved with the entity (JSON); entities without one have none.
        /// </summary>
        public virtual string GetAnalisys() => null;
        public virtual void SaveAnalisys(string data) { }
    }

    /// <summary>
    /// One line of a calculation analysis: its number, name, how it was computed and its values.
    /// </summary>
    [DataContract]
    public class AnalysisModel
    {
        [DataMember] public int? Lp { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Desc { get; set; }
        [DataMember] public decimal Value { get; set; }
        [DataMember] public decimal ValueCalc { get; set; }
        [DataMember] public decimal ValueNominal { get; set; }
    }
}
