using System.Collections;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Collections
{
    /// <summary>
    /// Enumerates a source without exposing it, so callers cannot cast back and change it.
    /// </summary>
    internal class ReadOnlyProxyEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> m_source;

        public ReadOnlyProxyEnumerable(IEnumerable<T> source)
        {
            Guard.ArgumentNotNull(source, nameof(source));
            m_source = source;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var item in m_source)
                yield return item;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
