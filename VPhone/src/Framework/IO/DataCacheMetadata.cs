/*
 * Stores optional named values, such as a file name and extension, in a lazily created
 * ListDictionary keyed by trimmed, case-sensitive strings. The typed properties and GetMetadata
 * all read through the object indexer, so every access passes the same key check.
 */
using System.Collections.Specialized;

namespace VPhone.Framework.IO
{
    public sealed class DataCacheMetadata
    {
        /// <summary>
        /// Stays null until the first write, so any read before a set returns null.
        /// </summary>
        private ListDictionary m_metadata;

        public string FileExtension
        {
            get { return GetMetadata<string>("FileExtension"); }
            set { this["FileExtension"] = value; }
        }

        public string FileName
        {
            get { return GetMetadata<string>("FileName"); }
            set { this["FileName"] = value; }
        }

        public object this[string key]
        {
            get
            {
                CheckKey(ref key);

                return m_metadata?[key];
            }
            set
            {
                CheckKey(ref key);

                if (m_metadata == null)
                    m_metadata = new ListDictionary();

                m_metadata[key] = value;
            }
        }

        public T GetMetadata<T>(string key) => AllarenDataHelper.TryChangeTypeDefault<T>(this[key], default(T));

        private void CheckKey(ref string key)
        {
            key = key?.Trim();

            AllarenGuard.ArgumentNotNullOrEmpty(key, nameof(key));
        }
    }
}
