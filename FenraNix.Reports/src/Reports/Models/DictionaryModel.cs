/*
 * Defines the dictionary models a report unit can hold. The static kind keeps a fixed list of
 * items, each with a key, a display name and an optional icon, edited as rows in a list. Each item
 * is a BaseModel, so it resolves its icon through the unit lookups inherited from that class.
 */
using FenraNix.Collections.ObjectModel;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using System.Drawing;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FenraNix.ComponentModel.DataAnnotations;
using UI = FenraNix.UI;
using FenraNix.Utils;
using FenraNix.Reports.UI.Controllers;

namespace FenraNix.Reports.Models
{
    public abstract class DictionaryModel : PrefixInfoModel
    {
    }

    [UIController(typeof(StaticDictionaryController))]
    public class StaticDictionaryModel : DictionaryModel
    {
        public StaticDictionaryModel()
        {
            // The dictionary passes itself to the collection it creates. The property is get-only,
            // so this collection is the only one it ever has.
            Items = new ChildCollection<Item>(this);
        }

        /// <summary>
        /// Keys must be unique across the items. A duplicate display name is flagged in the Error
        /// state.
        /// </summary>
        [UIRecursiveValidation]
        [Unique(PropertyName = "Key")]
        [Unique(PropertyName = "DisplayName", InvalidState = DataStateType.Error)]
        [UIGroup("Settings/Items")]
        [UIList(ViewType = UIListViewType.Rows, ShowMenu = true)]
        public TreeRelationObjectBase.ChildCollection<Item> Items { get; }

        public class Item : BaseModel
        {
            [UIListColumn(34, Order = 0, ColumnType = UIListColumnType.Icon)]
            [IgnoreDataMember]
            public Image Icon => GetIcon(IconName);

            string _key;
            string _displayName;
            string _iconName;

            [UIListColumn(37, Order = 1)]
            [UIString(MaximumLength = 64)]
            [Required]
            public string Key { get => _key; set => SetValue(nameof(Key), ref _key, value?.Trim()); }
            [UIListColumn(46, Order = 2)]
            [UIString(MaximumLength = 128)]
            [Required]
            public string DisplayName { get => _displayName; set => SetValue(nameof(DisplayName), ref _displayName, value?.Trim()); }
            [UIListColumn(55, Order = 3)]
            [UIString(MaximumLength = 64)]
            public string IconName { get => _iconName; set => SetValue(nameof(IconName), ref _iconName, value?.Trim()); }

        }
    }
}
