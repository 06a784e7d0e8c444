using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VPhone.Framework.Collections
{
    /// <summary>
    /// A read-only view of a list.
    /// </summary>
    public class ReadOnlyProxyList<T> : ReadOnlyCollection<T>
    {
        public ReadOnlyProxyList(IList<T> list) : base(list) { }
    }
}
