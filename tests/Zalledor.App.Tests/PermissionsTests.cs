using Xunit;
using Zalledor.App.Commands.Permissions;
using Zalledor.Data.DB;
using Zalledor.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Permissions group in the started app: taking the permissions of a user who delegated
    /// them to admin restarts the main window as that user (admin stays the real user), and taking
    /// them back restores admin; delegating is the old core's dialog.
    /// </summary>
    [Collection("App")]
    public class PermissionsTests
    {
        private readonly StartedApp m_app;

        public PermissionsTests(StartedApp app) => m_app = app;

        [Fact]
        public void TakingDelegatedPermissions_RestartsAsTheDelegatingUser_AndBack()
        {
            var take = m_app.Command<ShowDelegatedUserPermissionsCommand>();
            m_app.Run(take.Refresh);
            Assert.False(take.Status.IsAvailable);

            var ewa = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_czyaktywny, p_uprawnieniapriv, p_firma, p_delegowaneuprawnienia) VALUES ('ewa', 'Ewa', true, 1, 1, 1) RETURNING p_idpracownika");
            m_app.Run(take.Refresh);
            Assert.True(take.Status.IsAvailable);
            // The picker offers admin and the users who delegated to admin; Ewa first.
            AccountTests.Restart<ShowDelegatedUserPermissionsCommand>(m_app, w => AccountTests.Click(m_app, w, "Pobierz"));
            Assert.Equal(ewa, AllarenAppContext.UserID);
            Assert.Equal(1, AllarenAppContext.RealUserID);

            // While acting as Ewa the picker offers admin back.
            AccountTests.Restart<ShowDelegatedUserPermissionsCommand>(m_app, w => AccountTests.Click(m_app, w, "Pobierz"));
            Assert.Equal(1, AllarenAppContext.UserID);

            // The delegation icon follows the real user's own delegation.
            DbManager.ExecuteNonQuery("UPDATE tb_pracownicy SET p_delegowaneuprawnienia = {0} WHERE p_login = 'admin'", ewa);
            var give = m_app.Command<DelegatePermissionsCommand>();
            m_app.Run(give.Refresh);
            Assert.Same(AllarenIcons.UserPermissionsGiven, give.Image);
            DbManager.ExecuteNonQuery("UPDATE tb_pracownicy SET p_delegowaneuprawnienia = NULL WHERE p_idpracownika IN (1, {0})", ewa);

            var message = m_app.Open(give.Execute);
            message.Close();
            Assert.Contains(message.Texts, x => x.Contains("DelegujUprawnieniaD"));
        }
    }
}
