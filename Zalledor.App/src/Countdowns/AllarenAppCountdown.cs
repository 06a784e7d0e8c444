/*
 * Timed countdowns for automatic application close, remote disconnect from the database, and
 * messages, built by factories and started once. Start registers the countdown in a static list,
 * replacing an older one for the same event, and posts a delayed callback through the UI
 * synchronization context. It then recomputes the active countdown and raises
 * ShowCountdownRequested. When the delay ends, the callback removes the countdown, recomputes the
 * active one and, for an automatic close that was not cancelled, closes the application. Cancel
 * removes the countdown at once, and the static list is locked on itself for every access.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.UI;

namespace Zalledor.App.Countdowns
{
    public class AllarenAppCountdown
    {
        /// <summary>
        /// Raised with a null sender each time a countdown is registered and scheduled.
        /// </summary>
        public static event EventHandler ShowCountdownRequested;



        #region Static
        /// <summary>
        /// Started countdowns still waiting for their callback; countdowns that start in the past
        /// or without a synchronization context never enter this list.
        /// </summary>
        private static readonly List<AllarenAppCountdown> s_countdowns = new List<AllarenAppCountdown>();
        private static AllarenAppCountdown s_activeCountdown;

        public static AllarenAppCountdown ActiveCountdown => s_activeCountdown;
        #endregion


        #region Instance

        public AllarenAppCountdownEvent Event { get; private set; }

        public string EventId { get; private set; }
        public DateTime DateTime { get; private set; }
        public string Message { get; private set; }
        public string CountdownFormat { get; private set; }

        public Color? AppColor { get; private set; }



        #region TimeLeft / Countdown

        /// <summary>
        /// Clamped at zero: with DateTime 10:05 and now 10:00 it gives 5 minutes, and once 10:05
        /// has passed it gives zero, never a negative span.
        /// </summary>
        public TimeSpan TimeLeft { get { return AllarenDataHelper.Max(DateTime - DateTime.Now, TimeSpan.Zero); } }
        private string TimeLeftString { get { return TimeLeft.ToFriendllyString(2); } }

        /// <summary>
        /// The formatted remaining time is passed to CountdownFormat as its format argument.
        /// </summary>
        public string CountdownString { get { return CountdownFormat.ErrorSafeFormat(TimeLeftString); } }
        #endregion


        /// <summary>
        /// Every event shows a warning except a remote message with an empty message.
        /// </summary>
        public bool ShowWarrning { get { return Event != AllarenAppCountdownEvent.RemoteMessage || !string.IsNullOrEmpty(Message); } }

        #region Active / Canceled / Started

        /// <summary>
        /// Becomes false once the countdown is cancelled or its time has passed, even if the
        /// callback has not yet removed it from the list.
        /// </summary>
        public bool Active { get { return !Canceled && DateTime > DateTime.Now; } }
        public bool Canceled { get; private set; }
        public bool Started { get; private set; }
        #endregion


        #region Constructor

        /// <summary>
        /// Private, so countdowns come only from the factories below.
        /// </summary>
        private AllarenAppCountdown()
        {
        }
        #endregion


        #region Start / Cancel

        /// <summary>
        /// A second call throws. Started is set only after StartCore returns, and it becomes true
        /// even when StartCore returned without scheduling anything.
        /// </summary>
        public void Start()
        {
            if (Started) throw new InvalidOperationException();

            StartCore(this);

            Started = true;
        }
        /// <summary>
        /// Repeated calls do nothing. Canceled is set before removal, so a callback that runs later
        /// sees the flag and skips closing the application.
        /// </summary>
        public void Cancel()
        {
            if (Canceled) return;
            Canceled = true;

            CancelCore(this);
        }

        private static void StartCore(AllarenAppCountdown countdown)
        {
            AllarenGuard.ArgumentNotNull(countdown, nameof(countdown));

            var timeLeft = countdown.DateTime - DateTime.Now;

            // Without a synchronization context, or when the time has already passed, nothing is
            // registered or scheduled. An automatic-close countdown then closes the application at
            // once with its message, and any other event is simply dropped.
            if (!AllarenUIManager.HasSynchronizationContext || timeLeft.Ticks < 0)
            {
                if (countdown.Event == AllarenAppCountdownEvent.AutoApplicationClose)
                    AllarenAppInfo.CloseApp(true, AllarenSessionEndReason.OdlaczCzasowyNnieMaKontoAdministratora, countdown.Message);

                return;
            }

            lock (s_countdowns)
            {
                // Only one countdown per event: starting a second automatic close cancels the
                // first. Remote messages replace each other only when their EventIds match, so
                // several with different ids can coexist.
                var oldCountdown = s_countdowns.FirstOrDefault(x => x.Event == countdown.Event && (x.Event != AllarenAppCountdownEvent.RemoteMessage || x.EventId == countdown.EventId));
                if (oldCountdown != null)
                {
                    // Cancel also calls CancelCore, which takes the same lock again on this thread
                    // and removes the old countdown, so the Remove after it finds nothing.
                    oldCountdown.Cancel();
                    s_countdowns.Remove(oldCountdown);
                }

                s_countdowns.Add(countdown);
            }

            // The callback still runs for a countdown cancelled in the meantime, but then it only
            // removes the countdown again and recomputes the active one.
            AllarenUIManager.Post(timeLeft, () =>
            {
                lock (s_countdowns)
                    s_countdowns.Remove(countdown);

                SetActiveCountdown();

                if (!countdown.Canceled && countdown.Event == AllarenAppCountdownEvent.AutoApplicationClose)
                    AllarenAppInfo.CloseApp(true, AllarenSessionEndReason.OdlaczCzasowyNnieMaKontoAdministratora, countdown.Message);
            });

            SetActiveCountdown();

            ShowCountdownRequested?.Invoke(null, EventArgs.Empty);
        }
        private static void CancelCore(AllarenAppCountdown countdown)
        {
            AllarenGuard.ArgumentNotNull(countdown, nameof(countdown));

            lock (s_countdowns)
                s_countdowns.Remove(countdown);

            SetActiveCountdown();
        }
        private static void SetActiveCountdown()
        {
            lock (s_countdowns)
                s_activeCountdown = s_countdowns.OrderByDescending(x => x.Event).ThenBy(x => x.DateTime).FirstOrDefault();
        }
        #endregion

        #region Factories

        /// <summary>
        /// An empty reason is replaced by a default message built from the time remaining now.
        /// Automatic-close countdowns are shown in red.
        /// </summary>
        public static AllarenAppCountdown CreateAutoApplicationCloseCountdown(DateTime autoCloseDateTime, string reasonMessage = null)
        {
            if (string.IsNullOrEmpty(reasonMessage))
                reasonMessage = DbServiceModeOperationSettings.GetDefaultMessage(autoCloseDateTime - DateTime.Now, TimeSpan.Zero, closeApp: true, disconnectFromDb: false);

            return new AllarenAppCountdown
            {
                Event = AllarenAppCountdownEvent.AutoApplicationClose,
                DateTime = autoCloseDateTime,
                Message = reasonMessage,
                CountdownFormat = Zalledor.App.Core.Resources.Names.AllarenAppCountdown_CreateAutoApplicationCloseCountdown_Automatyczne_zamkniecie_programu_za___0__,
                AppColor = Color.Red
            };
        }
        /// <summary>
        /// Works the same way as the close factory, but the default message describes a database
        /// disconnect rather than closing the application.
        /// </summary>
        public static AllarenAppCountdown CreateRemoteDisconnectFromDatabaseCountdown(DateTime disconnectDateTime, string reasonMessage = null)
        {
            if (string.IsNullOrEmpty(reasonMessage))
                reasonMessage = DbServiceModeOperationSettings.GetDefaultMessage(disconnectDateTime - DateTime.Now, TimeSpan.Zero, closeApp: false, disconnectFromDb: true);

            return new AllarenAppCountdown
            {
                Event = AllarenAppCountdownEvent.RemoteDisconnectFromDatabase,
                DateTime = disconnectDateTime,
                Message = reasonMessage,
                CountdownFormat = Zalledor.UI.Core.Resources.Names.AllarenAppCountdown_CreateRemoteDisconnectFromDatabaseCountdown_Zdalne_rozlaczenie_z_baza_danych_za_0_,
                AppColor = Color.Red
            };
        }
        /// <summary>
        /// Message and format must be non-empty, and the colour may be null.
        /// </summary>
        public static AllarenAppCountdown CreateMessageCountdown(DateTime countdownDateTime, string countdownMessage, string countdownFormat, Color? countdownColor)
        {
            AllarenGuard.ArgumentNotNullOrEmpty(countdownMessage, nameof(countdownMessage));
            AllarenGuard.ArgumentNotNullOrEmpty(countdownFormat, nameof(countdownFormat));

            return new AllarenAppCountdown
            {
                Event = AllarenAppCountdownEvent.Message,
                DateTime = countdownDateTime,
                Message = countdownMessage,
                CountdownFormat = countdownFormat,
                AppColor = countdownColor
            };
        }

        #endregion

        #endregion
    }
}
