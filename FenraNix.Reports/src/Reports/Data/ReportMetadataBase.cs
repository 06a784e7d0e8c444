/*
 * Stores property values as name/value pairs keyed by the calling property's name, so derived
 * classes can back properties without fields. Lookups are linear, and each name keeps at most one
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FenraNix.UI;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportMetadataBase
    {
        #region Properties

        private readonly List<(string Name, object Value)> _values = new List<(string Name, object Value)>();

        #endregion

        #region Helpers

        protected T GetValue<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            // A missing name yields a default tuple whose Value is null, and a stored null also
            // fails the type test, so both return defaultValue.
            if (_values.FirstOrDefault(x => x.Name == name).Value is T value)
                return value;

            return defaultValue;
        }

        protected void SetValue<T>(T value, [CallerMemberName] string name = null)
        {
            for (var i = 0; i < _values.Count; i++)
            {
                if (_values[i].Name == name)
                {
                    _values[i] = (name, value);
                    return;
                }
            }

            _values.Add((name, value));
        }

        #endregion
    }
}
