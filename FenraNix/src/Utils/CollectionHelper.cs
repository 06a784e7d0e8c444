using System;
using System.Collections.Generic;

namespace FenraNix.Utils
{
    public static class CollectionHelper
    {
        /// <summary>
        /// Yields the root, then each next item from <paramref name="recursiveSelector"/> until it
        /// gives null. A null root yields nothing.
        /// </summary>
        public static IEnumerable<TSource> Recursive<TSource>(this TSource root, Func<TSource, TSource> recursiveSelector)
            where TSource : class
        {
            for (var current = root; current != null; current = recursiveSelector(current))
                yield return current;
        }
        /// <summary>
        /// Yields the root and then its items depth-first, each item before its own items. Null
        /// item lists are skipped.
        /// </summary>
        public static IEnumerable<TSource> Recursive<TSource>(TSource root, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector)
        {
            if (root == null)
                yield break;

            var stack = new Stack<IEnumerator<TSource>>();
            yield return root;
            stack.Push((recursiveItemsSelector(root) ?? Array.Empty<TSource>()).GetEnumerator());

            while (stack.Count > 0)
            {
                var enumerator = stack.Peek();
                if (!enumerator.MoveNext())
                {
                    enumerator.Dispose();
                    stack.Pop();
                    continue;
                }

                var item = enumerator.Current;
                yield return item;
                if (item != null)
                    stack.Push((recursiveItemsSelector(item) ?? Array.Empty<TSource>()).GetEnumerator());
            }
        }
    }
}
