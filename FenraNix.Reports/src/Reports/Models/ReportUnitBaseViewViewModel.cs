/*
 * Shows one ReportViewDefinition as a read-only tree node with its type, display name and name,
 * plus a list of column view models. The column list is built on first read and then cached. Unit
 * is reached through the parent node, and it is null when that parent is not a
 * ReportUnitBaseViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public class ReportUnitBaseViewViewModel : TreeRelationObjectBase
    {
        /// <summary>
        /// The cast returns null when the tree parent is of another type, and Unit then becomes
        /// null too.
        /// </summary>
        internal new ReportUnitBaseViewModel Parent => base.Parent as ReportUnitBaseViewModel;
        internal ReportUnit Unit => Parent?.Unit;
        internal ReportViewDefinition List { get; }

        [UIGroup("General")]
        [UIListColumn(ColumnType = UIListColumnType.Icon, Order = 0)]
        public ReportViewType Type => this.List.Type;
        [UIGroup("General")]
        [UIListColumn(Order = 1)]
        [UILayout(Row = 0, Column = 0)]
        public string DisplayName => this.List.DisplayName;
        [UIGroup("General")]
        [UILayout(Row = 0, Column = 1)]
        public string Name => this.List.Name;

        IList<ReportUnitBaseViewColumnViewModel> _properties;
        [UIGroup("Tabs/Properties")]
        [UIList(ViewType = UIListViewType.Details, ReadOnly = true, Editable = false, ShowMenu = false)]
        [UIControlSetting("ShowBorder", false)]
        public IList<ReportUnitBaseViewColumnViewModel> Properties
        {
            get
            {
                // The list is built once, on first access, so later changes to List.Columns or
                // List.ForeignKeys do not show up.
                if (this._properties == null)
                {
                    // Each column is paired with the first foreign key whose Property is that same
                    // column object, or with null if there is none.
                    var properties = this.List.Columns
                        .Select(property => new ReportUnitBaseViewColumnViewModel(property, this.List.ForeignKeys.FirstOrDefault(x => x.Property == property)))
                        .ToList();
                    // Every column view model is registered as a child of this node before
                    // sorting, so sorting does not change the child set.
                    foreach (var property in properties)
                        SetChild(property, true);

                    // False sorts before true, so the key column comes first, then columns with a
                    // foreign key, then the rest. Each group is sorted by display name. For
                    // example, the key Id, then foreign-key CustomerId, then Amount and Date.
                    this._properties = properties
                        .OrderBy(x => x.Property != this.List.Key)
                        .ThenBy(x => x.ForeignKey == null)
                        .ThenBy(x => x.DisplayName)
                        .ToList()
                        .AsReadOnly();
                }

                return this._properties;
            }
        }

        public ReportUnitBaseViewViewModel(ReportViewDefinition list)
        {
            // Rejecting null here means List, which every property reads, is never null.
            Guard.ArgumentNotNull(list, nameof(list));

            this.List = list;
        }

        public override string ToString()
        {
            return $"{this.List.Type}: {this.DisplayName}";
        }
    }
}
