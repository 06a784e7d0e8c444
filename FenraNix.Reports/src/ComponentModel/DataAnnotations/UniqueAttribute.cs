/*
 * Flags repeated items in a collection, comparing either the items themselves or the value of one
 * named property on each. Every occurrence after the first is reported with its index, so [a, b,
 * a, a] fails with entries at 2 and 3. Non-enumerable values, empty lists and lists whose property
 * can't be resolved all pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenraNix.Utils;

namespace FenraNix.ComponentModel.DataAnnotations
{
    class UniqueAttribute : CollectionValidationAttribute
    {
        public string PropertyName { get; set; }

        public override bool IsValid(object value, List<InvalidEntry> entries)
        {
            if (!(value is IEnumerable enumerable))
                return true;

            // Materializing the sequence lets it be read by index for the first item and then
            // enumerated without re-running a lazy sequence.
            IList list = enumerable is IList l ? l : enumerable.Cast<object>().ToList();
            var result = true;
            var hasPropertyName = !string.IsNullOrEmpty(PropertyName);

            //++ Cache values
            var scanned = new HashSet<object>();

            //-- Gets values

            if (hasPropertyName)
            {
                PropertyInfo property = null;

                if (list.Count == 0)
                    return true;

                // The property is looked up on the first item's runtime type only. A null first
                // item leaves it unresolved, and the check passes.
                var first = list[0];
                if (first != null)
                    property = TypeUtils.GetProperty(first.GetType(), PropertyName, false, false);
                if (property == null)
                    return true;

                var index = 0;
                foreach (var item in list)
                {
                    // Null items map to null values, so two null items count as a duplicate.
                    var value2 = item == null ? null : property.GetValue(item, null);
                    if (!scanned.Add(value2))
                    {
                        AddNotUnique(entries, index, item);
                        result = false;
                    }
                    index++;
                }
            }
            else
            {
                var index = 0;
                foreach (var item in list)
                {
                    if (!scanned.Add(item))
                    {
                        AddNotUnique(entries, index, item);
                        result = false;
                    }
                    index++;
                }
            }

            return result;
        }

        private void AddNotUnique(List<InvalidEntry> entries, int index, object item)
        {
            entries?.Add(new InvalidEntry(index, item, string.IsNullOrEmpty(PropertyName) ? null : new[] { PropertyName, }));
        }
    }
}
