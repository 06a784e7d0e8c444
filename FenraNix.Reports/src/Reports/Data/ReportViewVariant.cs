/*
 * Names a report view variant and carries its localized display name and description. Only the
 * name is checked on construction.
 */
using System;
using FenraNix.Utils;
using FenraNix.UI;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represents view variants.
    /// </summary>
    [Serializable]
    public class ReportViewVariant
    {
        #region Fields

        private readonly LocalizedString m_displayName;
        private readonly LocalizedString m_description;

        #endregion

        #region Properties

        /// <summary>
        /// Gets variant name.
        /// </summary>
        public string Name { get; }

        #endregion

        /// <exception cref="ArgumentException"><paramref name="name"/> is invalid member name.</exception>
        public ReportViewVariant(string name, LocalizedString displayName, LocalizedString description)
        {
            // An invalid name throws before any field is assigned.
            Guard.ArgumentIsValidMemberName(name, nameof(name));

            this.Name = name;
            m_displayName = displayName;
            m_description = description;
        }

        /// <summary>
        /// Returns the name, which identifies the variant when it appears in lists or messages.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
