/*
 * Runs the Communication, work timer and Actions commands in the started app and checks the answer
 * each gives when its program, old-core dialog or licence is absent. Requests sent as database
 * notifications are checked for each signed-in user. Because xUnit shares one StartedApp across
 * the "App" collection, the test that switches users signs the admin back in from a finally block,
 * and the template test deletes its file the same way.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zalledor.App.Commands.Communication;
using Zalledor.App.Commands.Menu.Actions;
using Zalledor.App.Commands.StatusBar;
using Zalledor.App.Commands.UserWork;
using FenraNix.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Communication, work timer and Actions commands in the started app.
    /// </summary>
    [Collection("App")]
    public class CommunicationTests
    {
        private readonly StartedApp m_app;

        /// <summary>
        /// xUnit passes the collection's shared StartedApp, so anything left here, such as the
        /// signed-in user or files, is seen by the other tests.
        /// </summary>
        public CommunicationTests(StartedApp app) => m_app = app;

        [Fact]
        public void Communication_ChatNeedsItsClient_SmsAndBroadcastAreOldCoreDialogs_AndANewEmailIsNotSavedBeforeItsEditor()
        {
            // vphone/vphone.exe is not beside the app: the command's own failure.
            Assert.Equal("Nie znaleziono programu Allaren Phone", Assert.ThrowsAny<Exception>(() => m_app.Run(m_app.Command<OpenChatCommand>().Execute)).GetBaseException().Message);
            // Unlike the chat command, which throws, these end in a message that names the missing
            // old-core dialog.
            Assert.Contains("\"SMSyD\" is not available", m_app.Message(m_app.Command<SendSmsCommand>().Execute));
            Assert.Contains("\"SendBroadcastMsgD\" is not available", m_app.Message(m_app.Command<SendMessageToOnlineUsersCommand>().Execute));

            // The e-mail event is made in memory by the events controller and opened in the old core's record dialog.
            var events = Zalledor.Data.DB.DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_zdarzenia");
            // The count taken before and compared after shows that the new e-mail event was not
            // inserted when its editor could not open.
            Assert.Contains("\"Zdarzenie\" is not available", m_app.Message(m_app.Command<SendEmailCommand>().Execute));
            Assert.Equal(events, Zalledor.Data.DB.DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_zdarzenia"));
        }

        [Fact]
        public void VPhoneRequests_OnTheSignedInUsersChannel_OpenTheRecordAsTheCommandsDo()
        {
            // Sent as VPhone sends them: the record dialogs are the old core's.
            void Notify(int user, string message) => Zalledor.Data.DB.DbManager.ExecuteScalar<object>("SELECT pg_notify({0}, {1})", "lc_allaren_" + user, message);
            // Each request goes out through pg_notify on the channel 'lc_allaren_' followed by a
            // user id, as a VPhone client would send it.
            Assert.Contains("\"Pracownicy\" is not available", m_app.Message(() => Notify(1, "show ,11:1")));
            Assert.Contains("\"KlientOsoba\" is not available", m_app.Message(() => Notify(1, "add_client_person_number 600100200,35:7")));

            // Switched to Marek: his channel's request opens its record, admin's (sent first) nothing.
            var marek = Zalledor.Data.DB.DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_czyaktywny, p_uprawnieniapriv, p_firma) VALUES ('marek', 'Marek', true, 1, 1) RETURNING p_idpracownika");
            // The password row is stored as an md5 hash, the form SignIn checks against.
            Zalledor.Data.DB.DbManager.ExecuteNonQuery("INSERT INTO tm_hasla (tm_login, tm_haslo, tm_encmethod, tm_centrala) VALUES ('marek', md5('tajne'), 1, 1)");
            AccountTests.SignIn(m_app, "marek", "tajne");
            try
            {
                // Both requests run in one step, and one message is expected: the one from the new
                // user's channel. The request on channel 1 opens nothing after the switch.
                Assert.Contains("\"Klient\" is not available", m_app.Message(() => { Notify(1, "show ,11:1"); Notify(marek, "show ,1:5"); }));
            }
            finally
            {
                // Signs the admin back in for the other tests sharing the app, even if the
                // assertion failed.
                AccountTests.SignIn(m_app, "admin", "admin");
            }
        }

        [Fact]
        public void WorkTimer_IsHiddenWithoutItsLicenceFeature_AndTheStatusBarShowsNoOpenWork()
        {
            var commands = m_app.Commands.OfType<UserWorkCommandBase>().ToList();
            Assert.Contains(commands, x => x is StopWorkCommand);
            // Status is read on the app's thread through Invoke. The StopWorkCommand check above
            // makes sure the list being tested is not empty.
            Assert.All(commands, x => Assert.Same(UICommandStatus.UnavailableHidden, m_app.Invoke(() => x.Status)));

            var time = m_app.Command<CurrentWorkTimeStatusCommand>();
            // Refresh recomputes the status-bar command before its status is read.
            m_app.Run(time.Refresh);
            Assert.Same(UICommandStatus.UnavailableHidden, time.Status);
        }

        [Fact]
        public void Actions_OpenTheOldCoresDialogs_PrintFromTemplateAfterTheTemplateIsChosen()
        {
            Assert.Contains("\"ZalogowaniUzytkownicyD\" is not available", m_app.Message(m_app.Command<ShowOnlineUserCommand>().Execute));
            Assert.Contains("\"PluginsCheckD\" is not available", m_app.Message(m_app.Command<ShowOldPluginsCommand>().Execute));
            Assert.Contains("\"ExecuteGlobalScript\" is not available", m_app.Message(m_app.Command<ExecuteScriptCommand>().Execute));

            // The template is an empty file in the app's folder, removed in finally.
            var template = Path.Combine(m_app.Folder, "template.txt");
            File.WriteAllText(template, "");
            try
            {
                var picker = m_app.Open(m_app.Command<PrintFromTemplateFileCommand>().Execute);
                Assert.Equal("Wybor szablonu", picker.Title);
                picker.ChooseFile(template);
                // Choosing the file raises a message dialog, which is closed before its last text
                // is checked.
                var message = m_app.Dialog();
                message.Close();
                Assert.Contains("\"WydrukZSzablonu\" is not available", message.Texts.Last());
            }
            finally
            {
                File.Delete(template);
            }
        }
    }
}
