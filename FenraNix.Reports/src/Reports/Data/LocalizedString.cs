using System;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// A display text given as plain text or as a function read each time the text is shown, so
    /// that it follows the current culture. The default value is empty.
    /// </summary>
    public struct LocalizedString
    {
        private readonly string m_value;
        private readonly Func<string> m_provider;

        public bool IsEmpty => m_provider == null && string.IsNullOrEmpty(m_value);

        public LocalizedString(string value)
        {
            m_value = value;
            m_provider = null;
        }
        public LocalizedString(Func<string> provider)
        {
            m_value = null;
            m_provider = provider;
        }

        public override string ToString()
        {
            return m_provider != null ? m_provider() : m_value;
        }

        public static implicit operator LocalizedString(string value) => new LocalizedString(value);
    }
}
