using Xunit;
using Zalledor.App.Commands.Permissions;
using Zalledor.Data.DB;

namespace Zalledor.App.Tests
{
    public class PermissionsTests : IClassFixture<AppDatabaseFixture>
    {
        public PermissionsTests(AppDatabaseFixture db)
        {
            if (DbManager.ConnectionString != db.ConnectionString)
                DbManager.Initialize(db.ConnectionString);
        }

        [Fact]
        public void TakingPermissions_IsOfferedOnlyOnceAnotherUserDelegatedToTheRealUser()
        {
            var admin = DbManager.ExecuteScalar<int>("SELECT p_idpracownika FROM tb_pracownicy WHERE p_login = 'admin'");
            var other = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login) VALUES ('ewa') RETURNING p_idpracownika");
            AllarenAppContext.UserID = admin;
            AllarenAppContext.RealUserID = admin;
            var command = new ShowDelegatedUserPermissionsCommand();

            command.Refresh();
            Assert.False(command.Status.IsAvailable);

            DbManager.ExecuteNonQuery("UPDATE tb_pracownicy SET p_delegowaneuprawnienia = {0} WHERE p_idpracownika = {1}", admin, other);
            command.Refresh();
            Assert.True(command.Status.IsAvailable);
        }
    }
}
