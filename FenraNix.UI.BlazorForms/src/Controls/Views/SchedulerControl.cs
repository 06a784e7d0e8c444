/*
 * Renders a calendar-style scheduler as HTML tables, either a days view of up to a week with
 * hourly rows or a month view of whole weeks, and positions the data items over those tables
 * through a JavaScript module. A data source adapter drives the data flow. PrepareDataAsync resets
 * the state and starts PrepareDataCoreAsync. That method loads items for the visible range, and
 * PrepareItems and LayoutItems turn them into ItemLayout lists with overlap columns.
 * SendItemsForRenderAsync then re-renders the item subtrees and asks the script to place them. The
 * script calls back into ScriptObject for clicks, creations and moves, which raise the public
 * events and reload. Interval, view type, resources, both item lists, the loading flag and a load
 * token are state shared by all these paths. Times are exchanged everywhere as whole minutes since
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.Utils;
using FenraNix.UI.Adapters;
using FenraNix.UI.BlazorForms.Adapters.Internals;
using FenraNix.UI.BlazorForms.Components;
using FenraNix.UI.BlazorForms.Html;
using FenraNix.UI.BlazorForms.Styles;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Views;

internal partial class SchedulerControl : WebControl, ISchedulerViewControl
{
    /// <summary>
    /// Built once on first use by the RenderTree property and reused for every render.
    /// </summary>
    private RenderTree _renderTree;
    private Microsoft.AspNetCore.Components.ElementReference _elementReference;
    /// <summary>
    /// Created lazily in SendItemsForRenderAsync and handed to the script's init call. It is
    /// disposed and cleared whenever a new element reference is captured or the component is
    /// disposed, so the next send initialises the script again.
    /// </summary>
    private Microsoft.JSInterop.DotNetObjectReference<ScriptObject> _scriptObjectReference;

    /// <summary>
    /// Pairs a data resource with the 1-based Id that PrepareResources gives it. That Id, not the
    /// data resource's own Id, is what cells, items and script callbacks use as "resource".
    /// </summary>
    private class ResourceLayout
    {
        public int Id { get; }
        public SchedulerDataResource Resource { get; }
        public UIColor Color { get; set; }

        public ResourceLayout(int id, SchedulerDataResource resource)
        {
            Id = id;
            Resource = resource;
        }
    }

    /// <summary>
    /// Placement of one data item in the current view. Start and end can be clipped to the view or
    /// split at week boundaries, and the shift fractions come from overlap packing in LayoutItems.
    /// </summary>
    private class ItemLayout
    {
        public int Id { get; }
        public int ResourceId { get; }
        public SchedulerDataItem Item { get; }
        /// <summary>
        /// True for items shown in the all-day strip or month grid, meaning multi-date items or any
        /// item in Month view. Only items where this is false get margin attributes.
        /// </summary>
        public bool DaysGridItem { get; set; }
        /// <summary>
        /// Displayed range in minutes since DateTime.MinValue. PrepareItems clips it to the view
        /// range and Split shortens it, so it can differ from the item's own times.
        /// </summary>
        public long StartMinutes { get; set; }
        public long EndMinutes { get; set; }
        /// <summary>
        /// Unclipped range of the data item, set only by RefreshInterval. GetItemAttributes
        /// compares it with the displayed range to mark cut-off ends.
        /// </summary>
        public long RealStartMinutes { get; private set; }
        public long RealEndMinutes { get; private set; }
        /// <summary>
        /// Fractions of the column width left free before and after the item, set by PackItems. For
        /// example, the second of three columns with span 1 gets StartShift 1/3 and EndShift 1/3.
        /// </summary>
        public double StartShift { get; internal set; }
        public double EndShift { get; internal set; }

        public ItemLayout(SchedulerDataItem item, int id, int resourceId)
        {
            Item = item;
            Id = id;
            ResourceId = resourceId;
            RefreshInterval();
        }

        /// <summary>
        /// Strict overlap test. Ranges that only touch, such as one ending at 600 and another
        /// starting at 600, do not intersect.
        /// </summary>
        public bool IntersectsWith(ItemLayout item)
        {
            return item.EndMinutes > StartMinutes && item.StartMinutes < EndMinutes;
        }

        /// <summary>
        /// Cuts this layout at middleMinutes and returns the tail as a new layout sharing the same
        /// data item, Id and shifts. This layout keeps the head. Because both halves carry the same
        /// Id, lookups by index find whichever comes first.
        /// </summary>
        public ItemLayout Split(long middleMinutes)
        {
            var item = new ItemLayout(Item, Id, ResourceId)
            {
                StartMinutes = middleMinutes,
                EndMinutes = EndMinutes,
                DaysGridItem = DaysGridItem,
                StartShift = StartShift,
                EndShift = EndShift
            };

            EndMinutes = middleMinutes;

            return item;
        }

        /// <summary>
        /// Reloads both the displayed and the real ranges from the data item, which drops any
        /// earlier clipping or splitting.
        /// </summary>
        public void RefreshInterval()
        {
            StartMinutes = GetMinutes(Item.Start);
            EndMinutes = GetMinutes(Item.End);
            RealStartMinutes = StartMinutes;
            RealEndMinutes = EndMinutes;
        }
    }

    /// <summary>
    /// Toolbar buttons, created once by RenderNavigation. Each click handler calls back into the
    /// owning control.
    /// </summary>
    private class Navigation
    {
        public ButtonControl TodayButton { get; } = new ButtonControl();
        public ButtonControl PreviousButton { get; } = new ButtonControl();
        public ButtonControl NextButton { get; } = new ButtonControl();
        public ButtonControl OneDayViewButton { get; } = new ButtonControl();
        public ButtonControl ThreeDaysViewButton { get; } = new ButtonControl();
        public ButtonControl FiveDaysViewButton { get; } = new ButtonControl();
        public ButtonControl SevenDaysViewButton { get; } = new ButtonControl();
        public ButtonControl MonthViewButton { get; } = new ButtonControl();

        public Navigation(SchedulerControl owner)
        {
            TodayButton.Caption = "Today";
            TodayButton.Click += (_, _) => owner.GoToToday();

            PreviousButton.IconOnly = true;
            PreviousButton.Icon = UIPlatformIcons.ArrowBack;
            PreviousButton.Click += (_, _) => owner.GoToPrevious();

            NextButton.IconOnly = true;
            NextButton.Icon = UIPlatformIcons.ArrowRight;
            NextButton.Click += (_, _) => owner.GoToNext();

            OneDayViewButton.Caption = "1 day";
            OneDayViewButton.Click += (_, _) => owner.SwitchToDaysView(1);

            ThreeDaysViewButton.Caption = "3 days";
            ThreeDaysViewButton.Click += (_, _) => owner.SwitchToDaysView(3);

            FiveDaysViewButton.Caption = "5 days";
            FiveDaysViewButton.Click += (_, _) => owner.SwitchToDaysView(5);

            SevenDaysViewButton.Caption = "7 days";
            SevenDaysViewButton.Click += (_, _) => owner.SwitchToDaysView(7);

            MonthViewButton.Caption = "Month";
            // Setting ViewType keeps the current Interval, so the month shown is the one
            // containing Interval.Start.
            MonthViewButton.Click += (_, _) => owner.ViewType = SchedulerViewType.Month;
        }
    }

    /// <summary>
    /// Object exposed to the script through a DotNetObjectReference. The script calls its
    /// JSInvokable methods with item and resource Ids taken from the rendered attributes.
    /// </summary>
    private class ScriptObject
    {
        private readonly SchedulerControl _owner;
        /// <summary>
        /// Set while a create or update callback is running. A second create or update that arrives
        /// meanwhile is rejected with false instead of being queued.
        /// </summary>
        private bool _executing;

        public ScriptObject(SchedulerControl owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Not guarded by ExecuteLock, so clicks are handled even during a create or update.
        /// Unknown Ids, a missing handler and any exception all end the call quietly.
        /// </summary>
        [Microsoft.JSInterop.JSInvokable]
        public async Task OnItemClickedAsync(int itemIndex)
        {
            var item = GetItem(itemIndex);
            if (item == null)
                return;

            var eh = _owner.ItemClicked;
            if (eh == null)
                return;

            var e = new UIItemEventArgs(item.Item.Item);
            try
            {
                // A false result from the handler means nothing changed, so no reload is done.
                if (!await ExecuteEvent(eh, e))
                    return;

                // Reloads with render false. PrepareDataAsync then only refreshes the loading
                // subtree unless the resources changed, and items are redrawn when loading
                // completes.
                _owner.DataSourceAdapter?.RefreshItems();
                await _owner.PrepareDataAsync(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when the user marks a new range. Minutes are turned back into dates, and the
        /// result tells the script whether the creation was accepted and the data reloaded.
        /// </summary>
        [Microsoft.JSInterop.JSInvokable]
        public Task<bool> OnItemCreatedAsync(int? resourceIndex, int startDateMinutes, int endDateMinutes)
        {
            return ExecuteLock(async () =>
            {
                var eh = _owner.ItemCreated;
                if (eh == null)
                    return false;

                var start = GetDate(startDateMinutes);
                var end = GetDate(endDateMinutes);
                // A missing or unknown resource index yields null, so the adapter is asked for
                // changes without a resource.
                var resource = resourceIndex.HasValue ? GetResource(resourceIndex.Value) : null;

                var changes = _owner.DataSourceAdapter!.GetNewChanges(resource?.Resource.Id, start, end);
                // An empty change set is reported as rejected and the handler is never raised.
                if (changes.IsEmpty)
                    return false;

                var e = new UIItemCreatedEventArgs(changes);
                if (!await ExecuteEvent(eh, e))
                    return false;

                _owner.DataSourceAdapter.RefreshItems();
                await _owner.PrepareDataAsync(false);

                return true;
            });
        }

        /// <summary>
        /// Called when an item is moved or resized. When no resource index is given, the item keeps
        /// its current resource Id.
        /// </summary>
        [Microsoft.JSInterop.JSInvokable]
        public Task<bool> OnItemUpdatedAsync(int? resourceIndex, int itemIndex, int startDateMinutes, int endDateMinutes)
        {
            return ExecuteLock(async () =>
            {
                var item = GetItem(itemIndex);
                if (item == null)
                    return false;

                var eh = _owner.ItemUpdated;
                if (eh == null)
                    return false;

                var start = GetDate(startDateMinutes);
                var end = GetDate(endDateMinutes);
                var resource = resourceIndex.HasValue ? GetResource(resourceIndex.Value) : null;

                var changes = _owner.DataSourceAdapter!.GetChanges(item.Item, resource?.Resource.Id ?? item.Item.ResourceId, start, end);
                if (changes.IsEmpty)
                    return false;

                var e = new UIItemUpdatedEventArgs(item.Item.Item, changes);
                if (!await ExecuteEvent(eh, e))
                    return false;

                _owner.DataSourceAdapter.RefreshItems();
                await _owner.PrepareDataAsync(false);

                return true;
            });
        }

        /// <summary>
        /// Looks up by the 1-based ResourceLayout Id, not by list position. Returns null when
        /// nothing matches.
        /// </summary>
        private ResourceLayout GetResource(int resourceIndex)
        {
            return _owner._resources.FirstOrDefault(x => x.Id == resourceIndex);
        }

        /// <summary>
        /// Searches the all-day or month list first, then the timed list. Ids come from one counter
        /// in PrepareItems, so only split halves share an Id. Returns null when there is no
        /// adapter.
        /// </summary>
        private ItemLayout GetItem(int itemIndex)
        {
            if (_owner.DataSourceAdapter == null)
                return null;

            return _owner._daysItems.FirstOrDefault(x => x.Id == itemIndex)
                   ?? _owner._items.FirstOrDefault(x => x.Id == itemIndex);
        }

        /// <summary>
        /// Non-reentrant guard: returns false at once while another guarded action runs, and always
        /// clears the flag, even when the action throws.
        /// </summary>
        private async Task<bool> ExecuteLock(Func<Task<bool>> action)
        {
            if (_executing)
                return false;

            _executing = true;
            try
            {
                return await action();
            }
            finally
            {
                _executing = false;
            }
        }

        /// <summary>
        /// Runs the handler through the component's InvokeAsync and returns whatever the handler
        /// invocation reports. Callers use false to skip the reload.
        /// </summary>
        private async Task<bool> ExecuteEvent<T>(EventHandler<T> eh, T e) where T : UIEventArgs
        {
            bool result = true;
           
            await _owner.InvokeAsync(async () =>
            {
                result = await eh.InvokeAsync(_owner, e, _owner.Section);
            });
            
            return result;
        }
    }

    /// <summary>
    /// Subtrees that are refreshed separately from the whole control. Their rendered elements are
    /// passed to the script's rebuildItems call as containers and item hosts.
    /// </summary>
    private readonly RenderTreeComponent _viewHeaderAllDayItemsContainer = new(true);
    private readonly RenderTreeComponent _viewHeaderAllDayItems = new(true);
    private readonly RenderTreeComponent _viewContentDaysItemsContainer = new(true);
    private readonly RenderTreeComponent _viewContentMonthItemsContainer = new(true);
    private readonly RenderTreeComponent _viewContentItems = new(true);
    private readonly RenderTreeComponent _loading = new(true);
    private SchedulerControl.Navigation _navigation;
    /// <summary>
    /// Defaults to a seven-day window starting today, which IntervalDaysRange reads as 7 days in
    /// the Days view.
    /// </summary>
    private DateTimeRangeValue _interval = new(DateTime.Today, DateTime.Today.AddDays(6));
    private SchedulerDataSourceAdapter _adapter;
    private bool _grouping;
    /// <summary>
    /// Minutes per row in the days grid. The setter keeps it between 1 and 20 and makes it a
    /// divisor of 60.
    /// </summary>
    private int _dayViewGridSizeInMinutes = 15;
    private SchedulerViewType _viewType;
    private IList<ResourceLayout> _resources = Array.Empty<ResourceLayout>();
    private IList<ItemLayout> _daysItems = Array.Empty<ItemLayout>();
    private IList<ItemLayout> _items = Array.Empty<ItemLayout>();
    private bool _isLoading;
    /// <summary>
    /// Incremented for each load. A load whose token is no longer current discards its results, so
    /// only the latest request updates the lists.
    /// </summary>
    private int _loadDataToken;

    /// <summary>
    /// When false, the start and end times line is left out of same-day items in the Days view.
    /// </summary>
    public bool IsItemTimeVisible { get; set; } = true;

    public event EventHandler<UIItemEventArgs> ItemClicked;
    public event EventHandler<UIItemUpdatedEventArgs> ItemUpdated;
    public event EventHandler<UIItemCreatedEventArgs> ItemCreated;
    public EventHandler IntervalChanged;
    public EventHandler ViewTypeChanged;

    /// <summary>
    /// Template keys for each part of the control. The string names select the sub-template of each
    /// region.
    /// </summary>
    internal static readonly RenderTemplate Template = new(typeof(SchedulerControl));
    internal static readonly RenderTemplate TemplateNavigation = new(typeof(SchedulerControl), nameof(Navigation));
    internal static readonly RenderTemplate TemplateView = new(typeof(SchedulerControl), "View");
    internal static readonly RenderTemplate TemplateViewHeader = new(typeof(SchedulerControl), "View.Header");
    internal static readonly RenderTemplate TemplateViewHeaderDaysTimeline = new(typeof(SchedulerControl), "View.Header.DaysTimeline");
    internal static readonly RenderTemplate TemplateViewHeaderMonthTimeline = new(typeof(SchedulerControl), "View.Header.MonthTimeline");
    internal static readonly RenderTemplate TemplateViewAllDay = new(typeof(SchedulerControl), "View.AllDay");
    internal static readonly RenderTemplate TemplateViewAllDayGrid = new(typeof(SchedulerControl), "View.AllDay.Grid");
    internal static readonly RenderTemplate TemplateViewAllDayItems = new(typeof(SchedulerControl), "View.AllDay.Items");
    internal static readonly RenderTemplate TemplateViewContent = new(typeof(SchedulerControl), "View.Content");
    internal static readonly RenderTemplate TemplateViewContentHours = new(typeof(SchedulerControl), "View.Content.Hours");
    internal static readonly RenderTemplate TemplateViewContentDays = new(typeof(SchedulerControl), "View.Content.Days");
    internal static readonly RenderTemplate TemplateViewContentItems = new(typeof(SchedulerControl), "View.Content.Items");
    internal static readonly RenderTemplate TemplateLoading = new(typeof(SchedulerControl), "Loading");
    internal static readonly RenderTemplate TemplateItem = new(typeof(SchedulerControl), "Item");

    /// <summary>
    /// Static layout of the control. Each region has a visibility predicate, so switching ViewType
    /// or _isLoading changes which tables render. The item subtrees are hidden while loading, and
    /// the loading subtree is shown only then.
    /// </summary>
    private RenderTree RenderTree => _renderTree ??= new RenderTree(Template)
    {
        AttributesRenderer = RenderAttributes,
        Content =
        {
            new RenderTree(TemplateNavigation, () => IsNavigationVisible, RenderNavigation),

            new RenderTree(TemplateView)
            {
                Content =
                {
                    new RenderTree(TemplateViewHeader)
                    {
                        Content =
                        {
                            new RenderTree(TemplateViewHeaderDaysTimeline, () => ViewType == SchedulerViewType.Days, RenderViewHeaderDaysTimeline),
                            new RenderTree(TemplateViewHeaderMonthTimeline, () => ViewType == SchedulerViewType.Month, RenderViewHeaderMonthTimeline),

                            new RenderTree(TemplateViewAllDay, () => ViewType == SchedulerViewType.Days)
                            {
                                Content =
                                {
                                    new RenderTree(TemplateViewAllDayGrid, _viewHeaderAllDayItemsContainer, () => ViewType == SchedulerViewType.Days, RenderDaysViewAllDaysGrid),
                                    new RenderTree(TemplateViewAllDayItems, _viewHeaderAllDayItems, () => !_isLoading && ViewType == SchedulerViewType.Days, RenderAllDayItems),
                                }
                            },
                        }
                    },
                    new RenderTree(TemplateViewContent)
                    {
                        Content =
                        {
                            new RenderTree(TemplateViewContentHours, _viewContentDaysItemsContainer, () => ViewType == SchedulerViewType.Days, RenderDaysViewGrid),
                            new RenderTree(TemplateViewContentDays, _viewContentMonthItemsContainer, () => ViewType == SchedulerViewType.Month, RenderMonthViewGrid),
                            new RenderTree(TemplateViewContentItems, _viewContentItems, () => !_isLoading, RenderItems),
                        }
                    }
                }
            },

            new RenderTree(TemplateLoading, _loading, () => _isLoading, RenderLoading),
        }
    };

    /// <summary>
    /// Setting the interval with no explicit view type lets SetIntervalAndViewType choose Month for
    /// ranges longer than seven days and Days otherwise.
    /// </summary>
    public DateTimeRangeValue Interval
    {
        get => _interval;
        set => SetIntervalAndViewType(null, value);
    }
    public bool IsNavigationVisible { get; set; }
    /// <summary>
    /// A change re-lays out items with a full control render, because grouping changes the table
    /// columns as well as item positions.
    /// </summary>
    public bool Grouping
    {
        get => _grouping;
        set
        {
            if (_grouping != value)
            {
                _grouping = value;
                RefreshItemsLayout(true);
            }
        }
    }
    /// <summary>
    /// Setting the view type keeps the interval and reloads through SetIntervalAndViewType.
    /// </summary>
    public SchedulerViewType ViewType
    {
        get => _viewType;
        set => SetIntervalAndViewType(value, Interval);
    }
    public int DayViewGridSizeInMinutes
    {
        get => _dayViewGridSizeInMinutes;
        set
        {
            // Clamped to 1 to 20, then raised until it divides 60. For example, 7 becomes 10, 13
            // becomes 15, 0 becomes 1 and 25 becomes 20.
            value = Math.Min(20, Math.Max(1, value));
            while (60 % value != 0)
                value++;

            if (_dayViewGridSizeInMinutes != value)
            {
                _dayViewGridSizeInMinutes = value;
                RefreshItemsLayout(true);
            }
        }
    }
    /// <summary>
    /// Null is rejected. Assigning the same instance again does nothing.
    /// </summary>
    public SchedulerDataSourceAdapter DataSourceAdapter
    {
        get => _adapter;
        set
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (!ReferenceEquals(_adapter, value))
            {
                _adapter = value;
                // Started without awaiting. Render null means the control re-renders fully only if
                // the resource set changed.
                _ = PrepareDataAsync(null);
            }
        }
    }
    /// <summary>
    /// Grouping has no effect until the adapter supplies at least one resource.
    /// </summary>
    public bool IsResourceGrouping => Grouping && _resources.Count > 0;
    /// <summary>
    /// Visible range as first day, last day and day count. Days view counts the whole days from
    /// Interval.Start to Interval.End, capped at 7, and adds one. For example, Monday to Sunday
    /// gives 6, so 7 days. Month view widens the month to full Monday-to-Sunday weeks.
    /// </summary>
    private (DateTime, DateTime, int) IntervalDaysRange
    {
        get
        {
            switch (ViewType)
            {
                case SchedulerViewType.Days:
                    var start = Interval.Start.Date;
                    // Days beyond the cap are ignored, so a longer interval shows at most 8 days
                    // from its start.
                    var count = Math.Min(7, (int)(Interval.End.Date - Interval.Start.Date).TotalDays);
                    var end = start.SafeAdd(DateTimePrecision.Day, count);

                    return new(start, end, count + 1);

                case SchedulerViewType.Month:
                    var date = IntervalMonth;
                    var time = date
                        .SafeAdd(DateTimePrecision.Month, 1)
                        .SafeAdd(DateTimePrecision.Day, -1);

                    // Moves the first of the month back to a Monday. If SafeAdd returns the same
                    // date, the loop stops instead of spinning.
                    while (date.DayOfWeek != DayOfWeek.Monday)
                    {
                        var t = date.SafeAdd(DateTimePrecision.Day, -1);
                        if (t == date)
                            break;
                        date = t;
                    }

                    // Moves the last day of the month forward to a Sunday, with the same stop when
                    // SafeAdd cannot move.
                    while (time.DayOfWeek != DayOfWeek.Sunday)
                    {
                        var t = time.SafeAdd(DateTimePrecision.Day, 1);
                        if (t == time)
                            break;
                        time = t;
                    }

                    // Inclusive count. For example, a month whose first day is a Wednesday and
                    // whose last day is a Friday gives Monday to Sunday spans of 35 days.
                    return new(date, time, (int)(time - date).TotalDays + 1);

                default:
                    throw new NotSupportedException();
            }
        }
    }
    /// <summary>
    /// Start of the month that contains Interval.Start.
    /// </summary>
    private DateTime IntervalMonth => Interval.Start.RoundTo(DateTimePrecision.Month);

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        RenderTree.Render(builder);
    }
    protected override void RenderAttributes(DynamicRenderTreeBuilder builder)
    {
        base.RenderAttributes(builder);
        // A newly captured element invalidates the script object reference. Clearing it makes
        // SendItemsForRenderAsync call the script's init again for the new element.
        builder.AddElementReferenceCapture(x =>
        {
            _scriptObjectReference?.Dispose();
            _scriptObjectReference = null;
            _elementReference = x;
        });
    }
    /// <summary>
    /// Items loaded before the control's first render (a data source set in a view model's
    /// constructor) are sent once it has rendered.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // While a load is running, PrepareDataCoreAsync sends the items itself when it finishes.
        if (firstRender && DataSourceAdapter != null && !_isLoading)
            await SendItemsForRenderAsync(true);
    }
    /// <summary>
    /// Releases the script callback object so the script can no longer call into a disposed
    /// control.
    /// </summary>
    protected override ValueTask OnComponentDisposedAsync()
    {
        _scriptObjectReference?.Dispose();
        _scriptObjectReference = null;
        return base.OnComponentDisposedAsync();
    }

    /// <summary>
    /// Buttons are created on the first render that shows navigation and then reused.
    /// </summary>
    private void RenderNavigation(DynamicRenderTreeBuilder builder)
    {
        if (_navigation == null)
            _navigation = new Navigation(this);

        builder.AddWebControl(_navigation.TodayButton);
        builder.AddWebControl(_navigation.PreviousButton);
        builder.AddWebControl(_navigation.NextButton);
        builder.AddWebControl(_navigation.OneDayViewButton);
        builder.AddWebControl(_navigation.ThreeDaysViewButton);
        builder.AddWebControl(_navigation.FiveDaysViewButton);
        builder.AddWebControl(_navigation.SevenDaysViewButton);
        builder.AddWebControl(_navigation.MonthViewButton);
    }
    /// <summary>
    /// Header row of day captions. When grouping, an extra top row holds resource captions each
    /// spanning daysCount columns, and the day captions repeat once per resource.
    /// </summary>
    private void RenderViewHeaderDaysTimeline(DynamicRenderTreeBuilder builder)
    {
        var (start, _, daysCount) = IntervalDaysRange;

        builder.OpenElement("table");

        if (IsResourceGrouping)
            RenderColumnGroups(builder, true, daysCount);

        builder.OpenElement("tbody");

        if (IsResourceGrouping)
        {
            builder.OpenElement("tr");
            // Rowspan 2 covers both header rows under the time column. The ungrouped call passes
            // 0, which writes no rowspan.
            RenderEmptyCell(2);
            RenderResourceSet(builder, daysCount);
            builder.CloseElement();
        }

        builder.OpenElement("tr");

        // Without grouping the time-column cell is emitted on the day row itself. With grouping,
        // the rowspan cell from the resource row already covers it.
        if (!IsResourceGrouping)
            RenderEmptyCell(0);

        if (IsResourceGrouping)
        {
            for (var r = 0; r < _resources.Count; r++)
                RenderCell();
        }
        else
        {
            RenderCell();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        void RenderEmptyCell(int rowSpan)
        {
            builder.OpenElement("td");

            // Each optional attribute has a Skip in its else branch, so every cell goes through
            // the same builder steps whether or not the attribute is written.
            if (rowSpan > 1)
                builder.AddAttribute("rowspan", rowSpan);
            else
                builder.Skip();

            builder.CloseElement();
        }

        void RenderCell(int colSpan = 1)
        {
            for (var i = 0; i < daysCount; i++)
            {
                var day = start.SafeAdd(DateTimePrecision.Day, i);

                builder.OpenElement("td");

                // Exact comparison with DateTime.Today, so only the midnight value of today's date
                // is marked.
                if (day == DateTime.Today)
                    builder.AddAttribute(CssClasses.SchedulerCurrentDate);
                else
                    builder.Skip();

                if (colSpan > 1)
                    builder.AddAttribute("colspan", colSpan);
                else
                    builder.Skip();

                builder.OpenElement("span");
                builder.AddContent(day.ToString("ddd").ToUpperFirstLetter());
                builder.CloseElement();

                builder.OpenElement("span");
                builder.AddContent(day.ToString("dd MMM"));
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }
    /// <summary>
    /// Seven weekday captions, repeated per resource when grouping, under one row of resource
    /// captions that each span 7 columns.
    /// </summary>
    private void RenderViewHeaderMonthTimeline(DynamicRenderTreeBuilder builder)
    {
        builder.OpenElement("table");

        if (IsResourceGrouping)
            RenderColumnGroups(builder, false, 7);

        builder.OpenElement("tbody");

        if (IsResourceGrouping)
        {
            builder.OpenElement("tr");
            RenderResourceSet(builder, 7);
            builder.CloseElement();
        }

        builder.OpenElement("tr");

        if (IsResourceGrouping)
        {
            for (var r = 0; r < _resources.Count; r++)
                RenderCell();
        }
        else
        {
            RenderCell();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        void RenderCell(int colSpan = 1)
        {
            for (var day = 0; day < 7; day++)
            {
                builder.OpenElement("td");
                if (colSpan > 1)
                    builder.AddAttribute("colspan", colSpan);
                else
                    builder.Skip();

                // Day 0 after default(DateTime) is a Monday, so offsets 0 to 6 give Monday to
                // Sunday names in the current culture.
                builder.AddContent(new DateTime()
                    .AddDays(day)
                    .ToString("ddd")
                    .ToUpperFirstLetter());

                builder.CloseElement();
            }
        }
    }
    /// <summary>
    /// One cell per resource, filled with the resource colour and white text, spanning colSpan
    /// columns when that is more than 1.
    /// </summary>
    private void RenderResourceSet(DynamicRenderTreeBuilder builder, int colSpan = 1)
    {
        foreach (var resource in _resources)
        {
            builder.OpenElement("td");

            var classes = new ClassAttributeValue();
            var styles = new StyleAttributeValue();
            BlazorFormsTypeConverter.AppendBackgroundColor(resource.Color, ref styles);
            BlazorFormsTypeConverter.AppendTextColor(UIColors.White, ref classes, ref styles, "text");
            builder.AddAttribute(classes);
            builder.AddAttribute(styles);

            if (colSpan > 1)
                builder.AddAttribute("colspan", colSpan);
            else
                builder.Skip();

            builder.AddContent(resource.Resource.Caption);

            builder.CloseElement();
        }
    }
    /// <summary>
    /// Content of the loading subtree, shown only while _isLoading is true.
    /// </summary>
    private void RenderLoading(DynamicRenderTreeBuilder builder)
    {
        builder.AddContent("Loading ...");
    }
    /// <summary>
    /// Single row of all-day drop cells, one per day and per resource when grouping. Each covers
    /// minutes 0 to 24 hours of its day.
    /// </summary>
    private void RenderDaysViewAllDaysGrid(DynamicRenderTreeBuilder builder)
    {
        var (start, _, daysCount) = IntervalDaysRange;

        builder.OpenElement("table");

        if (IsResourceGrouping)
            RenderColumnGroups(builder, true, daysCount);

        builder.OpenElement("tbody");
        builder.OpenElement("tr");
        builder.OpenElement("td");
        builder.CloseElement();

        if (IsResourceGrouping)
        {
            for (var r = 0; r < _resources.Count; r++)
                RenderDaySet(_resources[r].Id);
        }
        else
        {
            RenderDaySet();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        void RenderDaySet(int? resourceId = null)
        {
            for (var i = 0; i < daysCount; i++)
            {
                var day = start.SafeAdd(DateTimePrecision.Day, i);

                builder.OpenElement("td");

                if (resourceId.HasValue)
                    builder.AddAttribute("resource", resourceId);
                else
                    builder.Skip();

                // Cells carry start and end in the same minute coordinates as item attributes, so
                // a cell's range can be compared directly with an item's.
                builder.AddAttribute("start", GetMinutes(day, 0, 0));
                builder.AddAttribute("end", GetMinutes(day, 24, 0));

                builder.CloseElement();
            }
        }
    }
    /// <summary>
    /// Time grid with one tbody per hour and 60 / grid rows per hour. The first row of each hour
    /// holds the hour label, and every other cell covers one grid step of one day, or of one
    /// resource and day.
    /// </summary>
    private void RenderDaysViewGrid(DynamicRenderTreeBuilder builder)
    {
        var gridMinutes = DayViewGridSizeInMinutes;
        var (start, _, daysCount) = IntervalDaysRange;

        builder.OpenElement("table");

        if (IsResourceGrouping)
            RenderColumnGroups(builder, true, daysCount);

        for (var h = 0; h < 24; h++)
        {
            builder.OpenElement("tbody");
            for (var m = 0; m < 60; m += gridMinutes)
            {
                builder.OpenElement("tr");

                if (m == 0)
                {
                    var time = new DateTime().AddHours(h);
                    builder.OpenElement("td");
                    // With a 15-minute grid each hour has 4 rows, so the label spans 4 rows.
                    builder.AddAttribute("rowspan", 60 / gridMinutes);
                    builder.AddContent(time.ToString("t"));
                    builder.CloseElement();
                }

                if (IsResourceGrouping)
                {
                    for (var r = 0; r < _resources.Count; r++)
                        RenderHoursCells(_resources[r].Id, h, m);
                }
                else
                {
                    RenderHoursCells(null, h, m);
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        void RenderHoursCells(int? resource, int hour, int minutes)
        {
            for (var i = 0; i < daysCount; i++)
            {
                var day = start.SafeAdd(DateTimePrecision.Day, i);

                builder.OpenElement("td");

                if (resource.HasValue)
                    builder.AddAttribute("resource", resource);
                else
                    builder.Skip();

                builder.AddAttribute("start", GetMinutes(day, hour, minutes));
                // The last step of an hour reaches the next hour. For example, 23:45 with a
                // 15-minute step ends at 24:00, the start of the next day.
                builder.AddAttribute("end", GetMinutes(day, hour, minutes + gridMinutes));

                builder.CloseElement();
            }
        }
    }
    /// <summary>
    /// Month grid with one row per week and seven day cells per resource. Each cell spans its whole
    /// day in minutes and is captioned with the day number.
    /// </summary>
    private void RenderMonthViewGrid(DynamicRenderTreeBuilder builder)
    {
        var (start, _, daysCount) = IntervalDaysRange;
        // IntervalDaysRange always spans whole weeks in Month view, so this division leaves no
        // remainder.
        var weekCount = daysCount / 7;
        var month = IntervalMonth.Month;

        builder.OpenElement("table");

        if (IsResourceGrouping)
            RenderColumnGroups(builder, false, 7);

        builder.OpenElement("tbody");

        for (var w = 0; w < weekCount; w++)
        {
            builder.OpenElement("tr");

            if (IsResourceGrouping)
            {
                for (var r = 0; r < _resources.Count; r++)
                    RenderDays(_resources[r].Id, w);
            }
            else
            {
                RenderDays(null, w);
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        void RenderDays(int? resource, int weekIndex)
        {
            for (var i = 0; i < 7; i++)
            {
                var day = start.SafeAdd(DateTimePrecision.Day, weekIndex * 7 + i);
                // Days outside the shown month also name their month, for example "30 Sep" in an
                // October view.
                var dayCaption = month == day.Month
                    ? day.Day.ToString()
                    : day.ToString("dd MMM");

                builder.OpenElement("td");
                if (resource.HasValue)
                    builder.AddAttribute("resource", resource);
                else
                    builder.Skip();

                builder.AddAttribute("start", GetMinutes(day, 0, 0));
                builder.AddAttribute("end", GetMinutes(day, 24, 0));

                if (day == DateTime.Today)
                    builder.AddAttribute(CssClasses.SchedulerCurrentDate);
                else
                    builder.Skip();

                builder.AddContent(dayCaption);

                builder.CloseElement();
            }
        }
    }
    /// <summary>
    /// All-day strip of the Days view. It reuses the item template and attribute logic of the main
    /// item area.
    /// </summary>
    private void RenderAllDayItems(DynamicRenderTreeBuilder builder)
    {
        if (_daysItems.Count > 0)
        {
            builder.Foreach(_daysItems, TemplateItem, RenderItem, GetItemAttributes);
        }
    }
    /// <summary>
    /// Month view draws its items, which are all days-grid items, in the content area. Days view
    /// draws only same-date timed items there.
    /// </summary>
    private void RenderItems(DynamicRenderTreeBuilder builder)
    {
        var items = ViewType == SchedulerViewType.Month ? _daysItems : _items;
        if (items.Count > 0)
        {
            builder.Foreach(items, TemplateItem, RenderItem, GetItemAttributes);
        }
    }
    private void RenderItem(DynamicRenderTreeBuilder builder, ItemLayout item)
    {
        builder.OpenElement("h5");
        builder.AddContent(item.Item.Subject.EllipsisTo(256));
        builder.CloseElement();

        // A time line is shown only for same-date items in the Days view. Otherwise Skip(2) keeps
        // the builder steps aligned with the branch that writes the span.
        if (ViewType == SchedulerViewType.Days && item.Item.Start.Date == item.Item.End.Date && IsItemTimeVisible)
        {
            builder.OpenElement("span");
            builder.AddContent($"{item.Item.Start:t} - {item.Item.End:t}");
            builder.CloseElement();
        }
        else
        {
            builder.Skip(2);
        }

        if (!string.IsNullOrWhiteSpace(item.Item.Description))
        {
            builder.OpenElement("p");
            builder.AddTextContext(item.Item.Description.EllipsisTo(256));
            builder.CloseElement();
        }
    }
    /// <summary>
    /// Builds the data the script uses to place an item: layout Id as index, displayed minutes,
    /// optional resource, tooltip, flags for clipped or split ends, and overlap margins for timed
    /// items.
    /// </summary>
    private BlazorWebControlAttributes GetItemAttributes(ItemLayout item)
    {
        var attributes = new BlazorWebControlAttributes();

        // The resource attribute is written only when grouping, matching the grid cells, which
        // also carry a resource only then.
        if (IsResourceGrouping)
            attributes.Add("resource", item.ResourceId.ToString());
        attributes.Add("index", item.Id.ToString());
        attributes.Add("start", item.StartMinutes.ToString());
        attributes.Add("end", item.EndMinutes.ToString());
        if (!string.IsNullOrEmpty(item.Item.Subject))
            attributes.Add("title", $"{item.Item.Subject?.EllipsisTo(128)}\n{item.Item.Start:t} - {item.Item.End:t}\n\n{item.Item.Description?.EllipsisTo(128)}");
        // Marks an item whose displayed start was moved by clipping to the view or by a week
        // split.
        if (item.RealStartMinutes != item.StartMinutes)
            attributes.Add("before-start", string.Empty);
        if (item.RealEndMinutes != item.EndMinutes)
            attributes.Add("after-end", string.Empty);
        // Days-grid items get no margins. Their shifts come from packing too, but only timed items
        // use them.
        if (!item.DaysGridItem)
        {
            attributes.Add("margin-start", item.StartShift.ToString(CultureInfo.InvariantCulture));
            attributes.Add("margin-end", item.EndShift.ToString(CultureInfo.InvariantCulture));
        }
        if (!item.Item.Color.IsDefault)
            BlazorFormsTypeConverter.AppendBackgroundColor(item.Item.Color, ref attributes.Style);

        return attributes;
    }

    /// <summary>
    /// Builds one ResourceLayout per data resource with Ids starting at 1. The out flag reports
    /// whether the Id and caption sequence differs from the current resources.
    /// </summary>
    private IList<ResourceLayout> PrepareResources(IList<SchedulerDataResource> resources, out bool haChanged)
    {
        // At this point the variable holds true when count, Ids and captions all match in order.
        // The next line turns it into "changed".
        haChanged = _resources.Count == resources.Count &&
                  _resources.Select(x => new
                  {
                      x.Resource.Id,
                      x.Resource.Caption
                  }).SequenceEqual(resources.Select(x => new
                  {
                      x.Id,
                      x.Caption
                  }));
        haChanged = !haChanged;
        int index = 0;
        var list = new List<ResourceLayout>();
        UIColor[] colors = null;
        foreach (var resource in resources)
        {
            colors ??= new[] { UIColors.Purple, UIColors.Red, UIColors.Green, UIColors.Blue, UIColors.Teal, UIColors.Orange };
            // Index is incremented before use, so the first resource gets Id 1 and colours[1],
            // Red. The sixth gets colours[0], Purple, and the palette repeats every six.
            var r = new ResourceLayout(++index, resource)
            {
                Color = colors[index % colors.Length]
            };
            list.Add(r);
        }

        return list;
    }
    /// <summary>
    /// Asks the adapter to re-read each shown item. A changed time or resource triggers a full
    /// re-layout, while a data-only change just re-renders the current layout.
    /// </summary>
    public void RefreshItems()
    {
        if (_items.Count == 0 && _daysItems.Count == 0)
            return;

        var refresh = false;
        var itemsModified = false;

        foreach (var layout in _daysItems.Concat(_items))
        {
            // Split halves share the same data item, so that item is refreshed once per half.
            var (layoutChanged, dataModified) = DataSourceAdapter.RefreshItem(layout.Item);
            if (layoutChanged)
                layout.RefreshInterval();

            refresh |= layoutChanged;
            itemsModified |= dataModified;
        }

        if (refresh)
            RefreshItemsLayout();
        else if (itemsModified)
            RefreshItemsData();
    }
    /// <summary>
    /// Recomputes layout from the data items already loaded, without asking the adapter. It is
    /// async void with a catch-all, so callers cannot await it and failures are dropped.
    /// </summary>
    private async void RefreshItemsLayout(bool fullControlRender = false)
    {
        // With fullControlRender the control still re-renders when there are no items, because
        // grouping or grid size changes alter the tables.
        if (!fullControlRender && _items.Count == 0 && _daysItems.Count == 0)
            return;

        try
        {
            var (start, _, count) = IntervalDaysRange;
            var end = start.SafeAdd(DateTimePrecision.Day, count);
            // Distinct merges split halves back into single data items before they are laid out
            // again.
            var rawItems = _daysItems.Concat(_items).Select(x => x.Item).Distinct().ToList();
            // Re-calc layout

            (_daysItems, _items) = PrepareItems(_resources, rawItems, start, end);
            await SendItemsForRenderAsync(fullControlRender);
        }
        catch
        {
        }
    }
    private async void RefreshItemsData()
    {
        try
        {
            await SendItemsForRenderAsync();
        }
        catch
        {
        }
    }
    /// <summary>
    /// Resets items, marks loading when an adapter is present and rebuilds resources, then starts a
    /// fresh load. Render true forces a full render, false only refreshes the loading subtree, and
    /// null renders fully only if resources changed.
    /// </summary>
    private async Task PrepareDataAsync(bool? render = true)
    {
        _isLoading = DataSourceAdapter != null;
        _daysItems = Array.Empty<ItemLayout>();
        _items = Array.Empty<ItemLayout>();
        _resources = PrepareResources(DataSourceAdapter?.Resources ?? Array.Empty<SchedulerDataResource>(), out var haChanged);

        var task = Task.CompletedTask;

        // The load is started before rendering so the loading state and the new token are in place
        // when the render happens.
        if (_isLoading)
            task = PrepareDataCoreAsync(++_loadDataToken, _resources);

        if (render ?? haChanged)
            StateHasChanged();
        else
            _loading.RequestRefresh();

        await task;
    }
    /// <summary>
    /// Loads data for the visible range off the render path. Any exception is swallowed and leaves
    /// both lists empty, and a stale token discards all results.
    /// </summary>
    private async Task PrepareDataCoreAsync(int loadDataToken, IList<ResourceLayout> resources)
    {
        var (start, _, count) = IntervalDaysRange;
        var end = start.SafeAdd(DateTimePrecision.Day, count);
        IList<ItemLayout> dayItems = null;
        IList<ItemLayout> items = null;

        try
        {
            await UITaskFactory.Run(async () =>
            {
                await DataSourceAdapter.PrepareAsync(start, end);

                // The interval or adapter may have changed during PrepareAsync. Checking the token
                // here avoids laying out items for a range no longer shown.
                if (loadDataToken == _loadDataToken)
                {
                    var rawItems = DataSourceAdapter.GetItems(start, end);

                    // Layout prepare

                    (dayItems, items) = PrepareItems(resources, rawItems, start, end);
                }
            });
        }
        catch
        {
        }
        finally
        {
            // Only the current load clears the loading flag and renders, so an older load
            // finishing late cannot overwrite newer state.
            if (loadDataToken == _loadDataToken)
            {
                _daysItems = dayItems ?? Array.Empty<ItemLayout>();
                _items = items ?? Array.Empty<ItemLayout>();
                _isLoading = false;
                await SendItemsForRenderAsync();
                _loading.RequestRefresh();
            }
        }
    }
    /// <summary>
    /// Converts data items overlapping the range from start up to, but not including, end into
    /// layouts. Multi-date items, and all items in Month view, go to the first list and the rest to
    /// the second. Both lists are packed, and Month view items are split at week ends.
    /// </summary>
    private (IList<ItemLayout> DayItems, IList<ItemLayout> Items) PrepareItems(IList<ResourceLayout> resources, IList<SchedulerDataItem> rawItems, DateTime start, DateTime end)
    {

        var id = 0;
        var dayItems = new List<ItemLayout>();
        var items = new List<ItemLayout>();
        var resourcesById = resources.ToDictionary(x => x.Resource.Id);
        // Sort order: visible start day ascending, then visible end day descending, so longer
        // spans come first, then exact start ascending, then exact end descending.
        foreach (var item in rawItems
                     .Where(x => x.End > start && x.Start < end)
                     .OrderBy(x => Max(start, x.Start.RoundTo(DateTimePrecision.Day)))
                     .ThenByDescending(x => Min(end, x.End.RoundTo(DateTimePrecision.Day)))
                     .ThenBy(x => x.Start).ThenByDescending(x => x.End))
        {
            // An item ending at midnight of the next day has a different End date and so counts as
            // a days-grid item.
            var daysGridItem = item.Start.Date != item.End.Date || ViewType == SchedulerViewType.Month;
            var list = daysGridItem ? dayItems : items;

            // Items with no resource, or a resource id not in the current set, get resource 0,
            // which matches no rendered resource column.
            var resource = item.ResourceId != null ? resourcesById.TryGetValueDefault(item.ResourceId) : null;
            var layout = new ItemLayout(item, ++id, resource?.Id ?? 0)
            {
                DaysGridItem = daysGridItem
            };

            // Clips the displayed range to the view. The unclipped range stays in RealStartMinutes
            // and RealEndMinutes.
            if (start > item.Start)
                layout.StartMinutes = GetMinutes(start);
            if (end < item.End)
                layout.EndMinutes = GetMinutes(end);

            list.Add(layout);
        }

        LayoutItems(dayItems);
        LayoutItems(items);

        // Month rows are weeks, so items crossing a Sunday/Monday boundary are cut into one piece
        // per week row. Count is re-read each pass, so inserted pieces are examined and may be cut
        // again.
        if (ViewType == SchedulerViewType.Month)
        {
            for (int i = 0; i < dayItems.Count; i++)
            {
                var item = dayItems[i];
                var itemStart = GetDate(item.StartMinutes);
                var itemEnd = GetDate(item.EndMinutes);
                var itemDuration = itemEnd - itemStart;
                // Monday is 1 and Sunday is 7. The end day comes from the last tick before the
                // end, so an item ending at midnight belongs to the previous day.
                var startDayOfWek = itemStart.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)itemStart.DayOfWeek;
                var endDayOfWek = itemEnd.AddTicks(-1).DayOfWeek == DayOfWeek.Sunday ? 7 : (int)itemEnd.AddTicks(-1).DayOfWeek;

                // An item wraps into the next week when its end weekday is before its start
                // weekday. For example, Friday to a Tuesday midnight end gives 5 > 1, so it is
                // split.
                if (itemDuration.TotalDays >= 7 || startDayOfWek > endDayOfWek)
                {
                    // Adds 8 minus the start weekday to the start day. For Friday, 5, that is 3
                    // days, which gives the following Monday.
                    var startOfNextWeek = itemStart.RoundTo(DateTimePrecision.Day)
                        .AddDays(7 - startDayOfWek + 1).RoundTo(DateTimePrecision.Day);
                    var shadowItem = item.Split(GetMinutes(startOfNextWeek));
                    // The tail goes right after its head, so week pieces stay next to each other
                    // in list order.
                    dayItems.Insert(i + 1, shadowItem);
                }
            }
        }


        return (dayItems, items);
    }
    /// <summary>
    /// Assigns overlap columns. Items are sorted by start and end, and by resource first when
    /// grouping. They are gathered into clusters of transitively overlapping items, each cluster is
    /// packed into columns, and then each item's width and offset within its day come from its
    /// column.
    /// </summary>
    private void LayoutItems(IEnumerable<ItemLayout> items)
    {
        var grouped = IsResourceGrouping;
        var orderedItems = !grouped
            ? items.OrderBy(static x => x.StartMinutes).ThenBy(static x => x.EndMinutes)
            : items.OrderBy(static x => x.ResourceId).ThenBy(static x => x.StartMinutes).ThenBy(static x => x.EndMinutes);

        // With N columns, an item in column i gets StartShift i/N and EndShift 1 - (i + span)/N.
        // For example, with N = 3, i = 0 and span 2, the shifts are 0 and 1/3.
        void PackItems(List<List<ItemLayout>> columns)
        {
            var count = (double)columns.Count;
            for (int i = 0; i < columns.Count; i++)
            {
                foreach (var item in columns[i])
                {
                    var colSpan = ExpandItem(item, i + 1, columns);
                    item.StartShift = i / count;
                    item.EndShift = 1 - (i + colSpan) / count;
                }
            }
        }
        // Counts how many columns, starting at this item's own, the item can stretch across. It
        // stops at the first later column holding any intersecting item.
        int ExpandItem(ItemLayout item, int columnsStartIndex, List<List<ItemLayout>> columns)
        {
            var result = 1; // start with colspan 1

            for (int i = columnsStartIndex; i < columns.Count; i++)
            {
                var itemsInColumn = columns[i];
                for (int j = 0; j < itemsInColumn.Count; j++)
                {
                    if (itemsInColumn[j].IntersectsWith(item))
                        return result;
                }

                result++;
            }

            return result;
        }

        var columns = new List<List<ItemLayout>>();
        // Largest end seen in the current cluster, with -1 meaning the cluster is empty.
        var prevItemEnd = -1L;
        var prevItemResourceId = -1;

        foreach (var item in orderedItems)
        {
            // && binds tighter than ||. A cluster closes when this item starts at or after the
            // cluster's largest end, or when grouping and the resource changes.
            if (prevItemEnd >= 0 && item.StartMinutes >= prevItemEnd || grouped && prevItemResourceId >= 0 && prevItemResourceId != item.ResourceId)
            {
                PackItems(columns);
                columns.Clear();
                prevItemEnd = -1;
            }

            var added = false;
            // First fit: the item joins the first column whose last item it does not overlap,
            // otherwise it opens a new column.
            foreach (var column in columns)
            {
                var lastItem = column[^1];
                if (lastItem.IntersectsWith(item))
                    continue;

                column.Add(item);
                added = true;
                break;
            }

            if (!added)
            {
                columns.Add(new List<ItemLayout>
                {
                    item
                });
            }

            if (prevItemEnd < 0 || item.EndMinutes > prevItemEnd)
                prevItemEnd = item.EndMinutes;
            prevItemResourceId = item.ResourceId;
        }

        // The final cluster is packed here because no later item closes it.
        if (columns.Count > 0)
            PackItems(columns);
    }
    /// <summary>
    /// Pushes the current layouts to the page. It re-renders either the whole control or just the
    /// item subtrees, initialises the script once per element reference, then has it rebuild item
    /// positions from the rendered containers.
    /// </summary>
    private async Task SendItemsForRenderAsync(bool fullControlRender = false)
    {
        // Before the first render no element exists to place the items in.
        if (!IsLoaded)
            return;

        // Full render is used when the tables themselves changed, such as after grouping or grid
        // size changes. Otherwise only the all-day items are flagged and the main items are
        // re-rendered and awaited.
        if (fullControlRender)
        {
            await RefreshAsync();
        }
        else
        {
            _viewHeaderAllDayItems.RequestRefresh();
            await _viewContentItems.RefreshAsync();
        }

        // Init runs only when there is no current reference. RenderAttributes and disposal clear
        // it, so init follows each new element capture.
        if (_scriptObjectReference == null)
        {
            _scriptObjectReference = Microsoft.JSInterop.DotNetObjectReference.Create(new ScriptObject(this));
            await InvokeJsVoidAsync("FenraNix.Scheduler.init", _elementReference, _scriptObjectReference).ConfigureAwait(false);
        }

        // Month view has a single grid and item area, so the second container and host pair is
        // passed as null.
        if (ViewType == SchedulerViewType.Month)
        {
            await InvokeJsVoidAsync("FenraNix.Scheduler.rebuildItems",
                _viewContentMonthItemsContainer.Element, _viewContentItems.Element,
                null, null);
        }
        else
        {
            await InvokeJsVoidAsync("FenraNix.Scheduler.rebuildItems",
                _viewHeaderAllDayItemsContainer.Element, _viewHeaderAllDayItems.Element,
                _viewContentDaysItemsContainer.Element, _viewContentItems.Element);
        }
    }

    private void GoToPrevious() => GoToPreviousOrNext(false);
    private void GoToNext() => GoToPreviousOrNext(true);
    private void GoToToday() => GoToDate(DateTime.Today);
    /// <summary>
    /// Keeps the current layout. Days view shows the same number of days starting at the date, and
    /// Month view shows the whole month containing it.
    /// </summary>
    private void GoToDate(DateTime date)
    {
        if (ViewType == SchedulerViewType.Days)
        {
            var days = IntervalDaysRange.Item3;
            var start = date.Date;
            // The end date is inclusive, so a 3-day view starting on the 10th ends on the 12th.
            var end = start.SafeAdd(DateTimePrecision.Day, days - 1);

            Interval = new DateTimeRangeValue(start, end);
        }
        else
        {
            var intervalMonth = date.RoundTo(DateTimePrecision.Month);
            var end = intervalMonth;

            end = end
                .SafeAdd(DateTimePrecision.Month, 1)
                .SafeAdd(DateTimePrecision.Day, -1);

            Interval = new DateTimeRangeValue(intervalMonth, end);
        }
    }
    /// <summary>
    /// Days view moves by the shown day count, so a Monday-to-Sunday view moves to the next or
    /// previous Monday-to-Sunday. Month view moves by one month and shows that whole month.
    /// </summary>
    private void GoToPreviousOrNext(bool next)
    {
        if (ViewType == SchedulerViewType.Days)
        {
            DateTime start;
            int days;

            (start, _, days) = IntervalDaysRange;
            start = start.SafeAdd(DateTimePrecision.Day, IntervalDaysRange.Item3 * (next ? 1 : -1));

            var end = start.SafeAdd(DateTimePrecision.Day, days - 1);

            Interval = new DateTimeRangeValue(start, end);
        }
        else
        {
            var intervalMonth = IntervalMonth.SafeAdd(DateTimePrecision.Month, next ? 1 : -1);
            var end = intervalMonth;

            end = end
                .SafeAdd(DateTimePrecision.Month, 1)
                .SafeAdd(DateTimePrecision.Day, -1);

            Interval = new DateTimeRangeValue(intervalMonth, end);
        }
    }
    /// <summary>
    /// Keeps the current start date and sets an inclusive end days-1 later. For 3,
    /// IntervalDaysRange then counts 2 days difference plus one, giving 3 days.
    /// </summary>
    private void SwitchToDaysView(int days)
    {
        var interval = new DateTimeRangeValue(Interval.Start.Date, Interval.Start.Date.SafeAdd(DateTimePrecision.Day, days - 1));
        SetIntervalAndViewType(SchedulerViewType.Days, interval);
    }
    /// <summary>
    /// Chooses the view type from the interval length when none is given, stores both values,
    /// raises change events and reloads. Fields are updated before the events, so handlers read the
    /// new values.
    /// </summary>
    private void SetIntervalAndViewType(SchedulerViewType? viewType, DateTimeRangeValue interval)
    {
        // An interval whose Duration exceeds seven days selects Month view. Otherwise it selects
        // Days view.
        viewType ??= (interval.Duration.TotalDays > 7 ? SchedulerViewType.Month : SchedulerViewType.Days);
        var vtc = viewType != ViewType;
        var ic = interval != Interval;
        if (vtc || ic)
        {
            _viewType = viewType.Value;
            _interval = interval;
            if (vtc)
                OnViewTypeChanged();
            if (ic)
                OnIntervalChanged();
            // Started without awaiting. Render true forces a full render, because the tables
            // depend on both interval and view type.
            _ = PrepareDataAsync(true);
        }
    }
    private void OnIntervalChanged()
    {
        IntervalChanged?.Invoke(this, EventArgs.Empty);
    }
    private void OnViewTypeChanged()
    {
        ViewTypeChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Inverse of GetMinutes, used to turn minute values from the script and layouts back into
    /// dates.
    /// </summary>
    private static DateTime GetDate(long minutes)
        => DateTime.MinValue.AddMinutes(minutes);
    /// <summary>
    /// Minutes since DateTime.MinValue, truncated toward zero and capped at 5_258_964_960.
    /// </summary>
    private static long GetMinutes(DateTime day)
    {
        var result = (long)(day - DateTime.MinValue).TotalMinutes;
        return Math.Min(5_258_964_960L, result);
    }
    /// <summary>
    /// Same coordinate system for a time of day on a given date. Hour 24 or minutes past 59 simply
    /// run into the next day.
    /// </summary>
    private static long GetMinutes(DateTime day, int hour, int minutes)
    {
        var result = (long)(day - DateTime.MinValue).TotalMinutes + hour * 60 + minutes;
        return Math.Min(5_258_964_960L, result);
    }
    /// <summary>
    /// Used by the sort in PrepareItems to keep day keys inside the visible range.
    /// </summary>
    private static DateTime Min(DateTime d1, DateTime d2)
        => d1 < d2 ? d1 : d2;
    private static DateTime Max(DateTime d1, DateTime d2)
        => d1 > d2 ? d1 : d2;
}
