using System.ComponentModel;
using Zalledor.Data.DB;

namespace Zalledor.Services.Settings.ViewModels
{
    /// <summary>
    /// The test database window: whether the database is kept for testing (its DatabaseKind,
    /// which DbManager.IsTestingDatabase reads and the main window's caption shows).
    /// </summary>
    public class TestDatabaseSettingsViewModel
    {
        [DisplayName("Baza testowa")]
        public bool IsTestingDatabase
        {
            get => DbManager.IsTestingDatabase;
            set
            {
                // Switching off makes a test database a normal one; another kind stays as it is.
                if (value == DbManager.IsTestingDatabase)
                    return;
                using (var link = DbManager.CreateLink())
                    DbManager.SetInfo(link, "DatabaseKind", value ? DatabaseKind.Testing : DatabaseKind.Normal);
            }
        }

        public override string ToString() => "Baza testowa";
    }
}
