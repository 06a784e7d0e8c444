/*
 * Checks that every Data exchange command is hidden without the export licence, and sends settings
 * through a configuration export and back through import. Settings are written through
 * SettingsManager but read back raw from the settings table over a separate Npgsql connection.
 * This means the stored form is checked, as well as what the manager returns.
 */
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;
using Zalledor.Data.Configuration;
using Zalledor.App.Commands.Menu.DataExchange.Export;
using Zalledor.App.Commands.Menu.DataExchange.Import;
using Zalledor.Settings;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Data exchange menu in the started app: every command is gated by the export licence,
    /// which no database here holds; the configuration export and import the two configuration
    /// commands open run on the app's database.
    /// </summary>
    [Collection("App")]
    public sealed class ConfigurationTests
    {
        private readonly StartedApp m_app;
        private readonly string m_connectionString;

        public ConfigurationTests(StartedApp app)
        {
            m_app = app;
            // Kept so StoredValue can open its own connection to the same database.
            m_connectionString = app.Database.ConnectionString;
        }

        [Fact]
        public void DataExchangeCommands_AreHiddenWithoutTheLicence()
        {
            var commands = m_app.Commands.Where(x => x.GetType().Namespace.StartsWith("Zalledor.App.Commands.Menu.DataExchange")).ToList();
            Assert.Contains(commands, x => x is ConfigurationExportCommand);
            Assert.Contains(commands, x => x is ConfigurationImportCommand);
            // The type name is the failure message, so a visible command is named.
            Assert.All(commands, x => Assert.False(m_app.Invoke(() => x.Status.IsVisible), x.GetType().Name));
        }

        /// <summary>
        /// Reads one column of the settings row with the given name. The column is pasted into the
        /// SQL text, so it must be a plain column name; the name is passed as a parameter.
        /// </summary>
        private object StoredValue(string name, string column)
        {
            using (var connection = new NpgsqlConnection(m_connectionString))
            using (var command = new NpgsqlCommand("SELECT " + column + " FROM settings WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("name", name);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void ExportedFile_ImportedBack_RestoresTheSharedSettingsOnly_AsTheyWereStored()
        {
            var global = new SettingLocation(string.Empty, "General", "ConfigTest_Global", SettingOwnerType.Global, null);
            var program = new SettingLocation(string.Empty, "Other", "ConfigTest_Program", SettingOwnerType.Program, null);
            var user = new SettingLocation(string.Empty, "Other", "ConfigTest_User", SettingOwnerType.User, null);
            SettingsManager.SetValue(global, "abc");
            SettingsManager.SetValue(program, new[] { 1, 2, 3 }, SettingCompression.GZip);
            SettingsManager.SetValue(user, "mine");

            var export = AllarenConfigurationManager.CreateExportContext();
            // User-owned settings are left out of the export; the global and program settings go
            // in, as the import below restores them.
            Assert.DoesNotContain(export.Items, x => x.Location.Name == "ConfigTest_User");
            var stream = new MemoryStream();
            AllarenConfigurationManager.Export(export, stream);

            SettingsManager.SetValue(global, null);
            SettingsManager.SetValue(program, null);
            // Null means no row matched, because a stored SQL NULL would come back as DBNull; so
            // setting null removed the global setting's row.
            Assert.Null(StoredValue("ConfigTest_Global", "value"));

            // Rewound so that the import reads from the start of what Export wrote.
            stream.Position = 0;
            var import = AllarenConfigurationManager.CreateImportContext(stream);
            // Import returns how many items it applied, which here is every exported one.
            Assert.Equal(export.Items.Count, AllarenConfigurationManager.Import(import));

            // The value column holds JSON, so the string is stored with quotes.
            Assert.Equal("\"abc\"", StoredValue("ConfigTest_Global", "value"));
            // The program setting keeps its GZip flag after import and still reads back as the
            // original array.
            Assert.Equal(true, StoredValue("ConfigTest_Program", "compressed"));
            Assert.Equal(new[] { 1, 2, 3 }, SettingsManager.GetValue<int[]>(program));
        }
    }
}
