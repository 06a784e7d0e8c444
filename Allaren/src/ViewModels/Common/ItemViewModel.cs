using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace Allaren.ViewModels.Common
{
    /// <summary>A row of a list: the entity it shows.</summary>
    public class ItemViewModel<TEntity>
    {
        [Browsable(false)]
        [UIBrowsable(false)]
        public TEntity Entity { get; set; }
    }
}
