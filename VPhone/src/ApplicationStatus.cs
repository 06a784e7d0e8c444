/*
 * Keeps the window title, tray tooltip, balloon text and tray icon set in step with chat and VoIP
 * state. Initialize subscribes to chat and VoIP events so that each change calls RefreshStatuses,
 * which rebuilds every status from the live chat room and phone line and then raises
 * StatusChanged. Two locks are used: one serializes the whole rebuild, the other guards the fields
 * that the public getters read, so readers see one consistent snapshot. The UI calls
 * MarkBalloonTipStatusAsShown after showing the balloon, so the same text does not pop up again.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;

using VPhone.Framework;
using VPhone.Logic.Chat;
using VPhone.Logic.Media;
using VPhone.Resources;

namespace VPhone
{
    public static class ApplicationStatus
    {
        #region Fields

        /// <summary>
        /// Guards the status fields shared between the getters and the final step of
        /// RefreshStatuses.
        /// </summary>
        private static object s_readWriteLocker = new object();
        /// <summary>
        /// Serializes whole rebuilds; the read/write lock is always taken inside it, never the
        /// other way round.
        /// </summary>
        private static object s_refreshLocker = new object();

        private static string m_titleStatus = null;
        private static string m_notifyIconStatus = null;
        private static string m_balloonTipStatus = null;

        private static bool m_newChatMessagees = false;
        private static bool m_incomingCallRinging = false;

        /// <summary>
        /// Persists between refreshes so that events that are neither a receipt nor a read keep the
        /// previous decision on whether the balloon is due.
        /// </summary>
        private static bool m_needToShowBalloonTipStatus = false;

        private static Icon[] s_iconAnimationSetStandard;
        private static Icon[] s_iconAnimationSetChat;
        private static Icon[] s_iconAnimationSetCall;
        /// <summary>
        /// Points to one of the three arrays above and is swapped as a whole, never modified in
        /// place.
        /// </summary>
        private static Icon[] s_iconAnimationSet;

        #endregion

        #region Events

        public static event EventHandler StatusChanged;

        #endregion

        #region Public Properties

        public static string TitleStatus
        {
            get
            {
                // Before the first refresh the title falls back to the product name and login.
                lock (s_readWriteLocker)
                    return m_titleStatus ?? (ApplicationInfo.ProductName + " - " + ApplicationInfo.AllarenUserLogin);
            }
        }

        public static string NotifyIconStatus
        {
            get { lock (s_readWriteLocker) return m_notifyIconStatus; }
        }

        public static string BalloonTipStatus
        {
            get { lock (s_readWriteLocker) return m_balloonTipStatus; }
        }

        public static bool HasNewChatMessages
        {
            get { lock (s_readWriteLocker) return m_newChatMessagees; }
        }

        public static bool IncomingCallRinging
        {
            get { lock (s_readWriteLocker) return m_incomingCallRinging; }
        }

        public static Icon[] IconAnimationSet
        {
            get { lock (s_readWriteLocker) return s_iconAnimationSet; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with the single-icon set and the product name as the tooltip, so the getters
        /// return usable values before any refresh.
        /// </summary>
        static ApplicationStatus()
        {
            s_iconAnimationSetStandard = new[] { Icons.allaren_icon };
            s_iconAnimationSetChat = new[] { Icons.allaren_icon, Icons.chat_icon };
            s_iconAnimationSetCall = new[] { Icons.allaren_icon, Icons.call_icon, Icons.call2_icon };
            s_iconAnimationSet = s_iconAnimationSetStandard;

            m_notifyIconStatus = ApplicationInfo.ProductName;
        }

        #endregion

        #region Initialization

        public static void Initialize()
        {
            if (Program.CanAccessChat)
            {
                // Chat handlers are attached only if a chat object exists when this runs; a chat
                // created later gets only the status-changed handler.
                Program.ChatStatusChanged += (s, e) => RefreshStatuses();

                var chat = Program.Chat;
                if (chat != null)
                {
                    // The messageRead flag distinguishes a receipt (plays a sound, may show the
                    // balloon) from a read (hides it).
                    chat.Room.MessageReceived += (s, e) => RefreshStatuses(messageRead: false);
                    chat.Room.MessageRead += (s, e) => RefreshStatuses(messageRead: true);
                }
            }

            if (Program.CanAccessVoip)
            {
                Program.VoipStatusChanged += (s, e) => RefreshStatuses();

                var voip = Program.Voip;
                if (voip != null)
                    voip.PhoneCallStateChanged += (s, e) => RefreshStatuses();
            }
        }

        #endregion

        #region Methods

        public static void MarkBalloonTipStatusAsShown()
        {
            lock (s_readWriteLocker)
            {
                m_balloonTipStatus = null;
                m_needToShowBalloonTipStatus = false;
            }
        }

        #endregion

        #region Refresh

        private static void RefreshStatuses(bool? messageRead = null)
        {
            // The sound plays only for a received message, not for reads or state changes.
            if (messageRead.HasValue && !messageRead.Value)
                MediaManager.Default.PlayMessageSound();

            string titleStatus = null;
            string balloonTipStatus = null;

            int newMessages = 0;
            bool incomingCallRinging = false;

            lock (s_refreshLocker)
            {
                if (Program.CanAccessVoip)
                {
                    if (Program.Voip is Logic.Voip.Phone voip)
                    {
                        // Ringing means any incoming call on the active line in a ringing state;
                        // no active line counts as not ringing.
                        incomingCallRinging = voip.ActiveLine?.PhoneCalls.Any(x => x.IsIncoming && Ozeki.VoIP.CallStateEx.IsRinging(x.State)) == true;

                        var voipUserDisplayName = Program.Voip.UserDisplayName;
                        if (!string.IsNullOrEmpty(voipUserDisplayName))
                            titleStatus = $"(VoIP: {voipUserDisplayName})";
                    }
                }

                if (Program.CanAccessChat)
                {
                    var chat = Program.Chat;
                    if (chat != null)
                    {
                        // newMessages counts every new message, while the balloon and title below
                        // only use conversations with notifications enabled.
                        if ((newMessages = chat.Room.NewMessageCount) > 0)
                        {
                            var chatMessages = chat.Room.TopNewMessages.Where(x => x.Conversation.WithNotifications).ToList();
                            if (chatMessages.Count > 0)
                            {
                                var balloonTipStatusChatSb = new StringBuilder();
                                // Takes up to three messages and reverses them. Example: five
                                // qualifying messages give three lines of "time - login:\ntext"
                                // with text cut to 55 characters, followed by "\n...".
                                balloonTipStatusChatSb.AppendMany("\n", chatMessages.Take(3).Reverse(),
                                    item => $"{item.SendDateTime.Value.GetMinimalTimeString()} - {item.Sender.Login}:\n{item.Message.EllipsisTo(55)}");

                                if (chatMessages.Count > 3)
                                    balloonTipStatusChatSb.Append($"\n...");

                                balloonTipStatus = balloonTipStatusChatSb.ToString();
                                // When chat messages exist, this replaces the VoIP part of the
                                // title.
                                titleStatus = AllarenDataHelper.JoinWithoutNullOrEmpty(" ", $"(chat - {chatMessages.Count} { (chatMessages.Count == 1 ? "nowa wiadomość" : "nowe wiadomości") })");
                            }
                        }
                    }
                }

            lock (s_readWriteLocker)
            {
                // Receipt sets the flag, read clears it, any other refresh keeps the earlier
                // value; empty text always clears it.
                m_needToShowBalloonTipStatus = !string.IsNullOrEmpty(balloonTipStatus) && (messageRead is null ? m_needToShowBalloonTipStatus : !messageRead.Value);
                m_balloonTipStatus = m_needToShowBalloonTipStatus ? balloonTipStatus : null;

                // Re-entering the same lock through the getter is allowed, since C# locks are
                // reentrant.
                m_notifyIconStatus = BalloonTipStatus ?? ApplicationInfo.ProductName;
                m_incomingCallRinging = incomingCallRinging;
                m_newChatMessagees = newMessages > 0;
                m_titleStatus = AllarenDataHelper.JoinWithoutNullOrEmpty(" ", ApplicationInfo.ProductName + " - " + ApplicationInfo.AllarenUserLogin, titleStatus);
                // Priority order: ringing call, then unread chat, then the plain icon.
                s_iconAnimationSet = m_incomingCallRinging ? s_iconAnimationSetCall : (m_newChatMessagees ? s_iconAnimationSetChat : s_iconAnimationSetStandard);

            }
            }

            // Raised after both locks are released, with a null sender.
            StatusChanged?.Invoke(null, EventArgs.Empty);
        }

        #endregion
    }
}
