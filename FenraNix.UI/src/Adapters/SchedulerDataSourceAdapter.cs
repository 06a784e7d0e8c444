using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.UI.Controls;

namespace FenraNix.UI.Adapters
{
    /// <summary>
    /// One entry of a scheduler: its place in time, its resource and how it is shown. Item is the
    /// model object it stands for.
    /// </summary>
    public class SchedulerDataItem
    {
        public object Item { get; set; }
        public object Id { get; set; }
        public object ResourceId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public int PercentComplete { get; set; }
        public UIColor Color { get; set; }
        public UIColor StatusColor { get; set; }
        public object Icon { get; set; }

        internal SchedulerDataItem Clone() => (SchedulerDataItem)MemberwiseClone();
    }

    /// <summary>
    /// A resource of a scheduler (a person, a room): items with its Id as ResourceId are shown
    /// under its caption.
    /// </summary>
    public class SchedulerDataResource
    {
        public object Id { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// What a scheduler shows: the resources and the items. PrepareAsync is awaited before a time
    /// range is shown, so that a source loading by range can fill Items first.
    /// </summary>
    public class SchedulerDataSourceAdapter
    {
        // The items as GetItems or RefreshItem last gave them out, to tell what has changed since.
        private readonly Dictionary<SchedulerDataItem, SchedulerDataItem> _shown = new Dictionary<SchedulerDataItem, SchedulerDataItem>();

        public IList<SchedulerDataResource> Resources { get; }
        public IList<SchedulerDataItem> Items { get; }

        public SchedulerDataSourceAdapter(IList<SchedulerDataItem> items, IList<SchedulerDataResource> resources = null)
        {
            Items = items ?? new List<SchedulerDataItem>();
            Resources = resources ?? new List<SchedulerDataResource>();
        }

        public virtual Task PrepareAsync(DateTime start, DateTime end) => Task.CompletedTask;

        /// <summary>
        /// The items overlapping [start, end).
        /// </summary>
        public virtual IList<SchedulerDataItem> GetItems(DateTime start, DateTime end)
        {
            var result = Items.Where(x => x.End > start && x.Start < end).ToList();
            foreach (var item in result)
                _shown[item] = item.Clone();
            return result;
        }

        /// <summary>
        /// Whether the item moved (its time or resource) and whether what it shows changed since it
        /// was last given out; an item never given out has both.
        /// </summary>
        public virtual (bool LayoutChanged, bool DataModified) RefreshItem(SchedulerDataItem item)
        {
            if (!_shown.TryGetValue(item, out var shown))
                return (true, true);

            _shown[item] = item.Clone();
            return (shown.Start != item.Start || shown.End != item.End || !Equals(shown.ResourceId, item.ResourceId),
                    shown.Subject != item.Subject || shown.Description != item.Description || shown.PercentComplete != item.PercentComplete ||
                    shown.Color != item.Color || shown.StatusColor != item.StatusColor || !Equals(shown.Icon, item.Icon));
        }

        /// <summary>
        /// Forgets the items given out, after their source changed: they are given out anew.
        /// </summary>
        public virtual void RefreshItems() => _shown.Clear();

        /// <summary>
        /// The values that differ when the item is moved to the resource and the time.
        /// </summary>
        public virtual UIItemChanges GetChanges(SchedulerDataItem item, object resourceId, DateTime start, DateTime end)
        {
            var changes = new UIItemChanges();
            if (!Equals(item.ResourceId, resourceId))
                changes[nameof(SchedulerDataItem.ResourceId)] = resourceId;
            if (item.Start != start)
                changes[nameof(SchedulerDataItem.Start)] = start;
            if (item.End != end)
                changes[nameof(SchedulerDataItem.End)] = end;
            return changes;
        }

        /// <summary>
        /// The values of a new item at the resource (null: none) and the time.
        /// </summary>
        public virtual UIItemChanges GetNewChanges(object resourceId, DateTime start, DateTime end)
        {
            var changes = new UIItemChanges
            {
                [nameof(SchedulerDataItem.Start)] = start,
                [nameof(SchedulerDataItem.End)] = end,
            };
            if (resourceId != null)
                changes[nameof(SchedulerDataItem.ResourceId)] = resourceId;
            return changes;
        }
    }
}
