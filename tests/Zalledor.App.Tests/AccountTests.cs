using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Menu.Account;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Account menu's commands in the started app: the switches restart the main window in the
    /// context chosen and store it for the next login; the test switches back to admin in company 1.
    /// </summary>
    [Collection("App")]
    public class AccountTests
    {
        private readonly StartedApp m_app;

        public AccountTests(StartedApp app) => m_app = app;

        /// <summary>
        /// Runs the command, lets the test answer its window, and waits for the main window that
        /// the restart opens.
        /// </summary>
        internal static void Restart<T>(StartedApp app, Action<StartedApp.OpenWindow> answer) where T : AllarenAppCommand
        {
            var old = app.MainForm;
            var window = app.Open(app.Command<T>().Execute);
            answer(window);
            // Accepted as the window's confirming button would (its buttons do not close it yet).
            window.Close(DialogResult.OK);
            // Restarted: the new main window is the only window shown (the loading screen has closed).
            StartedApp.WaitFor(() => app.MainForm != null && app.MainForm != old && app.MainForm.IsHandleCreated
                && app.Invoke(() => Application.OpenForms.Cast<Form>().All(x => x == app.MainForm ? x.Visible : !x.Visible)), "the restarted main window");
        }

        /// <summary>
        /// Switches user through the command's login window: the login and password typed, "Zaloguj".
        /// </summary>
        internal static void SignIn(StartedApp app, string login, string password) => Restart<SwitchUserCommand>(app, window => app.Invoke(() =>
        {
            window.Find<TextEdit>(x => x.Parent.Controls.Cast<Control>().Any(l => l.Text == "Login")).Text = login;
            window.Find<TextEdit>(x => x.Parent.Controls.Cast<Control>().Any(l => l.Text == "Hasło")).Text = password;
            window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Zaloguj").PerformClick();
        }));

        private static object Scalar(string sql) => DbManager.ExecuteScalar<object>(sql);

        [Fact]
        public void AccountCommands_SwitchOfficeCompanyAndUserThroughRestarts_AndShowTheirWindows()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_idindextab, fm_nazwaskr, fm_flagacentr) VALUES (11, 11, 2, 'CENTRALA2', 1), (12, 1, 1, 'ODDZIAL', 0) ON CONFLICT DO NOTHING");

            // Office: the first one other than "all offices" is offered, then "all offices" again.
            Restart<SwitchCompanyOfficeCommand>(m_app, w => { });
            Assert.Equal(12, AllarenAppContext.CompanyOfficeID);
            Assert.Equal(12, Scalar("SELECT tm_oddzial[1] FROM tm_hasla WHERE tm_login = 'admin'"));
            Restart<SwitchCompanyOfficeCommand>(m_app, w => { });
            Assert.Null(AllarenAppContext.CompanyOfficeID);
            Assert.Null(Scalar("SELECT tm_oddzial[1] FROM tm_hasla WHERE tm_login = 'admin'"));

            // Company: the other head office, then back.
            Restart<SwitchCompanyCommand>(m_app, w => { });
            Assert.Equal(11, AllarenAppContext.CompanyID);
            Assert.Equal(11, Scalar("SELECT tm_centrala FROM tm_hasla WHERE tm_login = 'admin'"));
            Restart<SwitchCompanyCommand>(m_app, w => { });
            Assert.Equal(1, AllarenAppContext.CompanyID);

            // User: signed in as Jan, who lacks the Lite access permission, then as admin again.
            var jan = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_czyaktywny, p_uprawnieniapriv, p_firma) VALUES ('jan', 'Jan', true, 1, 1) RETURNING p_idpracownika");
            DbManager.ExecuteNonQuery("INSERT INTO tm_hasla (tm_login, tm_haslo, tm_encmethod, tm_centrala) VALUES ('jan', md5('tajne'), 1, 1)");
            SignIn(m_app, "jan", "tajne");
            Assert.Equal(jan, AllarenAppContext.UserID);
            Assert.Equal(jan, AllarenAppContext.RealUserID);
            Assert.False(m_app.Invoke(() => m_app.Command<AllarenLiteAccessCommand>().Status.IsAvailable));
            SignIn(m_app, "admin", "admin");
            Assert.Equal(1, AllarenAppContext.UserID);

            // Lite access: admin holds its permission; it opens its view.
            var lite = m_app.Command<AllarenLiteAccessCommand>();
            Assert.True(m_app.Invoke(() => lite.Status.IsAvailable));
            var view = m_app.Open(lite.Execute);
            view.Close();
            Assert.Equal("Allaren Lite", view.Title);

            // The password change is the old core's dialog: not available here.
            var message = m_app.Open(m_app.Command<ChangeUserPasswordCommand>().Execute);
            message.Close();
            Assert.Contains(message.Texts, x => x.Contains("ZmianaHaslaPracownika"));
        }
    }
}
