/*
 * Base for validators that check a whole collection. The one-argument IsValid passes null for
 * entries, so no per-item details are gathered. Callers that want details pass a list, which
 * subclasses fill with InvalidEntry records.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI.Annotations;

namespace FenraNix.ComponentModel.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    abstract class CollectionValidationAttribute : UIValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return IsValid(value, null);
        }
        public abstract bool IsValid(object value, List<InvalidEntry> entries);

        public class InvalidEntry
        {
            public int Index { get; }
            public object Item { get; }
            public IEnumerable<string> MemberNames { get; }

            public InvalidEntry(int index, object item, IEnumerable<string> memberNames)
            {
                Index = index;
                Item = item;
                MemberNames = memberNames;
            }
        }
    }
}
