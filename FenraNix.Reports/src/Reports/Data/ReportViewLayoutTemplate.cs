/*
 * Pairs a validated template name and localized texts with a factory that produces a report
 * layout. CreateLayout calls that factory each time it is asked, so the template itself stores no
 * layout.
 */
using System;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represents view layout template.
    /// </summary>
    [Serializable]
    public class ReportViewLayoutTemplate
    {
        #region Fields

        private readonly LocalizedString m_displayName;
        private readonly LocalizedString m_description;
        private readonly Func<ReportLayout> m_provider;

        #endregion

        #region Properties

        /// <summary>
        /// Gets template name.
        /// </summary>
        public string Name { get; }
        #endregion

        #region Ctor

        /// <exception cref="ArgumentException"><paramref name="name"/> is invalid member name.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="provider"/> is null.</exception>
        public ReportViewLayoutTemplate(string name, LocalizedString displayName, LocalizedString description, Func<ReportLayout> provider)
        {
            // The name is checked before the provider, so an invalid name throws even when the
            // provider is also null.
            Guard.ArgumentIsValidMemberName(name, nameof(name));
            Guard.ArgumentNotNull(provider, nameof(provider));

            Name = name;
            m_displayName = displayName;
            m_description = description;
            m_provider = provider;
        }

        #endregion

        /// <summary>
        /// Create layout.
        /// </summary>
        public ReportLayout CreateLayout()
        {
            // Nothing is cached: each call runs the provider again and returns whatever it
            // produces.
            return m_provider.Invoke();
        }
        /// <summary>
        /// The name is what identifies a template, and Validate in the view builder compares these
        /// names for duplicates.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
