/*
 * Connects to the database, reads the user's access rights and subscribes to notification
 * channels, then sends each notification to chat or to program commands. The chat flags set here
 * decide which channels are joined and, later, which parts start. A per-instance command channel
 * carries plain text commands such as closing the window or placing a call. Chat notifications are
 * ignored until the chat client reports itself connected.
 */
using System;
using System.Collections.Generic;
using FenraNix.DB.Postgres;
using VPhone.Data;
using VPhone.Data.Allaren;
using VPhone.Framework;
using VPhone.Framework.Data;
using VPhone.Logic;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.Settings;
using VPhone.Windows;

namespace VPhone {
    partial class Program {
        private static DatabaseStatus _databaseStatus;

        public static event EventHandler DatabaseStatusChanged;
        public static DatabaseStatus DatabaseStatus {
            get => _databaseStatus;
            set {
                if (_databaseStatus != value) {
                    _databaseStatus = value;
                    DatabaseStatusChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Order matters: the connection must exist before rights are read, and the rights must be
        /// known before the channel list is built.
        /// </summary>
        private static void InitializeDatabase() {
            try {
                DbManager.Initialize();
                ReconnectingScreen.RegisterOnDbManager();
            }
            catch (Exception e) {
                LogManager.Log(null, ExceptionNames.DatabaseException);
                // A UserException passes through unwrapped; any other failure is wrapped under the
                // database exception name.
                if (e is UserException)
                    throw;
                throw new Exception(ExceptionNames.DatabaseException, e);
            }

            // The flags set here gate VoIP and chat initialization in MainCore and the background
            // work started at startup.
            var userAccessRights = Database.GetAccessRights(ApplicationInfo.AllarenUserId);
            CanAccessVoip = userAccessRights.CanAccessVoip;
            CanAccessChat = userAccessRights.CanAccessChat;
            CanCreateEditChannel = userAccessRights.CanCreateEditChannel;

            try {
                // Embedding the instance id makes this channel reach only this running program,
                // unlike the shared chat channels.
                var commandChanelName = $"lc_commands_{DbManager.ProgramInstanceId}";

                var channels = new List<string> { commandChanelName };
                // Without chat rights the chat channels are never joined, so their handler
                // branches never fire.
                if (CanAccessChat) {
                    channels.Add("chat");
                    channels.Add("chat_con");
                    channels.Add("chat_stat");
                    channels.Add("chat_saved");
                }

                DbManager.NotifyManager.ListenAsync(channels.ToArray());
            }
            catch (Exception e) {
                LogManager.Log(null, ExceptionNames.DatabaseException);
                throw new Exception(ExceptionNames.DatabaseException, e);
            }

            // Set only after both steps succeed; either failure throws first.
            DatabaseStatus = DatabaseStatus.Connected;
        }
        /// <summary>
        /// Chat channels carry an integer id as their payload; any other channel is treated as a
        /// command, read only when its text is non-empty.
        /// </summary>
        private static void NotifyManager_Notification(object sender, PgSqlNotificationEventArgs e) {
            if (e.Channel == "chat_stat") {
                if (!ChatEnabled)
                    return;

                var id = e.Message.TryChangeTypeDefault(0);
                Chat.SetConversationStatusChanged(id);
            }
            else if (e.Channel == "chat_con") {
                if (!ChatEnabled)
                    return;

                var id = e.Message.TryChangeTypeDefault(0);
                Chat.LoadConversation(true, id);
            }
            else if (e.Channel == "chat_saved") {
                if (!ChatEnabled)
                    return;

                // Saved-message notices are for one user; a notice naming any other user id is
                // dropped.
                if (e.Message.TryChangeTypeDefault(0) != Chat.Room.UserIdentity.Id)
                    return;

                Chat.CheckForSavedMessages();
            }
            else if (e.Channel == "chat") {
                if (!ChatEnabled)
                    return;

                var id = e.Message.TryChangeTypeDefault(0);
                Chat.CheckForNewMessages(id);
            }
            else if (!string.IsNullOrEmpty(e.Message)) {
                var message = e.Message;
                string messageData = null;

                // The command word ends at the first space and the rest is its data, so "call
                // 555,1:7" yields message "call" and data "555,1:7"; with no space the whole text
                // is the command and the data stays null.
                int separatorIndex = message.IndexOf(' ');
                if (separatorIndex >= 0) {
                    messageData = message.Substring(separatorIndex + 1);
                    message = message.Substring(0, separatorIndex);
                }

                if (message == "close_app") {
                    if (MainWindow != null) {
                        MainWindow.CloseWindow();
                    }
                }
                else if (message == "call") {
                    if (!VoipEnabled) {
                        return;
                    }

                    // Empty entries are dropped, so the first non-empty item is always taken as
                    // the number; a call with no data does nothing.
                    var data = (messageData ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (data.Length == 0)
                        return;

                    var number = data[0];
                    IdentityModel caller = null;
                    int? objectIdentityId = null;
                    int? objectId = null;
                    // Each later item is a "key:value" pair of integers; items without exactly two
                    // parts, or with unknown keys, are skipped, and a later caller key replaces an
                    // earlier one.
                    for (int i = 1; i < data.Length; i++) {
                        var item = data[i].Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (item.Length == 2) {
                            var key = item[0].TryParseDefault<int>();
                            var value = item[1].TryParseDefault<int>();

                            // Example: "555,11:42,218:9" gives number "555", an Employee caller
                            // with ID 42 and objectId 9, while objectIdentityId stays null.
                            switch (key) {
                                case 1:
                                    caller = new IdentityModel {
                                        Type = IdentityType.Client,
                                        ID = value
                                    };
                                    break;
                                case 11:
                                    caller = new IdentityModel {
                                        Type = IdentityType.Employee,
                                        ID = value
                                    };
                                    break;
                                case 35:
                                    caller = new IdentityModel {
                                        Type = IdentityType.ClientPerson,
                                        ID = value
                                    };
                                    break;
                                case 206:
                                    objectIdentityId = value;
                                    break;
                                case 218:
                                    objectId = value;
                                    break;
                            }
                        }
                    }

                    // The window is brought forward before dialing; with no phone line the command
                    // is dropped.
                    if (Voip.HasAnyLine) {
                        MainWindow.RestoreWindow();
                        // Without a caller key only the bare number is dialed; otherwise the
                        // number is attached to the caller identity.
                        if (caller == null)
                            Voip.Call(number, objectIdentityId, objectId);
                        else {
                            caller.Number = number;
                            Voip.Call(caller, objectIdentityId, objectId);
                        }
                    }
                }
            }
        }
    }
}
