/*
 * Offers candidate rows for joining to a parent record. The base constructor calls the subclass's
 * FillUsedIds and FillGroupList before the subclass constructor body runs, so those overrides can
 * use ParentId but not fields set in that body. Items keeps the candidates whose Id is not in
 * UsedIds; SaveData upserts, for each selected item, the entity GetUpdateEntity builds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using Allaren.DB;
using Allaren.HrDB;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Common.Components
{
    /// <summary>
    /// Picks rows to join to a parent record: the candidates (GroupList) less those already in it
    /// (UsedIds); SaveData writes the selected ones with the parent set.
    /// </summary>
    public abstract class GroupViewComponent<TItem, TEntity, TUpdateEntity> : BaseViewModel
        where TItem : ItemViewModel<TEntity>, new()
        where TEntity : BaseEntity
        where TUpdateEntity : BaseEntity, new()
    {
        protected GroupViewComponent(int? parentId)
        {
            ParentId = parentId;
            FillUsedIds();
            FillGroupList();
            // Items is built once here; later changes to UsedIds or GroupList do not reach it.
            Items = GroupList.Where(i => !UsedIds.Contains(i.Id)).Select(i => new TItem { Entity = i }).ToList();
        }

        [Browsable(false)]
        public int? ParentId { get; }
        [Browsable(false)]
        public List<int?> UsedIds { get; protected set; } = new List<int?>();
        [Browsable(false)]
        public List<TEntity> GroupList { get; protected set; } = new List<TEntity>();

        [UILabel(Show = false)]
        [UIList(SelectMode = UIListSelectMode.Multiple, SelectedItemsProperty = nameof(SelectedItems), Editable = false, ReadOnly = true, ShowFind = true)]
        public List<TItem> Items { get; }

        [Browsable(false)]
        public IList<TItem> SelectedItems { get; set; } = new List<TItem>();

        internal abstract void FillUsedIds();
        internal abstract void FillGroupList();
        internal abstract TUpdateEntity GetUpdateEntity(TItem item);

        public bool SaveData()
        {
            // Each selected item is written on its own; with none selected nothing is written and
            // the result is still true.
            foreach (var item in SelectedItems)
                DbUnit<TUpdateEntity>.Repository.UpsertOne(GetUpdateEntity(item));
            return true;
        }
    }
}
