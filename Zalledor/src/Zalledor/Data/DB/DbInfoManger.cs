using Zalledor.Licensing;

namespace Zalledor.Data.DB
{
    public enum DbRegisterStatus
    {
        NotRegistered,
        Registered
    }

    /// <summary>
    /// The database's registration: the registration document the vendor signs for the
    /// database, kept in the database information ("DatabaseRegistration"). Only a document with
    /// the vendor's valid signature registers the database; this build holds no vendor key, so no
    /// database counts as registered.
    /// </summary>
    public static class DbInfoManger
    {
        public static DbRegisterStatus RegisterStatus =>
            AllarenVendorSignature.Verify(DbManager.GetInfo<string>("DatabaseRegistration", null)) ? DbRegisterStatus.Registered : DbRegisterStatus.NotRegistered;
    }
}
