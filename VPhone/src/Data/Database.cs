/*
 * Reads the user's access rights and named program settings from two tables through DbManager.
 * Each setting is stored as text. A getter returns its own default when the row is missing.
 * Otherwise the text goes to TryChangeTypeDefault together with that default.
 */
using System.Linq;

namespace VPhone.Data
{
    /// <summary>
    /// The user's rights to the program's parts and the program's settings kept in the database
    /// (tb_vphone_rights, tb_vphone_settings).
    /// </summary>
    public static class Database
    {
        public class AccessRights
        {
            public bool CanAccessVoip { get; set; }
            public bool CanAccessChat { get; set; }
            public bool CanCreateEditChannel { get; set; }
        }

        /// <summary>
        /// A user with no row has no rights.
        /// </summary>
        public static AccessRights GetAccessRights(int userId)
        {
            // Quoted aliases keep their case in PostgreSQL, so they match the AccessRights
            // property names for mapping. If several rows come back, only the first is used.
            return DbManager.Execute<AccessRights>(
                "SELECT vpr_voip AS \"CanAccessVoip\", vpr_chat AS \"CanAccessChat\", vpr_channels AS \"CanCreateEditChannel\" " +
                "FROM tb_vphone_rights WHERE p_idpracownika = {0}", userId).FirstOrDefault() ?? new AccessRights();
        }

        /// <summary>
        /// Each of the four values is a separate query. A missing chat_attachment_ftphost row gives
        /// a null sequence number, and a missing max size gives 0.
        /// </summary>
        public static (int? sequenceNumber, string chatAttachmentDomain, string chatAttachmentDirectory, int MaxFileSize) GetChatAttachmentSettings()
        {
            return (GetSetting<int?>("chat_attachment_ftphost", null),
                GetSetting<string>("chat_attachment_domain", null),
                GetSetting<string>("chat_attachment_directory", null),
                GetSetting("chat_attachment_maxsize", 0));
        }

        public static bool GetChatObjectAutoPublicMessage() => GetSetting("chat_object_auto_public_message", false);

        public static string GetCommonRecordDirectory() => GetSetting<string>("record_directory", null);

        public static bool GetRecordAutoStart() => GetSetting("record_autostart", false);

        public static int GetRecordBitRate() => GetSetting("record_bitrate", 0);

        private static T GetSetting<T>(string name, T defaultValue)
        {
            var value = DbManager.ExecuteScalar<string>("SELECT vps_value FROM tb_vphone_settings WHERE vps_name = {0}", name);
            // A missing row short-circuits to the default with no conversion. For example, without
            // a record_bitrate row, GetRecordBitRate returns 0.
            return value == null ? defaultValue : Framework.AllarenDataHelper.TryChangeTypeDefault(value, defaultValue);
        }
    }
}
