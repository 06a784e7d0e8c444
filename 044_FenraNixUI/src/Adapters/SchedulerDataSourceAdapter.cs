using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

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
        public IList Resources { get; }
        public IList<SchedulerDataItem> Items { get; }

        public SchedulerDataSourceAdapter(IList<SchedulerDataItem> items, IList resources = null)
        {
            Items = items ?? new List<SchedulerDataItem>();
            Resources = resources ?? new List<object>();
        }

        public virtual Task PrepareAsync(DateTime start, DateTime end) => Task.CompletedTask;
    }
}
