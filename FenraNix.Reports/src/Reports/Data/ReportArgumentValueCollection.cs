/*
 * Keeps named report argument values in a dictionary. Reading a name that was never set yields
 * null instead of throwing.
 */
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportArgumentValueCollection
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                Guard.ArgumentIsValidMemberName(key, nameof(key));

                // A missing key returns null, so an unset argument reads the same as one set to
                // null.
                return m_values.TryGetValue(key, out var o) ? o : null;
            }
            set
            {
                Guard.ArgumentIsValidMemberName(key, nameof(key));

                m_values[key] = value;
            }
        }
    }
}
