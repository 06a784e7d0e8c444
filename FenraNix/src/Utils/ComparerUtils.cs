using System.Collections;
using System.Linq;

namespace FenraNix.Utils
{
    public static class ComparerUtils
    {
        /// <summary>
        /// Same count and equal items at each index; two nulls are equal, one null is not.
        /// </summary>
        public static bool Equals(IList first, IList second)
        {
            return CollectionHelper.SequenceEqual(first?.Cast<object>().ToList(), second?.Cast<object>().ToList());
        }
    }
}
