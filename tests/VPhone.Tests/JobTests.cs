/*
 * Integration tests that run against a live database fixture shared through the "db" collection.
 * They check start-up arguments, the single-instance mutex, login checks, chat delivery through
 * database notifications, remote commands, employee refresh and call history. Tests that change
 * shared rows restore them in finally blocks, and then restart and resubscribe so later tests see
 * a working program.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VPhone.Data;
using VPhone.Data.Allaren;
using VPhone.Framework.Diagnostics;
using VPhone.Framework.Threading;
using VPhone.Logic.Chat;
using VPhone.Logic.Voip;
using VPhone.Models;
using Xunit;
using static VPhone.ApplicationInfo;

namespace VPhone.Tests
{
    [Collection("db")]
    public class JobTests
    {
        private readonly VPhoneDatabase m_db;

        public JobTests(VPhoneDatabase db) => m_db = db;

        [Fact]
        public void StartArguments_AndSingleInstanceKey()
        {
            // Start-up settings as the fixture left them, compared in a single tuple.
            Assert.Equal(("127.0.0.1", (ushort)5432, m_db.Name, "postgres", "postgres", "admin", Views.ViewPageType.Chat, true),
                (DbHost, DbPort, DbName, DbUser, DbPassword, AllarenUserPassword, StartView.Value, NotUseTrayMode));
            // Calling Initialize with an empty argument list throws.
            Assert.Throws<InvalidOperationException>(() => Initialize(new CommandLineArgumentCollection(new string[0])));

            ApplicationMutex Mutex() => new ApplicationMutex(typeof(ApplicationInfo).Assembly, MainContext, ApplicationMutexInstanceLevel.Local);
            bool OtherInstanceGetsIt() // on its own thread: the holder's thread re-enters a mutex
            {
                var result = true;
                // result starts as true and is overwritten with whether the new mutex got its
                // handle.
                var thread = new Thread(() => { using (var m = Mutex()) result = m.HasHandle; });
                thread.Start();
                thread.Join();
                return result;
            }
            using (var first = Mutex())
            {
                Assert.True(first.HasHandle);
                // While the first mutex is held, another thread cannot get it. Once it is
                // disposed, another thread can.
                Assert.False(OtherInstanceGetsIt());
            }
            Assert.True(OtherInstanceGetsIt());
        }

        [Fact]
        public void Start_ChecksThePasswordAsTheAppDoes()
        {
            // Started with admin's right password (kept as its MD5); kept plain it passes too, a wrong one is refused.
            var stored = DbManager.ExecuteScalar<string>("SELECT tm_haslo FROM tm_hasla WHERE tm_login = 'admin'");
            // Writes the admin password row together with its encoding method: 0 is stored as
            // given, and 1 is the format of the value saved beforehand.
            void Store(string password, int method) => DbManager.ExecuteNonQuery("UPDATE tm_hasla SET tm_haslo = {0}, tm_encmethod = {1} WHERE tm_login = 'admin'", password, method);
            try
            {
                Store("admin", 0);
                Program.StartDatabase();
                // A value differing from the right one only in letter case is refused, with the
                // message shown.
                Store("Admin", 0);
                Assert.Equal("Authorize admin user exception", Assert.Throws<Framework.UserException>(() => Program.StartDatabase()).Message);
            }
            finally
            {
                // Restores the saved value with method 1, then starts and subscribes again.
                Store(stored, 1);
                Program.StartDatabase();
                Program.Subscribe();
            }
        }

        [Fact]
        public void Start_RefusesAnInactiveUser_AsTheAppDoes()
        {
            // Admin's right password, but no longer active.
            void Active(bool active) => DbManager.ExecuteNonQuery("UPDATE tb_pracownicy SET p_czyaktywny = {0} WHERE p_login = 'admin'", active);
            try
            {
                // The account is deactivated, so start-up must fail with the same message used for
                // a wrong password.
                Active(false);
                Assert.Equal("Authorize admin user exception", Assert.Throws<Framework.UserException>(() => Program.StartDatabase()).Message);
            }
            finally
            {
                // Reactivated in finally, so a failed assertion still leaves the account usable
                // for later tests.
                Active(true);
                Program.StartDatabase();
                Program.Subscribe();
            }
        }

        [Fact]
        public async Task Chat_MessageReachesTheOtherUserByNotify_AndIsRead()
        {
            var received = new TaskCompletionSource<ChatMessage>();
            // Filters on the message text, so other traffic in the room does not complete the
            // task.
            Program.Chat.Room.MessageReceived += (s, e) => { if (e.Value.Message == "Cześć") received.TrySetResult(e.Value); };

            var sent = new ChatRoom(m_db.Anna).GetOrCreateDirectConversation(m_db.Admin).CreateMessage("Cześć", ChatMessageFormat.Text);
            sent.Send();

            // Fails unless the message arrives within 10 seconds.
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            var message = await received.Task;
            Assert.Equal((sent.Id, m_db.Anna, ChatMessageStatus.Received, 1), (message.Id, message.Sender.Id, message.Status, message.Conversation.NewMessageCount));
            // Tuple parts are evaluated left to right, so MarkAsRead runs before the unread count
            // and the stored last-read id are checked.
            Assert.Equal((true, 0, sent.Id), (message.Conversation.MarkAsRead(), message.Conversation.NewMessageCount,
                DbManager.ExecuteScalar<int?>("SELECT last_read_message_id FROM chat_conversation_user WHERE user_id = {0}", m_db.Admin)));
        }

        [Fact]
        public void Chat_ConStatSavedNotifications()
        {
            var room = Program.Chat.Room;
            var channel = ChatManager.CreateChannel("Zespół", null, null, new[] { m_db.Anna.ToString(), m_db.Admin.ToString() });
            // Each trailing comment names the notification that the step depends on. WaitFor polls
            // until the condition holds.
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel)?.Title == "Zespół")); // chat_con
            var info = ChatManager.SendMessage(channel, m_db.Anna, "Notatka", ChatMessageFormat.Text);
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel).Messages.Any(x => x.Id == info.Id))); // chat
            ChatManager.MarkAsRead(channel, m_db.Anna, info.Id); // chat_stat
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel).MemberInfos.FirstOrDefault(x => x.UserIdentity.Id == m_db.Anna)?.LastReadMessageId == info.Id));
            room.SavedConversation.LoadMoreHistory();
            ChatManager.SaveMessage(m_db.Admin, info.Id); // chat_saved
            Assert.True(VPhoneDatabase.WaitFor(() => room.SavedConversation.Messages.Any(x => x.Id == info.Id)));
        }

        [Fact]
        public void RemoteCommands_CloseAndCall()
        {
            var (window, voip) = (new RecordingWindow(), new RecordingVoip());
            (Program.MainWindow, Program.Voip, Program.VoipEnabled) = (window, voip, true);
            // Commands are sent in order on the channel for this program instance.
            foreach (var command in new[] { "call 501 502 503,35:7,206:8,218:9,x:1,11", "call 600100200", "close_app" })
                DbManager.ExecuteScalar<object>("SELECT pg_notify({0}, {1})", "lc_commands_" + DbManager.ProgramInstanceId, command);
            // Waiting for the last command, close_app, also covers the two calls sent before it.
            Assert.True(VPhoneDatabase.WaitFor(() => window.Calls.Contains("CloseWindow")));

            var (number, caller, eventId, workId) = voip.Calls[0];
            // The text before the first comma is kept as the number, spaces and all. The tagged
            // fields supply the caller's type and id 7, event 8 and work 9.
            Assert.Equal(("501 502 503", IdentityType.ClientPerson, 7, 8, 9), (number, caller.Type.Value, caller.ID.Value, eventId.Value, workId.Value));
            // A bare number gives no identity, event or work id.
            Assert.Equal(("600100200", null, null, null), voip.Calls[1]);
            // Each call command restores the window first, and the close command closes it.
            Assert.Equal(new[] { "RestoreWindow", "RestoreWindow", "CloseWindow" }, window.Calls);
        }

        [Fact]
        public void Employees_Refresh()
        {
            var data = new AllarenData();
            var changed = false;
            data.EmployeesChanged += (s, e) => changed = true;
            // The new employee is inserted directly, and RETURNING gives its id.
            var id = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_nazwisko, p_telwew) VALUES ('jan', 'Jan', 'Kowal', '101') RETURNING p_idpracownika");

            data.RefreshEmployees(false);

            var jan = data.Employees[id];
            // The display name puts the surname first. The new employee cannot chat, while the
            // fixture user can.
            Assert.Equal((true, "jan", "Kowal Jan", "101", false, true), (changed, jan.Login, jan.Name, jan.InnerPhoneNumber, jan.CanChat, data.Employees[m_db.Anna].CanChat));
        }

        [Fact]
        public void History_CallRowWithCallerIdentity()
        {
            // The client's phone list stores the number with spaces and a dash, along with other
            // text.
            var client = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_nazwa, k_telefony) VALUES ('Firma', '22 111-22-33É600') RETURNING k_idklienta");
            var call = new StandardPhoneCall(null, "221112233", true, null, 5);
            // Lookup by the plain digits finds that client as the caller.
            call.CallerIdentity = IdentityRepository.GetByTelephone(call.Number);
            HistoryRepository.Add(call);
            // Changing EventID after Add and then calling Update stores the new value on the same
            // row.
            call.EventID = 77;
            HistoryRepository.Update(call);

            // Filtering history by client id finds exactly the one row for this call.
            var row = HistoryRepository.GetList(new HistoryFilter { ClientID = client }, null, null).Single();
            Assert.Equal((call.ID.Value, true, "221112233", "Firma", 77), (row.ID, row.Incoming, row.Number, row.Name, row.EventID.Value));
        }
    }
}
