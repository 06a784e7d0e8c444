using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalledor.Settings;

namespace Zalledor.Data.Configuration
{
    /// <summary>
    /// Export and import of the program's configuration: the settings shared by all users
    /// (owner types Global, Program and Corporate), carried in a .zip file as one JSON entry.
    /// </summary>
    public static class AllarenConfigurationManager
    {
        private const string EntryName = "configuration.json";

        /// <summary>
        /// The shared settings stored in the database, all of them chosen.
        /// </summary>
        public static ConfigurationContext CreateExportContext()
        {
            var items = new List<ConfigurationItem>();
            using (var link = CoreDb.CreateLink())
            {
                var result = link.Execute("SELECT owner_type, owner_id, context, name, compressed FROM settings WHERE owner_type IN ({0}, {1}, {2}) ORDER BY owner_type, context, name",
                    SettingOwnerType.Global.ToString(), SettingOwnerType.Program.ToString(), SettingOwnerType.Corporate.ToString());
                for (var i = 0; i < result.RowCount; i++)
                {
                    var location = new SettingLocation(string.Empty, result.GetValue<string>(i, "context"), result.GetValue<string>(i, "name"),
                        (SettingOwnerType)Enum.Parse(typeof(SettingOwnerType), result.GetValue<string>(i, "owner_type")), result.GetValue<string>(i, "owner_id"));
                    items.Add(new ConfigurationItem(location, result.GetValue<bool>(i, "compressed"), SettingsManager.GetValue<JToken>(location)));
                }
            }
            return new ConfigurationContext(items);
        }

        /// <summary>
        /// The configuration of a file an export wrote, all of it chosen.
        /// </summary>
        public static ConfigurationContext CreateImportContext(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                var entry = zip.GetEntry(EntryName) ?? throw new InvalidDataException("The file holds no configuration.");
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    var items = JArray.Parse(reader.ReadToEnd()).Select(x => new ConfigurationItem(
                        new SettingLocation(string.Empty, (string)x["context"], (string)x["name"], x["ownerType"].ToObject<SettingOwnerType>(), (string)x["ownerId"]),
                        (bool)x["compressed"], x["value"])).ToList();
                    return new ConfigurationContext(items);
                }
            }
        }

        /// <summary>
        /// Writes the chosen settings of the context to the stream as a .zip file.
        /// </summary>
        public static void Export(ConfigurationContext context, Stream stream)
        {
            var items = new JArray(context.Items.Where(x => x.Selected).Select(x => new JObject
            {
                ["ownerType"] = x.Location.OwnerType.ToString(),
                ["ownerId"] = x.Location.OwnerId,
                ["context"] = x.Location.Context,
                ["name"] = x.Location.Name,
                ["compressed"] = x.Compressed,
                ["value"] = x.Value
            }));

            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(EntryName).Open(), new UTF8Encoding(false)))
                writer.Write(items.ToString(Formatting.Indented));
        }

        /// <summary>
        /// Stores the chosen settings of the context in the database; returns how many.
        /// </summary>
        public static int Import(ConfigurationContext context)
        {
            var items = context.Items.Where(x => x.Selected).ToList();
            foreach (var item in items)
                SettingsManager.SetValue(item.Location, item.Value, item.Compressed ? SettingCompression.GZip : SettingCompression.None);
            return items.Count;
        }
    }
}
