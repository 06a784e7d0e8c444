/*
 * Presents one view column of a base unit as a read-only list row, showing its display name, name,
 * the target view of an optional foreign key and the column type's name.
 */
using FenraNix.UI.Components;
using System.ComponentModel;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI;

namespace FenraNix.Reports.Models
{
    public class ReportUnitBaseViewColumnViewModel : TreeRelationObjectBase
    {
        internal ReportUnitBaseViewViewModel Parent => base.Parent as ReportUnitBaseViewViewModel;
        internal ReportUnit Unit => Parent?.Unit;
        internal ReportViewColumn Property { get; }
        internal ReportViewForeignKey ForeignKey { get; }

        [UIListColumn(15, Order = 0)]
        public string DisplayName => Property.DisplayName;
        [UIListColumn(18, Order = 1)]
        public string Name => Property.Name;
        /// <summary>
        /// Empty for columns created without a foreign key, since a null ForeignKey gives a null
        /// target view name.
        /// </summary>
        [UIListColumn(21, Order = 2)]
        public string ForeignList => ForeignKey?.TargetViewName;
        [UIListColumn(24, Order = 3)]
        public string Type => Property.Type.GetFullGenericNameOrAlias();


        public ReportUnitBaseViewColumnViewModel(ReportViewColumn property, ReportViewForeignKey foreignKey)
        {
            Guard.ArgumentNotNull(property, nameof(property));
            Property = property;
            // foreignKey may be null; only property is required.
            ForeignKey = foreignKey;
        }
    }
}
