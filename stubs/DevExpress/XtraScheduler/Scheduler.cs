// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraScheduler.
// The scheduler reads appointments from its storage's data source through the mappings and lists
// those in the limit interval in a WinForms ListView (no calendar rendering of its own).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraScheduler.Drawing;

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// Maps data-source rows to appointments by property name and lists them as rows of a list
    /// view. AppointmentStorage.Read wraps each row of the data source in an Appointment, looking
    /// up the mapped member names through TypeDescriptor. SchedulerControl.RefreshData runs after
    /// the outermost EndInit, on handle creation and after the storage's outermost EndUpdate. It
    /// raises FetchAppointments and QueryWorkTime for the day, week or month from Start, then fills
    /// its ListView sorted by start. Each row's back colour comes from the AppointmentViewInfo
    /// passed to OnAppointmentViewInfoCustomizing. The view, option and resource classes only hold
    /// values that no code here reads.
    /// </summary>
    public enum SchedulerViewType { Day, WorkWeek, Week, Month, Timeline, FullWeek, Gantt, Agenda, Year }
    public enum AppointmentTimeVisibility { Auto, Always, Never }
    public enum NavigationButtonVisibility { Auto, Always, Never }
    public enum ToolTipVisibility { Standard, Always, Never }
    public enum UsedAppointmentType { All, Recurring, NonRecurring, None, Custom }
    public enum RangeControlDataDisplayType { Auto, Thumbnail, Number }

    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end) { Start = start; End = end; }
        public DateTime Start { get; }
        public DateTime End { get; }
        public bool Contains(DateTime value) => value >= Start && value < End;
        public bool IntersectsWith(DateTime start, DateTime end) => start < End && end > Start;
    }

    public class TimeOfDayInterval
    {
        public TimeOfDayInterval(TimeSpan start, TimeSpan end) { Start = start; End = end; }
        public TimeSpan Start { get; }
        public TimeSpan End { get; }
    }

    public class AppointmentStatus
    {
        public string DisplayName { get; set; }
        public Color Color { get; set; }
    }

    public class AppointmentStatusCollection : List<AppointmentStatus>
    {
        public AppointmentStatus CreateNewStatus(string displayName) => new AppointmentStatus { DisplayName = displayName };
    }

    public class AppointmentLabelCollection : List<object> { }

    public class AppointmentMappingInfo
    {
        public string AppointmentId { get; set; }
        public string ResourceId { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string PercentComplete { get; set; }
    }

    public class ResourceMappingInfo
    {
        public string Id { get; set; }
        public string Caption { get; set; }
    }

    public interface IPersistentObject
    {
        object GetRow(object storage);
    }

    /// <summary>An appointment read from a data source row.</summary>
    public class Appointment : IPersistentObject
    {
        private readonly object _row;
        internal Appointment(object row, AppointmentMappingInfo m)
        {
            _row = row;
            object Get(string member) => string.IsNullOrEmpty(member) ? null : TypeDescriptor.GetProperties(row).Find(member, true)?.GetValue(row);
            Id = Get(m.AppointmentId);
            ResourceId = Get(m.ResourceId);
            Start = Get(m.Start) is DateTime s ? s : DateTime.MinValue;
            End = Get(m.End) is DateTime e ? e : Start;
            Subject = Convert.ToString(Get(m.Subject), CultureInfo.CurrentCulture);
            Description = Convert.ToString(Get(m.Description), CultureInfo.CurrentCulture);
        }
        public object Id { get; }
        public object ResourceId { get; }
        public DateTime Start { get; }
        public DateTime End { get; }
        public string Subject { get; }
        public string Description { get; }
        object IPersistentObject.GetRow(object storage) => _row;
    }

    public class AppointmentStorage
    {
        public object DataSource { get; set; }
        public AppointmentMappingInfo Mappings { get; } = new AppointmentMappingInfo();
        public AppointmentStatusCollection Statuses { get; } = new AppointmentStatusCollection();
        public AppointmentLabelCollection Labels { get; } = new AppointmentLabelCollection();
        internal IEnumerable<Appointment> Read() =>
            ((ListBindingHelper.GetList(DataSource) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).Select(r => new Appointment(r, Mappings));
    }

    public class ResourceStorage
    {
        public object DataSource { get; set; }
        public ResourceMappingInfo Mappings { get; } = new ResourceMappingInfo();
    }

    public class FetchAppointmentsEventArgs : EventArgs
    {
        public FetchAppointmentsEventArgs(TimeInterval interval) { Interval = interval; }
        public TimeInterval Interval { get; }
        public bool ForceReloadAppointments { get; set; }
    }
    public delegate void FetchAppointmentsEventHandler(object sender, FetchAppointmentsEventArgs e);

    public class QueryWorkTimeEventArgs : EventArgs
    {
        public QueryWorkTimeEventArgs(TimeInterval interval) { Interval = interval; }
        public TimeInterval Interval { get; }
    }
    public delegate void QueryWorkTimeEventHandler(object sender, QueryWorkTimeEventArgs e);

    /// <summary>The appointments and resources of a scheduler.</summary>
    public class SchedulerStorage : Component
    {
        private int _updateCount;
        public event FetchAppointmentsEventHandler FetchAppointments;
        internal event EventHandler Changed;
        public AppointmentStorage Appointments { get; } = new AppointmentStorage();
        public ResourceStorage Resources { get; } = new ResourceStorage();
        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; Changed?.Invoke(this, EventArgs.Empty); } }
        internal void RaiseFetch(TimeInterval interval) => FetchAppointments?.Invoke(this, new FetchAppointmentsEventArgs(interval));
    }

    public class AppointmentDisplayOptions
    {
        public AppointmentTimeVisibility StartTimeVisibility { get; set; }
        public AppointmentTimeVisibility EndTimeVisibility { get; set; }
    }

    public class TimeRuler { public string Caption { get; set; } }

    public class SchedulerViewBase
    {
        public bool Enabled { get; set; } = true;
        public AppointmentDisplayOptions AppointmentDisplayOptions { get; } = new AppointmentDisplayOptions();
        public int ResourcesPerPage { get; set; }
        public TimeOfDayInterval WorkTime { get; set; } = new TimeOfDayInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(17));
        public bool AllDayAreaScrollBarVisible { get; set; }
        public bool TimelineScrollBarVisible { get; set; }
        public List<TimeRuler> TimeRulers { get; } = new List<TimeRuler>();
    }

    public class SchedulerViewRepository
    {
        public SchedulerViewBase DayView { get; } = new SchedulerViewBase();
        public SchedulerViewBase WorkWeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase WeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase FullWeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase MonthView { get; } = new SchedulerViewBase();
        public SchedulerViewBase TimelineView { get; } = new SchedulerViewBase();
        public SchedulerViewBase GanttView { get; } = new SchedulerViewBase();
    }

    public class NavigationButtonOptions { public NavigationButtonVisibility Visibility { get; set; } }

    public class SchedulerOptionsView
    {
        public NavigationButtonOptions NavigationButtons { get; } = new NavigationButtonOptions();
        public bool EnableAnimation { get; set; } = true;
        public ToolTipVisibility ToolTipVisibility { get; set; }
        public bool ColorizeUnlabeledAppointments { get; set; } = true;
    }

    public class SchedulerOptionsCustomization
    {
        public UsedAppointmentType AllowInplaceEditor { get; set; }
        public UsedAppointmentType AllowAppointmentCopy { get; set; }
    }

    public class SchedulerOptionsRangeControl
    {
        public bool AutoAdjustMode { get; set; }
        public bool AutoFormatScaleCaptions { get; set; } = true;
        public RangeControlDataDisplayType DataDisplayType { get; set; }
        public int ThumbnailHeight { get; set; }
    }

    public class CustomizeAppointmentFlyoutEventArgs : EventArgs
    {
        public CustomizeAppointmentFlyoutEventArgs(Appointment appointment) { Appointment = appointment; }
        public Appointment Appointment { get; }
        public bool ShowReminder { get; set; } = true;
    }

    public class AppointmentViewInfoCustomizingEventArgs : EventArgs
    {
        public AppointmentViewInfoCustomizingEventArgs(AppointmentViewInfo viewInfo) { ViewInfo = viewInfo; }
        public AppointmentViewInfo ViewInfo { get; }
    }

    public class AppointmentImageInfo { public Image Image { get; set; } }

    public class AppointmentImagesEventArgs : EventArgs
    {
        public AppointmentImagesEventArgs(AppointmentViewInfo viewInfo) { ViewInfo = viewInfo; }
        public AppointmentViewInfo ViewInfo { get; }
        public List<AppointmentImageInfo> ImageInfoList { get; } = new List<AppointmentImageInfo>();
    }

    public class CustomDrawObjectEventArgs : EventArgs
    {
        public CustomDrawObjectEventArgs(object objectInfo) { ObjectInfo = objectInfo; }
        public object ObjectInfo { get; }
        public bool Handled { get; set; }
    }

    /// <summary>A scheduler: the appointments of the limit interval, listed with their colours.</summary>
    public class SchedulerControl : Control, ISupportInitialize
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private SchedulerStorage _storage;
        private int _initCount;

        public SchedulerControl()
        {
            _list.Columns.Add("Start", 130);
            _list.Columns.Add("End", 130);
            _list.Columns.Add("Subject", 300);
            Controls.Add(_list);
        }

        public event QueryWorkTimeEventHandler QueryWorkTime;

        public SchedulerStorage Storage
        {
            get => _storage;
            set
            {
                if (_storage != null) _storage.Changed -= OnStorageChanged;
                _storage = value;
                if (_storage != null) _storage.Changed += OnStorageChanged;
            }
        }

        public SchedulerViewRepository Views { get; } = new SchedulerViewRepository();
        public SchedulerViewBase DayView => Views.DayView;
        public SchedulerViewBase WorkWeekView => Views.WorkWeekView;
        public SchedulerViewBase WeekView => Views.WeekView;
        public SchedulerViewBase FullWeekView => Views.FullWeekView;
        public SchedulerViewBase MonthView => Views.MonthView;
        public SchedulerViewBase TimelineView => Views.TimelineView;
        public SchedulerViewBase GanttView => Views.GanttView;
        public SchedulerViewType ActiveViewType { get; set; } = SchedulerViewType.Day;
        public DateTime Start { get; set; } = DateTime.Today;
        public TimeInterval LimitInterval { get; set; } = new TimeInterval(DateTime.MinValue, DateTime.MaxValue);
        public SchedulerOptionsView OptionsView { get; } = new SchedulerOptionsView();
        public SchedulerOptionsCustomization OptionsCustomization { get; } = new SchedulerOptionsCustomization();
        public SchedulerOptionsRangeControl OptionsRangeControl { get; } = new SchedulerOptionsRangeControl();

        public void BeginInit() => _initCount++;
        public void EndInit() { if (_initCount > 0 && --_initCount == 0) RefreshData(); }

        /// <summary>
        /// None of these hooks has a body, and only OnAppointmentViewInfoCustomizing is ever
        /// called, once for each listed appointment; the real control raises its flyout, image and
        /// custom-draw events while it paints its calendar.
        /// </summary>
        protected virtual void RaiseCustomizeAppointmentFlyout(CustomizeAppointmentFlyoutEventArgs args) { }
        protected virtual void OnAppointmentViewInfoCustomizing(object sender, AppointmentViewInfoCustomizingEventArgs e) { }
        protected virtual void OnInitAppointmentImages(object sender, AppointmentImagesEventArgs e) { }
        protected virtual void RaiseCustomDrawDayHeader(CustomDrawObjectEventArgs e) { }
        protected virtual void RaiseCustomDrawTimeCell(CustomDrawObjectEventArgs e) { }
        protected virtual void RaiseCustomDrawDayViewAllDayArea(CustomDrawObjectEventArgs e) { }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshData();
        }

        private void OnStorageChanged(object sender, EventArgs e) => RefreshData();

        /// <summary>Fetches and lists the appointments of the interval shown.</summary>
        public void RefreshData()
        {
            if (_initCount > 0 || _storage == null) return;
            var start = Start.Date;
            var end = ActiveViewType == SchedulerViewType.Month ? start.AddMonths(1) : ActiveViewType == SchedulerViewType.Day ? start.AddDays(1) : start.AddDays(7);
            var interval = new TimeInterval(start, end);
            // Handlers may set ForceReloadAppointments, but nothing reads the flag, because the
            // data source is read again on every refresh anyway.
            _storage.RaiseFetch(interval);
            QueryWorkTime?.Invoke(this, new QueryWorkTimeEventArgs(interval));
            _list.BeginUpdate();
            try
            {
                _list.Items.Clear();
                // Rows are kept when they cross LimitInterval rather than the day, week or month
                // interval just fetched, unlike the real control, which shows the appointments of
                // its visible interval; with the default limit from MinValue to MaxValue, every
                // row of the data source is listed.
                foreach (var a in _storage.Appointments.Read().Where(a => LimitInterval.IntersectsWith(a.Start, a.End)).OrderBy(a => a.Start))
                {
                    var vi = new AppointmentViewInfo(a);
                    OnAppointmentViewInfoCustomizing(this, new AppointmentViewInfoCustomizingEventArgs(vi));
                    var item = new ListViewItem(new[] { a.Start.ToString("g", CultureInfo.CurrentCulture), a.End.ToString("g", CultureInfo.CurrentCulture), a.Subject }) { Tag = a };
                    if (vi.Appearance.Options.UseBackColor) item.BackColor = vi.Appearance.BackColor;
                    _list.Items.Add(item);
                }
            }
            finally { _list.EndUpdate(); }
        }
    }
}

namespace DevExpress.XtraScheduler.Drawing
{
    public class AppointmentViewInfo
    {
        internal AppointmentViewInfo(Appointment appointment) { Appointment = appointment; }
        public Appointment Appointment { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppointmentStatus Status { get; set; }
    }

    public class SchedulerHeader
    {
        public SchedulerHeader(TimeInterval interval, string caption) { Interval = interval; Caption = caption; }
        public TimeInterval Interval { get; }
        public string Caption { get; set; }
    }
}
