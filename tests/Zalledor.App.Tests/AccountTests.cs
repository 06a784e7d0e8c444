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
        /// Runs the command, answers its window through its own buttons, and waits for the main
        /// window that the restart opens.
        /// </summary>
        internal static void Restart<T>(StartedApp app, Action<StartedApp.OpenWindow> answer) where T : AllarenAppCommand
        {
            var old = app.MainForm;
            var window = app.Open(app.Command<T>().Execute);
            answer(window);
            // Restarted: the new main window is the only window shown (the loading screen has closed).
            StartedApp.WaitFor(() => app.MainForm != null && app.MainForm != old && app.MainForm.IsHandleCreated
                && app.Invoke(() => Application.OpenForms.Cast<Form>().All(x => x == app.MainForm ? x.Visible : !x.Visible)), "the restarted main window");
        }

        /// <summary>
        /// Clicks the window's button (its commands are on its ribbon).
        /// </summary>
        internal static void Click(StartedApp app, StartedApp.OpenWindow window, string caption) =>
            app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == caption).PerformClick());

        /// <summary>
        /// Picks the item from the window's drop-down as a person does: opens its list, selects the
        /// item, OK.
        /// </summary>
        private void Pick(StartedApp.OpenWindow window, string item) => m_app.Invoke(() =>
        {
            var edit = window.Find<LookUpEdit>(x => !x.ReadOnly);
            edit.ShowPopup();
            var list = StartedApp.All(edit.PopupForm).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<object>().Single(x => x.ToString() == item);
            StartedApp.All(edit.PopupForm).OfType<SimpleButton>().Single(x => x.Text == "OK").PerformClick();
        });

        /// <summary>
        /// What the window's drop-downs show: the read-only one's text, the other's list.
        /// </summary>
        private (string Current, string[] Offered) Offices(StartedApp.OpenWindow window) => m_app.Invoke(() =>
        {
            var edit = window.Find<LookUpEdit>(x => !x.ReadOnly);
            edit.ShowPopup();
            var items = StartedApp.All(edit.PopupForm).OfType<ListBox>().Single().Items.Cast<object>().Select(x => x.ToString()).ToArray();
            edit.ClosePopup();
            return (window.Find<LookUpEdit>(x => x.ReadOnly).Text, items);
        });

        /// <summary>
        /// Each editor of the window lies whole within what each of its containers shows.
        /// </summary>
        private bool ShowsWhole(StartedApp.OpenWindow window) => m_app.Invoke(() => StartedApp.All(window.Form).OfType<BaseEdit>().All(x =>
        {
            var bounds = x.RectangleToScreen(x.ClientRectangle);
            for (var parent = x.Parent; parent != null; parent = parent.Parent)
                if (!parent.RectangleToScreen(parent.ClientRectangle).Contains(bounds))
                    return false;
            return true;
        }));

        /// <summary>
        /// Switches user through the command's login window: the login and password typed, "Zaloguj".
        /// </summary>
        internal static void SignIn(StartedApp app, string login, string password) => Restart<SwitchUserCommand>(app, window =>
        {
            Type(app, window, login, password);
            Click(app, window, "Zaloguj");
        });

        private static void Type(StartedApp app, StartedApp.OpenWindow window, string login, string password) => app.Invoke(() =>
        {
            window.Find<TextEdit>(x => x.Parent.Controls.Cast<Control>().Any(l => l.Text == "Login")).Text = login;
            window.Find<TextEdit>(x => x.Parent.Controls.Cast<Control>().Any(l => l.Text == "Hasło")).Text = password;
        });

        private static object Scalar(string sql) => DbManager.ExecuteScalar<object>(sql);

        [Fact]
        public void AccountCommands_SwitchOfficeCompanyAndUserThroughRestarts_AndShowTheirWindows()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_firma (fm_index, fm_idcentrali, fm_idindextab, fm_nazwaskr, fm_flagacentr) VALUES (11, 11, 2, 'CENTRALA2', 1), (12, 1, 1, 'ODDZIAL', 0) ON CONFLICT DO NOTHING");

            // Office: its window shows its fields whole, the current office and those to switch to
            // by name; Cancel keeps the context.
            var main = m_app.MainForm;
            var window = m_app.Open(m_app.Command<SwitchCompanyOfficeCommand>().Execute);
            Assert.True(ShowsWhole(window));
            var offices = Offices(window);
            Assert.Equal("Wszystkie oddziały", offices.Current);
            Assert.Equal(new[] { "Wszystkie oddziały", "ODDZIAL" }, offices.Offered);
            Click(m_app, window, "Cancel");
            Assert.False(m_app.Invoke(() => window.Form.Visible));
            Assert.Same(main, m_app.MainForm);
            Assert.Null(AllarenAppContext.CompanyOfficeID);

            // The office picked, "Zmień"; then all offices again.
            Restart<SwitchCompanyOfficeCommand>(m_app, w => { Pick(w, "ODDZIAL"); Click(m_app, w, "Zmień"); });
            Assert.Equal(12, AllarenAppContext.CompanyOfficeID);
            Assert.Equal(12, Scalar("SELECT tm_oddzial[1] FROM tm_hasla WHERE tm_login = 'admin'"));
            Restart<SwitchCompanyOfficeCommand>(m_app, w =>
            {
                Assert.Equal("ODDZIAL", Offices(w).Current);
                Pick(w, "Wszystkie oddziały");
                Click(m_app, w, "Zmień");
            });
            Assert.Null(AllarenAppContext.CompanyOfficeID);
            Assert.Null(Scalar("SELECT tm_oddzial[1] FROM tm_hasla WHERE tm_login = 'admin'"));

            // Company: the other head office, where an office is stored at its own index; then
            // back, with no office of the other.
            Restart<SwitchCompanyCommand>(m_app, w => Click(m_app, w, "Zmień"));
            Assert.Equal(11, AllarenAppContext.CompanyID);
            Assert.Equal(11, Scalar("SELECT tm_centrala FROM tm_hasla WHERE tm_login = 'admin'"));
            Restart<SwitchCompanyOfficeCommand>(m_app, w => { Pick(w, "ODDZIAL"); Click(m_app, w, "Zmień"); });
            Assert.Equal(12, Scalar("SELECT tm_oddzial[2] FROM tm_hasla WHERE tm_login = 'admin'"));
            Restart<SwitchCompanyCommand>(m_app, w => Click(m_app, w, "Zmień"));
            Assert.Equal(1, AllarenAppContext.CompanyID);
            Assert.Null(AllarenAppContext.CompanyOfficeID);

            // User: the password box hides its text; a wrong password is said and keeps the window;
            // signed in as Jan, who lacks the Lite access permission, then as admin again.
            var jan = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_czyaktywny, p_uprawnieniapriv, p_firma) VALUES ('jan', 'Jan', true, 1, 1) RETURNING p_idpracownika");
            DbManager.ExecuteNonQuery("INSERT INTO tm_hasla (tm_login, tm_haslo, tm_encmethod, tm_centrala) VALUES ('jan', md5('tajne'), 1, 1)");
            Restart<SwitchUserCommand>(m_app, w =>
            {
                Assert.True(ShowsWhole(w));
                Type(m_app, w, "jan", "zle");
                Assert.NotEqual('\0', m_app.Invoke(() => w.Find<TextEdit>(x => x.Text == "zle").MaskBox.PasswordChar));
                // Not waited for: the message is modal.
                var ribbon = w.Find<RibbonControl>();
                m_app.Begin(() => ribbon.Items.Cast<BarItem>().Single(x => x.Caption == "Zaloguj").PerformClick());
                var wrong = m_app.Dialog();
                wrong.Close();
                Assert.Contains(wrong.Texts, x => x.Contains("Nieprawidłowy login lub hasło"));
                Assert.True(m_app.Invoke(() => w.Form.Visible));
                Type(m_app, w, "jan", "tajne");
                Click(m_app, w, "Zaloguj");
            });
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
