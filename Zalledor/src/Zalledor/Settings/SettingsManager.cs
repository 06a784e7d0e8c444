/*
 * Stores settings as JSON text in a database table, one row per owner type, owner id, stored
 * context and name. Every value read or written is kept in a process-wide cache keyed by those
 * four parts. GetValue goes through ReadJson, which answers from the cache or queries the row and
 * unpacks gzip when flagged. SetValue serializes the value, upserts or deletes the row, then
 * updates the cache. The context factories hand out DbSettingsContext objects that store a whole
 * dictionary under one location this way.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;

namespace Zalledor.Settings
{
    /// <summary>
    /// Reads and writes settings: each one a JSON value in the database table "settings" (see
    /// <see cref="CreateTableSql"/>), kept in memory once read or written.
    /// </summary>
    public static class SettingsManager
    {
        /// <summary>
        /// Maps a GetKey key to its JSON text. A null value means the setting is known to be absent
        /// and is returned without a query. Rows changed outside SetValue are not seen until
        /// ClearCache.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> s_cache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The CREATE TABLE of the settings store, for the program's database creation.
        /// </summary>
        public static string CreateTableSql
        {
            get
            {
                using (var stream = typeof(SettingsManager).Assembly.GetManifestResourceStream("Zalledor.Settings.Sql.settings.sql"))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        #region Get

        /// <summary>
        /// The stored value, or defaultValue when none is stored.
        /// </summary>
        public static T GetValue<T>(SettingLocation location, T defaultValue = default(T))
        {
            var json = ReadJson(location);
            // The JSON is null only when no row or no string value was found, so defaultValue
            // stands in for a missing setting.
            return json == null ? defaultValue : JsonConvert.DeserializeObject<T>(json);
        }
        public static T GetValue<T>(Type type, string name, SettingOwnerType ownerType, T defaultValue) => GetValue(new SettingLocation(type, name, ownerType), defaultValue);

        #endregion
        #region Set

        /// <summary>
        /// Stores the value; null removes the setting.
        /// </summary>
        public static void SetValue(SettingLocation location, object value) => SetValue(location, value, SettingCompression.None, SettingCache.Memory);
        public static void SetValue(SettingLocation location, object value, SettingCompression compression) => SetValue(location, value, compression, SettingCache.Memory);
        /// <summary>
        /// Stores a value under another name of the location's context.
        /// </summary>
        public static void SetValue(SettingLocation contextLocation, string name, string value) => SetValue(contextLocation.GetChild(name), value);
        public static void SetValue(Type type, string name, object value, SettingOwnerType ownerType) => SetValue(new SettingLocation(type, name, ownerType), value);

        public static void SetValue(SettingLocation location, object value, SettingCompression compression, SettingCache cache)
        {
            // The owner id is resolved here, so a location with a null OwnerId is written under
            // the current user, company or machine of its owner type.
            var key = GetKey(location, out var ownerType, out var ownerId);
            var json = value == null ? null : JsonConvert.SerializeObject(value);

            using (var link = CoreDb.CreateLink())
            {
                // A null value deletes the row. Otherwise the upsert needs a unique key on the
                // four columns to update an existing row in place.
                if (json == null)
                    link.ExecuteNonQuery("DELETE FROM settings WHERE owner_type = {0} AND owner_id = {1} AND context = {2} AND name = {3}", ownerType, ownerId, location.StoredContext, location.Name);
                else
                    link.ExecuteNonQuery("INSERT INTO settings (owner_type, owner_id, context, name, value, compressed, modified) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, now()) " +
                        "ON CONFLICT (owner_type, owner_id, context, name) DO UPDATE SET value = EXCLUDED.value, compressed = EXCLUDED.compressed, modified = now()",
                        ownerType, ownerId, location.StoredContext, location.Name,
                        compression == SettingCompression.GZip ? Compress(json) : json, compression == SettingCompression.GZip);
            }

            // SettingCache.None drops the cached entry so the next read queries the table.
            // Otherwise the cache takes the new JSON, or null after a delete, and it always holds
            // uncompressed text.
            if (cache == SettingCache.None)
                s_cache.TryRemove(key, out _);
            else
                s_cache[key] = json;

            // Only global settings of the program's general context raise the change notification.
            if (location.OwnerType == SettingOwnerType.Global && location.Module.Length == 0 && location.Context == AllarenSettings.GeneralContext)
                AllarenSettings.OnGeneralSettingsChanged();
        }

        #endregion
        #region Contexts

        /// <summary>
        /// The current user's settings of the calling class; each value written is stored at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbSettingsContext CreateContext()
        {
            // Frame 1 is the method that called CreateContext, and NoInlining keeps this method in
            // its own frame so that count holds. Each calling class gets its own context, named
            // "Context", with AutoSave on.
            var type = new StackFrame(1).GetMethod().DeclaringType;
            return new DbSettingsContext(new SettingLocation(type, "Context", SettingOwnerType.User), true);
        }

        /// <summary>
        /// The settings of a view, saved with Save.
        /// </summary>
        public static DbSettingsContext CreateChildContext(SettingOwnerType ownerType, string name) => new DbSettingsContext(new SettingLocation(string.Empty, "Views", name, ownerType, null));

        #endregion
        #region Helpers

        private static string ReadJson(SettingLocation location)
        {
            var key = GetKey(location, out var ownerType, out var ownerId);
            // A cached null also returns here, so a missing setting costs one query until it is
            // written or the cache is cleared.
            if (s_cache.TryGetValue(key, out var cached))
                return cached;

            string json = null;
            using (var link = CoreDb.CreateLink())
            {
                var result = link.Execute("SELECT value, compressed FROM settings WHERE owner_type = {0} AND owner_id = {1} AND context = {2} AND name = {3}", ownerType, ownerId, location.StoredContext, location.Name);
                if (result.RowCount > 0)
                {
                    // Only the first row and column are read, and a value that is not a string
                    // counts as no value.
                    json = result[0, 0] as string;
                    if (json != null && result.GetValue<bool>(0, "compressed"))
                        json = Decompress(json);
                }
            }

            s_cache[key] = json;
            return json;
        }

        private static string GetKey(SettingLocation location, out string ownerType, out string ownerId)
        {
            ownerType = location.OwnerType.ToString();
            ownerId = location.ResolveOwnerId();
            // The parts are joined with newlines. For example, User, "42", "App/Views" and "Grid"
            // give "User\n42\nApp/Views\nGrid".
            return ownerType + "\n" + ownerId + "\n" + location.StoredContext + "\n" + location.Name;
        }

        private static string Compress(string text)
        {
            using (var output = new MemoryStream())
            {
                // The gzip stream is disposed before ToArray so its final block is in the buffer.
                // Base64 then makes the bytes storable as text.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
        private static string Decompress(string text)
        {
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Forgets the values kept in memory, so the next reads go to the database.
        /// </summary>
        internal static void ClearCache() => s_cache.Clear();

        #endregion
    }
}
