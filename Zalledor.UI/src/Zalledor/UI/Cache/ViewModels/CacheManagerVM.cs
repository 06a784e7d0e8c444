/*
 * Lists the AllarenCache entries as read-only rows, sorted by owner type name and then by entry
 * name. Each refresh builds a new list and replaces Entries with it, rather than updating the
 * existing rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.Cache.ViewModels
{
    /// <summary>
    /// The entries of the program's value cache (AllarenCache), with a command that empties it.
    /// </summary>
    [UIAutoRefresh]
    public class CacheManagerVM
    {
        [UIList(UIListViewType.Details, ReadOnly = true, Editable = false, ShowMenu = false)]
        public IList<CacheEntryVM> Entries { get; private set; }

        public CacheManagerVM() => Refresh();

        /// <summary>
        /// Entries with no owner type get a null Owner, which the default string ordering puts
        /// first.
        /// </summary>
        [UICommand(UICommandSection.Toolbar)]
        public void Refresh() => Entries = AllarenCache.Entries.Select(x => new CacheEntryVM(x.owner, x.name, x.expires, x.value)).OrderBy(x => x.Owner).ThenBy(x => x.Name).ToList();

        [UICommand(UICommandSection.Toolbar)]
        public void Clear()
        {
            // Refreshing after the clear makes the list show the emptied cache instead of stale
            // rows.
            AllarenCache.Clear();
            Refresh();
        }

        public override string ToString() => "Cache";

        public class CacheEntryVM
        {
            [UIListColumn] public string Owner { get; }
            [UIListColumn] public string Name { get; }
            [UIListColumn] public DateTime Expires { get; }
            [UIListColumn] public string Value { get; }

            public CacheEntryVM(Type owner, string name, DateTime expires, object value)
            {
                Owner = owner?.FullName;
                Name = name;
                // Expiry is shown in local time, and a null value shows as an empty string through
                // Convert.ToString.
                Expires = expires.ToLocalTime();
                Value = Convert.ToString(value);
            }
        }
    }
}
