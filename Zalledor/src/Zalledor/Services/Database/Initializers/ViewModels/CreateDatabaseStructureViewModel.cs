using System;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Zalledor.Data.DB;

namespace Zalledor.Services.Database.Initializers.ViewModels
{
    /// <summary>
    /// The window of the create_db / create_empty_db start commands: creates the structure of the
    /// database the program is connected to (see DbVersionManager.CreateDatabaseStructure).
    /// </summary>
    public class CreateDatabaseStructureViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Structure only, without the first company and administrator.
        /// </summary>
        [DisplayName("Empty database")]
        public bool CreateEmpty { get; set; }

        [DisplayName("Database")]
        public string DatabaseName => new Npgsql.NpgsqlConnectionStringBuilder(DbManager.ConnectionString ?? FenraNix.DB.Postgres.PgSqlLinkProvider.CreateConnectionString()).Database;

        [DisplayName("Status")]
        public string Status { get; private set; }

        [UICommand]
        public void Create()
        {
            try
            {
                DbVersionManager.CreateDatabaseStructure(DbManager.ConnectionString ?? FenraNix.DB.Postgres.PgSqlLinkProvider.CreateConnectionString(), !CreateEmpty);
                Status = "Created, version " + DbManager.AllarenDatabaseVersion.ToString("yyyy.MM.dd") + ".";
            }
            catch (Exception ex)
            {
                Status = ex.Message;
            }
            Refresh();
        }

        public void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

        public override string ToString() => "Create database structure";
    }
}
