using System.Linq;
using Xunit;
using Zalledor.App.Commands.General;
using Zalledor.App.Commands.View.Desktops;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    [Collection("App")]
    public class ViewTests
    {
        private readonly StartedApp m_app;

        public ViewTests(StartedApp app) => m_app = app;

        [Fact]
        public void DesktopLayoutIsSavedInTheUsersSettingsAndRestored()
        {
            var desktop = m_app.Invoke(() => AllarenApp.MainWindow.ActiveDesktop);
            string Windows() => m_app.Invoke(() => string.Join("|", desktop.Windows.Select(x => x.Identity.Definition.GetType().Name)));
            Assert.Equal("NavMenuToolbarDefinition", Windows());

            // Saved: the desktop's windows (the clock added, the only window offered) in the
            // user's setting row of the database.
            m_app.Run(m_app.Command<AddWindowCommand>().Execute);
            Assert.Equal("NavMenuToolbarDefinition|ClockWidgetDefinition", Windows());
            m_app.Run(m_app.Command<SaveDesktopStateCommand>().Execute);
            Assert.Contains("ClockWidgetDefinition", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE context = 'Desktops' AND name = {0} AND owner_id = '1'", desktop.Id.ToString()));

            // Restore default, with no default saved: the navigation menu alone; restore last:
            // the clock again (the menu, offered by no provider without documents, stays a
            // placeholder).
            m_app.Run(m_app.Command<RestoreDefaultDesktopStateCommand>().Execute);
            Assert.Equal("NavMenuToolbarDefinition", Windows());
            m_app.Run(m_app.Command<RestoreLastDesktopStateCommand>().Execute);
            Assert.EndsWith("|ClockWidgetDefinition", Windows());
            m_app.Run(m_app.Command<RestoreDefaultDesktopStateCommand>().Execute);

            // The auto-save switch flips; the lock (widget desktops) and save-as-default
            // (developers) are hidden on the tabbed desktop of an admin.
            var autoSave = m_app.Command<AutoSaveDesktopStateCommand>();
            m_app.Run(autoSave.Execute);
            Assert.True(desktop.AutoSaveState);
            m_app.Run(autoSave.Execute);
            Assert.False(desktop.AutoSaveState);
            Assert.False(m_app.Invoke(() => m_app.Command<LockDesktopViewCommand>().Status.IsVisible));
            Assert.False(m_app.Invoke(() => m_app.Command<SaveDesktopStateAsDefaultCommand>().Status.IsVisible));

            // Switching to one desktop that is open but not active keeps it and closes the others;
            // switching back as a normal desktop opens the first one again, with its saved layout.
            var window = m_app.Invoke(() => AllarenApp.MainWindow);
            var other = m_app.Invoke(() => window.AddDesktop(System.Guid.NewGuid()));
            Assert.Same(other, m_app.Invoke(() => window.SwitchToSingleDesktop(other.Id, true)));
            Assert.Same(other, m_app.Invoke(() => window.Desktops.Single()));
            m_app.Run(() => window.SwitchToSingleDesktop(desktop.Id, false));
            desktop = m_app.Invoke(() => window.Desktops.Single());
            Assert.EndsWith("|ClockWidgetDefinition", Windows());
            m_app.Run(m_app.Command<RestoreDefaultDesktopStateCommand>().Execute);
        }
    }
}
