/*
 * Shows database and VoIP status indicators and exposes whether VoIP is enabled as a bindable
 * property. Whenever a database, VoIP or chat status event fires, it re-reads all three values
 * from Program.
 */
using System.Windows;
using System.Windows.Controls;

namespace VPhone.Views
{
    public partial class SettingsBarView : UserControl
    {
        /// <summary>
        /// Defaults to false until the first status refresh sets it.
        /// </summary>
        public static readonly DependencyProperty VoipEnabledProperty = DependencyProperty.Register(nameof(VoipEnabled), typeof(bool), typeof(SettingsBarView), new PropertyMetadata(false));

        public bool VoipEnabled
        {
            get { return (bool)GetValue(VoipEnabledProperty); }
            set { SetValue(VoipEnabledProperty, value); }
        }


        public SettingsBarView()
        {
            InitializeComponent();

            Program.DatabaseStatusChanged += (s, e) => RefreshStatuses();
            Program.VoipStatusChanged += (s, e) => RefreshStatuses();
            Program.ChatStatusChanged += (s, e) => RefreshStatuses();

            // Initial read so the indicators are correct before any status event fires.
            RefreshStatuses();
        }


        private void RefreshStatuses()
        {
            // Dispatcher.Invoke runs the update on the control's UI thread and blocks the caller
            // until it finishes, whichever thread raised the event.
            this.Dispatcher.Invoke(RefreshStatusesInner);
        }
        private void RefreshStatusesInner()
        {
            this.DSC_Database.Status = Program.DatabaseStatus;
            this.VSC_Voip.Status = Program.VoipStatus;
            this.VoipEnabled = Program.VoipEnabled;
        }
    }
}
