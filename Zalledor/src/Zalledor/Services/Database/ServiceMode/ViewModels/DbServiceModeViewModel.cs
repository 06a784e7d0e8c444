/*
 * Wraps one service-mode operation for a window. Execute passes each line the operation reports
 * into a buffer, then sets Status to done or to the error message and notifies listeners.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using FenraNix.UI.Annotations;
using Zalledor.Data.DB.ServiceMode;

namespace Zalledor.Services.Database.ServiceMode.ViewModels
{
    /// <summary>
    /// The window of a database service-mode operation (the upgrade_db start command): runs the
    /// operation and shows what its plan logged.
    /// </summary>
    public class DbServiceModeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Lines from repeated runs accumulate here, and Log rebuilds the text from them on each
        /// read.
        /// </summary>
        private readonly StringBuilder m_log = new StringBuilder();

        public event PropertyChangedEventHandler PropertyChanged;

        public DbServiceModeOperation Operation { get; }

        [DisplayName("Status")]
        public string Status { get; private set; }

        [DisplayName("Log")]
        public string Log => m_log.ToString();

        public DbServiceModeViewModel(DbServiceModeOperation operation)
        {
            Operation = operation;
        }

        [UICommand]
        public void Execute()
        {
            try
            {
                // The run cannot be cancelled. On an exception, the lines logged so far are kept.
                Operation.Execute(x => m_log.AppendLine(x), CancellationToken.None);
                Status = "Done.";
            }
            catch (Exception ex)
            {
                Status = ex.Message;
            }
            Refresh();
        }

        /// <summary>
        /// An empty property name tells listeners that every property, Status and Log alike,
        /// changed.
        /// </summary>
        public void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

        public override string ToString() => Operation.Name;
    }
}
