/*
 * Holds the chat client, the user's chat rights and a connection status that raises an event when
 * it changes. Startup creates the client and loads per-user chat settings from the database, then
 * a background task refreshes employees, loads conversations and marks the chat connected.
 * Notification handlers elsewhere act only once that connected status is set.
 */
using System;
using System.Threading.Tasks;
using VPhone.Data;
using VPhone.Data.Allaren;
using VPhone.Framework;
using VPhone.Logic;
using VPhone.Logic.Chat;
using VPhone.ResourcesClasses;
using VPhone.Settings;

namespace VPhone {
    partial class Program {
        private static ChatStatus _chatStatus;

        public static event EventHandler ChatStatusChanged;
        public static bool CanAccessChat { get; private set; }
        public static bool CanCreateEditChannel { get; private set; }
        public static IAllarenChat Chat { get; private set; }
        public static ChatStatus ChatStatus {
            get => _chatStatus;
            set {
                // Assigning the current value again raises no event.
                if (_chatStatus != value) {
                    _chatStatus = value;
                    ChatStatusChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Both checks are needed: the client exists right after initialization, but the status
        /// becomes Connected only when the background load finishes.
        /// </summary>
        public static bool ChatEnabled => Chat != null && ChatStatus == ChatStatus.Connected;

        private static void InitializeChat() {
            try {
                ApplicationSettings.ChatSettings.LastUsedDateTime = DateTime.Now;
                ApplicationInfo.ChatAttachmentsSettings = Database.GetChatAttachmentSettings();
                ApplicationInfo.GetChatObjectAutoPublicMessage = Database.GetChatObjectAutoPublicMessage();

                Chat = new AllarenChat(ApplicationInfo.AllarenUserId);
            }
            catch (Exception e) {
                // Logged and rethrown wrapped, so startup treats a chat failure as fatal.
                LogManager.Log(null, ExceptionNames.ChatException);
                throw new Exception(ExceptionNames.ChatException, e);
            }
        }
        private static void LoadChatOnBackground() {
            // If loading throws, the status is never set to Connected and chat stays disabled.
            var task = new Task(() => {
                AllarenData.RefreshEmployees(false);

                Chat.LoadConversation(false, null);
                ChatStatus = ChatStatus.Connected;
            });
            task.Start();
        }
    }
}
