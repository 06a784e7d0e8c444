using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace ReklamacjePlugin.Models.Tables
{
    /// <summary>
    /// Tabela DTO z ID
    /// </summary>
    public class TableBase
    {
        /// <summary>
        /// Protected, so only derived rows create it. The id is fixed once at construction.
        /// </summary>
        protected TableBase(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Id rekordu
        /// </summary>
        [UIListColumn(58, Hidden = true)]
        [DisplayName("ID")]
        public virtual int Id => _id;

        /// <summary>
        /// Pole Id
        /// </summary>
        protected readonly int _id;
    }
}
