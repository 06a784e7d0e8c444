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

namespace VPhone.Tests
{
    [Collection("db")]
    public class JobTests
    {
        private readonly VPhoneDatabase m_db;

        public JobTests(VPhoneDatabase db)
        {
            m_db = db;
        }

        private static void Notify(string channel, string payload) =>
            DbManager.ExecuteScalar<object>("SELECT pg_notify({0}, {1})", channel, payload);

        [Fact]
        public void StartArguments_GiveTheConnection_AndTheKeyThatRefusesASecondInstance()
        {
            Assert.Equal(("127.0.0.1", (ushort)5432, m_db.Name, "postgres", "postgres"),
                (ApplicationInfo.DbHost, ApplicationInfo.DbPort, ApplicationInfo.DbName, ApplicationInfo.DbUser, ApplicationInfo.DbPassword));
            Assert.Equal(("test", "admin", "admin"), (ApplicationInfo.AllarenProfile, ApplicationInfo.AllarenUserLogin, ApplicationInfo.AllarenUserPassword));
            Assert.Equal(Views.ViewPageType.Chat, ApplicationInfo.StartView);
            Assert.True(ApplicationInfo.NotUseTrayMode);
            Assert.Throws<InvalidOperationException>(() => ApplicationInfo.Initialize(new CommandLineArgumentCollection(new string[0])));

            // another instance asks from its own thread (a mutex is re-entrant for the thread that holds it)
            bool OtherInstanceGetsIt()
            {
                var result = true;
                var thread = new Thread(() => { using (var other = new ApplicationMutex(typeof(ApplicationInfo).Assembly, ApplicationInfo.MainContext, ApplicationMutexInstanceLevel.Local)) result = other.HasHandle; });
                thread.Start();
                thread.Join();
                return result;
            }
            using (var first = new ApplicationMutex(typeof(ApplicationInfo).Assembly, ApplicationInfo.MainContext, ApplicationMutexInstanceLevel.Local))
            {
                Assert.True(first.HasHandle);
                Assert.False(OtherInstanceGetsIt());
            }
            Assert.True(OtherInstanceGetsIt());
        }
            Assert.True(Task.Run(() => { using (var again = new ApplicationMutex(typeof(ApplicationInfo).Assembly, key, ApplicationMutexInstanceLevel.Local)) return again.HasHandle; }).Result);
        }

        [Fact]
        public void Chat_AMessageSentByOneUserReachesTheOtherThroughNotify_AndIsMarkedRead()
        {
            var received = new TaskCompletionSource<ChatMessage>();
            var room = Program.Chat.Room;
            room.MessageReceived += (s, e) => { if (e.Value.Message == "Cześć") received.TrySetResult(e.Value); };

            var anna = new ChatRoom(m_db.Anna);
            var sent = anna.GetOrCreateDirectConversation(m_db.Admin).CreateMessage("Cześć", ChatMessageFormat.Text);
            sent.Send();

            Assert.True(received.Task.Wait(10000));
            var message = received.Task.Result;
            Assert.Equal((sent.Id, m_db.Anna, ChatMessageStatus.Received), (message.Id, message.Sender.Id, message.Status));
            var conversation = message.Conversation;
            Assert.Equal(1, conversation.NewMessageCount);

            Assert.True(conversation.MarkAsRead());
            Assert.Equal(0, conversation.NewMessageCount);
            Assert.Equal(sent.Id, DbManager.ExecuteScalar<int?>("SELECT last_read_message_id FROM chat_conversation_user WHERE conversation_id = {0} AND user_id = {1}", conversation.Id, m_db.Admin));
        }

        [Fact]
        public void Chat_ConversationStatusAndSavedNotifications_RefreshTheReceiversChat()
        {
            var room = Program.Chat.Room;
            var channel = ChatManager.CreateChannel("Zespół", null, null, new[] { m_db.Anna.ToString(), m_db.Admin.ToString() });
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel)?.Title == "Zespół"));       // chat_con

            var info = ChatManager.SendMessage(channel, m_db.Anna, "Notatka", ChatMessageFormat.Text);
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel).Messages.Any(x => x.Id == info.Id)));  // chat

            ChatManager.MarkAsRead(channel, m_db.Anna, info.Id);                                          // chat_stat
            Assert.True(VPhoneDatabase.WaitFor(() => room.GetConversation(channel).MemberInfos.FirstOrDefault(x => x.UserIdentity.Id == m_db.Anna)?.LastReadMessageId == info.Id));

            room.SavedConversation.LoadMoreHistory();
            ChatManager.SaveMessage(m_db.Admin, info.Id);                                                 // chat_saved
            Assert.True(VPhoneDatabase.WaitFor(() => room.SavedConversation.Messages.Any(x => x.Id == info.Id)));
        }

        [Fact]
        public void RemoteCommands_CloseTheWindow_AndDialWithTheIdsOfTheCallPayload()
        {
            var window = new RecordingWindow();
            var voip = new RecordingVoip();
            Program.MainWindow = window;
            Program.Voip = voip;
            Program.VoipEnabled = true;
            var channel = "lc_commands_" + DbManager.ProgramInstanceId;

            Notify(channel, "call 501 502 503,35:7,206:8,218:9,x:1,11");
            Notify(channel, "call 600100200");
            Notify(channel, "close_app");
            Assert.True(VPhoneDatabase.WaitFor(() => window.Calls.Contains("CloseWindow")));

            Assert.Equal(2, voip.Calls.Count);
            var (number, caller, eventId, workId) = voip.Calls[0];
            Assert.Equal(("501 502 503", IdentityType.ClientPerson, 7, 8, 9), (number, caller.Type.Value, caller.ID.Value, eventId.Value, workId.Value));
            Assert.Equal(("600100200", null, null, null), (voip.Calls[1].Number, voip.Calls[1].Caller, voip.Calls[1].EventId, voip.Calls[1].WorkId));
            Assert.Equal(new[] { "RestoreWindow", "RestoreWindow", "CloseWindow" }, window.Calls);
        }

        [Fact]
        public void Employees_RefreshFromTheDatabase()
        {
            var data = new AllarenData();
            var changed = false;
            data.EmployeesChanged += (s, e) => changed = true;
            var id = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_nazwisko, p_telwew) VALUES ('jan', 'Jan', 'Kowal', '101') RETURNING p_idpracownika");
            DbManager.ExecuteNonQuery("INSERT INTO tb_pracownicy (p_login, p_czyaktywny) VALUES ('byly', false)");

            data.RefreshEmployees(false);

            Assert.True(changed);
            Assert.Equal(("jan", "Kowal Jan", "101", false), (data.Employees[id].Login, data.Employees[id].Name, data.Employees[id].InnerPhoneNumber, data.Employees[id].CanChat));
            Assert.True(data.Employees[m_db.Anna].CanChat);
            Assert.DoesNotContain(data.Employees.Values, x => x.Login == "byly");
        }

        [Fact]
        public void History_ACallIsWrittenWithTheCallersIdentity_AndUpdated()
        {
            var client = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_nazwa, k_telefony) VALUES ('Firma', '22 111-22-33É600') RETURNING k_idklienta");
            var call = new StandardPhoneCall(null, "221112233", true, null, 5);
            call.CallerIdentity = IdentityRepository.GetByTelephone(call.Number);
            HistoryRepository.Add(call);

            Assert.NotNull(call.ID);
            call.EventID = 77;
            HistoryRepository.Update(call);

            var row = HistoryRepository.GetList(new HistoryFilter { ClientID = client }, null, null).Single();
            Assert.Equal((call.ID.Value, true, "221112233", "Firma", 77), (row.ID, row.Incoming, row.Number, row.Name, row.EventID.Value));
            Assert.Equal(5, DbManager.ExecuteScalar<int>("SELECT vph_work FROM tb_vphone_history WHERE vph_id = {0}", call.ID));
        }
    }
}
