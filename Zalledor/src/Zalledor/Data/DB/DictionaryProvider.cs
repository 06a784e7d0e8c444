using System;
using System.Collections.Generic;
using Zalledor.UI.ComponentModel;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// The program's named dictionaries, each with the loader of its entries. "Jezyki": the
    /// languages the program's texts are in (Polish only).
    /// </summary>
    public class DictionaryProvider
    {
        public IEnumerable<(string, Func<IList<IValueWithCaption>>)> GetDictionaries()
        {
            yield return ("Jezyki", () => new IValueWithCaption[] { new Entry("pl", "Polski") });
        }

        private class Entry : IValueWithCaption
        {
            public object Value { get; }
            public string Caption { get; }

            public Entry(object value, string caption)
            {
                Value = value;
                Caption = caption;
            }
        }
    }
}
