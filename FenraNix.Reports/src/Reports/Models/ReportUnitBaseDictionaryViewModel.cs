/*
 * Wraps one report dictionary as a read-only tree node whose Name column shows the dictionary's
 * name, and reaches its unit through the parent base view model when one is attached.
 */
using FenraNix.UI.Components;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI;

namespace FenraNix.Reports.Models
{
    public class ReportUnitBaseDictionaryViewModel : TreeRelationObjectBase
    {
        internal ReportUnitBaseViewModel Parent => base.Parent as ReportUnitBaseViewModel;
        /// <summary>
        /// Null when the node has no parent or the parent is not a ReportUnitBaseViewModel.
        /// </summary>
        internal ReportUnit Unit => Parent?.Unit;
        internal ReportDictionary Dictionary { get; }

        [UIGroup("General")]
        [UIListColumn(15)]
        public string Name => Dictionary.Name;

        public ReportUnitBaseDictionaryViewModel(ReportDictionary dictionary)
        {
            Guard.ArgumentNotNull(dictionary, nameof(dictionary));
            Dictionary = dictionary;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
