using System.ComponentModel;
using Zalledor.Data.DB;

namespace Zalledor.Services.Settings.ViewModels
{
    /// <summary>
    /// The database registration window: the database's registration status. The registration
    /// itself is issued and signed by the vendor.
    /// </summary>
    public class RegisterDatabaseViewModel
    {
        [DisplayName("Status")]
        public DbRegisterStatus Status { get; } = DbInfoManger.RegisterStatus;

        public override string ToString() => "Rejestracja bazy danych";
    }
}
