/*
 * Adapts the DevExpress scheduler to ISchedulerViewControl. The constructor builds a new storage,
 * maps its appointment and resource fields onto SchedulerDataItem and SchedulerDataResource, and
 * fixes the display options of the views. Setting DataSourceAdapter then binds the adapter's items
 * and resources to that storage. When the scheduler fetches appointments for an interval, the
 * adapter prepares that range first while the caller blocks. During drawing, each appointment's
 * bound row sets its back colour, status and icon, and some day headers get a week-number suffix.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Drawing;
using FenraNix.UI.Adapters;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Views
{
    class DvSchedulerControl : SchedulerControl, ISchedulerViewControl
    {
        /// <summary>
        /// Stays null until DataSourceAdapter is set; the fetch handler handles that case by
        /// skipping preparation.
        /// </summary>
        private SchedulerDataSourceAdapter _dataSourceAdapter;
        private bool _timeRulerAdded;

        public IControlVisualController VisualController { get; }

        public event EventHandler<UIItemEventArgs> ItemClicked;
        public event EventHandler<UIItemUpdatedEventArgs> ItemUpdated;
        public event EventHandler<UIItemCreatedEventArgs> ItemCreated;

        /// <summary>
        /// Reads and writes the scheduler's LimitInterval, converting both ways between the
        /// DevExpress interval type and DateTimeRangeValue.
        /// </summary>
        public DateTimeRangeValue Interval
        {
            get => DevFormsTypeConverter.ToInterval(LimitInterval);
            set => LimitInterval = DevFormsTypeConverter.ToInterval(value);
        }

        public bool Grouping { get; set; } = false;
        public int DayViewGridSizeInMinutes { get; set; }

        public SchedulerDataSourceAdapter DataSourceAdapter
        {
            get => _dataSourceAdapter;
            set
            {
                // Null is rejected, so this setter cannot clear the adapter once it is set.
                // Setting the same instance again does not rebind.
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                if (_dataSourceAdapter != value)
                {
                    _dataSourceAdapter = value;
                    // Both data sources change inside one BeginUpdate/EndUpdate pair, and the
                    // finally block closes the update even if an assignment throws.
                    Storage.BeginUpdate();
                    try
                    {
                        Storage.Resources.DataSource = _dataSourceAdapter.Resources;
                        Storage.Appointments.DataSource = _dataSourceAdapter.Items;
                    }
                    finally
                    {
                        Storage.EndUpdate();
                    }
                }
            }
        }

        public DvSchedulerControl()
        {
            VisualController = new WinFormsControlInfo(this);

            // BeginInit and EndInit bracket the whole setup, so the property changes below are
            // applied as one initialization.
            BeginInit();

            Storage = new SchedulerStorage();
            Storage.FetchAppointments += OnFetchAppointments;
            QueryWorkTime += OnQueryWorkTime;

            GanttView.Enabled = false;

            Views.DayView.AllDayAreaScrollBarVisible = false;
            Views.FullWeekView.AllDayAreaScrollBarVisible = false;
            Views.FullWeekView.Enabled = true;
            Views.TimelineView.TimelineScrollBarVisible = false;
            Views.WorkWeekView.AllDayAreaScrollBarVisible = false;

            // Start and end times are hidden on appointments in all six views.
            DayView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            WorkWeekView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            WeekView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            FullWeekView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            MonthView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;
            TimelineView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Never;

            DayView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            WorkWeekView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            WeekView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            FullWeekView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            MonthView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;
            TimelineView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Never;

            // The day and week style views page through up to 10 resources at a time, and the
            // timeline through 5.
            DayView.ResourcesPerPage = 10;
            WorkWeekView.ResourcesPerPage = 10;
            WeekView.ResourcesPerPage = 10;
            FullWeekView.ResourcesPerPage = 10;
            MonthView.ResourcesPerPage = 10;
            TimelineView.ResourcesPerPage = 5;

            // One interval, 06:00 to 22:00, is shared by the day, work-week, full-week and
            // timeline views; the week and month views are not given a work time here.
            var workTime = new TimeOfDayInterval(TimeSpan.FromHours(6), TimeSpan.FromHours(22));
            DayView.WorkTime =
            WorkWeekView.WorkTime =
            FullWeekView.WorkTime =
            TimelineView.WorkTime =
                workTime;

            Start = DateTime.Now;

            OptionsView.NavigationButtons.Visibility = NavigationButtonVisibility.Never;
            OptionsView.EnableAnimation = false;
            OptionsView.ToolTipVisibility = ToolTipVisibility.Never;
            OptionsView.ColorizeUnlabeledAppointments = false;

            OptionsCustomization.AllowInplaceEditor = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentCopy = UsedAppointmentType.None;

            OptionsRangeControl.AutoAdjustMode = true;
            OptionsRangeControl.AutoFormatScaleCaptions = false;
            OptionsRangeControl.DataDisplayType = RangeControlDataDisplayType.Auto;
            OptionsRangeControl.ThumbnailHeight = 5;

            // The field names come from nameof, so renaming a SchedulerDataItem property keeps the
            // mapping in step. GetTask reads the bound rows back as SchedulerDataItem.
            var mappings = Storage.Appointments.Mappings;
            mappings.AppointmentId = nameof(SchedulerDataItem.Id);
            mappings.ResourceId = nameof(SchedulerDataItem.ResourceId);
            mappings.Start = nameof(SchedulerDataItem.Start);
            mappings.End = nameof(SchedulerDataItem.End);
            mappings.Subject = nameof(SchedulerDataItem.Subject);
            mappings.Description = nameof(SchedulerDataItem.Description);
            mappings.PercentComplete = nameof(SchedulerDataItem.PercentComplete);

            var resourceMappings = Storage.Resources.Mappings;
            resourceMappings.Id = nameof(SchedulerDataResource.Id);
            resourceMappings.Caption = nameof(SchedulerDataResource.Caption);



            // Statuses start empty and are then created on demand, one per distinct colour, in
            // OnAppointmentViewInfoCustomizing; labels are left empty.
            Storage.Appointments.Statuses.Clear();
            Storage.Appointments.Labels.Clear();

            EndInit();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // One ruler instance is shared by the three time-grid views. It is added when the
            // first handle is created, so a recreated handle adds no further ruler.
            if (_timeRulerAdded)
                return;
            _timeRulerAdded = true;
            var timeRuler = new TimeRuler();
            Views.DayView.TimeRulers.Add(timeRuler);
            Views.FullWeekView.TimeRulers.Add(timeRuler);
            Views.WorkWeekView.TimeRulers.Add(timeRuler);
        }

        private SchedulerDataItem GetTask(Appointment appointment)
        {
            // Returns the data row behind the appointment, or null when that row is not a
            // SchedulerDataItem; the drawing overrides then leave the default look.
            return ((IPersistentObject)appointment).GetRow(Storage) as SchedulerDataItem;
        }

        private void OnFetchAppointments(object sender, FetchAppointmentsEventArgs e)
        {
            // The fetch event is synchronous, so the handler waits by blocking. Task.Run starts
            // PrepareAsync on a pool thread without the UI synchronization context, so its
            // continuations do not need the blocked UI thread. GetResult rethrows a failure
            // without wrapping it. A missing adapter, or a null task from it, gives a completed
            // task.
            Task.Run(() => DataSourceAdapter?.PrepareAsync(e.Interval.Start, e.Interval.End) ?? Task.CompletedTask).GetAwaiter().GetResult();
        }

        protected override void RaiseCustomizeAppointmentFlyout(CustomizeAppointmentFlyoutEventArgs args)
        {
            base.RaiseCustomizeAppointmentFlyout(args);

            args.ShowReminder = false;
        }

        protected override void OnAppointmentViewInfoCustomizing(object sender, AppointmentViewInfoCustomizingEventArgs e)
        {
            base.OnAppointmentViewInfoCustomizing(sender, e);

            var task = GetTask(e.ViewInfo.Appointment);
            if (task == null)
                return;

            // The back colour always comes from the task's Color, even when that colour is the
            // default.
            e.ViewInfo.Appearance.Options.UseBackColor = true;
            e.ViewInfo.Appearance.BackColor = task.Color.ToColor();

            // The status colour falls back to Color. If both are default, the view's status is
            // left unchanged.
            var statusColor = task.StatusColor;
            if (statusColor.IsDefault)
                statusColor = task.Color;

            if (!statusColor.IsDefault)
            {
                var color = statusColor.ToColor();
                // Statuses are matched by colour, so tasks that share a colour share one status
                // entry: drawing three red tasks adds one status and then reuses it twice. A new
                // status is named from the colour's string form.
                var status = Storage.Appointments.Statuses.FirstOrDefault(x => x is AppointmentStatus s && s.Color == color);
                if (status is null)
                {
                    status = Storage.Appointments.Statuses.CreateNewStatus(statusColor.ToString());
                    status.Color = color;
                    Storage.Appointments.Statuses.Add(status);
                }

                e.ViewInfo.Status = status;
            }
        }

        protected override void OnInitAppointmentImages(object sender, AppointmentImagesEventArgs e)
        {
            base.OnInitAppointmentImages(sender, e);

            var task = GetTask(e.ViewInfo.Appointment);
            if (task == null)
                return;

            if (task.Icon != null)
            {
                // Icons are converted at size 16 or larger, and an icon that converts to null adds
                // no image.
                var image = WinFormsTypesConverter.GetIconImage(task.Icon, Drawing.UIIconSize.Size16, Drawing.IconSizeSerachMode.NotLess);
                if (image != null)
                {
                    e.ImageInfoList.Add(new AppointmentImageInfo
                    {
                        Image = image
                    });
                }
            }
        }

        private void OnQueryWorkTime(object sender, QueryWorkTimeEventArgs e)
        {
        }

        protected override void RaiseCustomDrawDayHeader(CustomDrawObjectEventArgs e)
        {
            base.RaiseCustomDrawDayHeader(e);

            // No week suffix is added in the Week and Timeline views. In the full-week and month
            // views only Sunday headers get one, in the work-week view only Friday headers, and in
            // any other view every day header.
            if (ActiveViewType == SchedulerViewType.Week || ActiveViewType == SchedulerViewType.Timeline)
                return;

            if (!(e.ObjectInfo is SchedulerHeader header))
                return;

            var date = header.Interval.Start;
            if ((ActiveViewType == SchedulerViewType.FullWeek || ActiveViewType == SchedulerViewType.Month))
            {
                if (date.DayOfWeek != DayOfWeek.Sunday)
                    return;
            }
            if (ActiveViewType == SchedulerViewType.WorkWeek && date.DayOfWeek != DayOfWeek.Friday)
                return;

            // Week 1 is the first week with at least four days, weeks start on Monday, and the
            // current culture's calendar is used.
            var numWeek = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            var weekSuffix = $" (Tk {numWeek})";
            // The suffix is added only when the caption does not already end with it, so repeated
            // draws of a header do not stack it.
            if (!header.Caption.EndsWith(weekSuffix))
                header.Caption += weekSuffix;
        }

        protected override void RaiseCustomDrawTimeCell(CustomDrawObjectEventArgs e)
        {
            base.RaiseCustomDrawTimeCell(e);

            DrawCellTime(e);
        }

        protected override void RaiseCustomDrawDayViewAllDayArea(CustomDrawObjectEventArgs e)
        {
            base.RaiseCustomDrawDayViewAllDayArea(e);

            DrawCellTime(e);
        }

        private void DrawCellTime(CustomDrawObjectEventArgs e)
        {
        }
    }
}
