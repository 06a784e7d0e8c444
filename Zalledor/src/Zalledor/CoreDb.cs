using FenraNix.DB;
using FenraNix.DB.Postgres;

namespace Zalledor
{
    /// <summary>
    /// The database the core's own stores (settings, licences, user rights) use. By default the
    /// PostgreSQL the environment names (PGHOST, PGPORT, PGUSER, PGPASSWORD, PGDATABASE); the
    /// data layer sets the program's connection here once it has one.
    /// </summary>
    internal static class CoreDb
    {
        private static IDbLinkProvider s_provider;

        public static IDbLinkProvider Provider
        {
            get => s_provider ?? (s_provider = new PgSqlLinkProvider());
            set => s_provider = value;
        }

        public static IDbLink CreateLink() => Provider.CreateLink();
    }
}
