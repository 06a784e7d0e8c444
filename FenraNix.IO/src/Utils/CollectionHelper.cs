/*
 * Traversal helpers in two shapes. "Next" selectors follow a single chain, such as parent links,
 * until the selector returns null; "all" selectors expand each element into a sequence of
 * children. Single-root "all" overloads wrap the root in a one-element array, delegate to the
 * sequence overloads, and return an empty sequence for a null root. Except RecursiveAny and
 * RecursiveCount, results are produced lazily, so selectors run only as the caller enumerates.
 * Nothing tracks visited elements, so a chain or child selector that leads back to an earlier
 * element never ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.Utils
{
    internal static class CollectionHelper
    {
        #region Recursive - FuncNextRecursive<T>(T root)

        public static bool RecursiveAny<TSource>(TSource root, Func<TSource, TSource> recursiveSelector, Func<TSource, bool> predicate)
        {
            // The root itself is tested first and the walk stops at the first null; RecursiveCount
            // counts the same way, so a node with two ancestors gives 3 and a null root gives 0.
            for (var element = root; element != null; element = recursiveSelector(element))
                if (predicate(element))
                    return true;

            return false;
        }
        public static int RecursiveCount<TSource>(TSource root, Func<TSource, TSource> recursiveSelector)
        {
            var result = 0;
            for (var element = root; element != null; element = recursiveSelector(element))
                result++;

            return result;
        }

        public static IEnumerable<TSource> Recursive<TSource>(TSource root, Func<TSource, TSource> recursiveSelector)
        {
            for (var element = root; element != null; element = recursiveSelector(element))
                yield return element;
        }
        public static IEnumerable<TResult> Recursive<TSource, TResult>(TSource root, Func<TSource, TSource> recursiveSelector, Func<TSource, TResult> selector)
        {
            for (var element = root; element != null; element = recursiveSelector(element))
                yield return selector(element);
        }
        public static IEnumerable<TResult> RecursiveMany<TSource, TResult>(TSource root, Func<TSource, TSource> recursiveSelector, Func<TSource, IEnumerable<TResult>> selector)
        {
            for (var element = root; element != null; element = recursiveSelector(element))
                foreach (var item in selector(element))
                    yield return item;
        }

        #endregion

        #region Recursive - FuncAllRecursive<T>(T root)

        public static IEnumerable<TSource> Recursive<TSource>(this TSource root, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector)
        {
            // Delegates to the depth-first sequence overload, while the overloads with a selector
            // delegate to the breadth-first ones.
            return root != null ? Recursive(new TSource[] { root }, recursiveItemsSelector) : Enumerable.Empty<TSource>();
        }
        public static IEnumerable<TResult> Recursive<TSource, TResult>(TSource root, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector, Func<TSource, TResult> selector)
        {
            return root != null ? Recursive(new TSource[] { root }, recursiveItemsSelector, selector) : Enumerable.Empty<TResult>();
        }
        public static IEnumerable<TResult> RecursiveMany<TSource, TResult>(TSource root, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector, Func<TSource, IEnumerable<TResult>> selector)
        {
            return root != null ? RecursiveMany(new TSource[] { root }, recursiveItemsSelector, selector) : Enumerable.Empty<TResult>();
        }

        #endregion

        #region Recursive - FuncNextRecursive<IEnumerable<T>>(IEnumerable<T> items)

        /// <summary>
        /// Each item's whole chain is yielded before the next item, so ancestors shared by several
        /// items are yielded once per item.
        /// </summary>
        public static IEnumerable<TSource> Recursive<TSource>(this IEnumerable<TSource> items, Func<TSource, TSource> recursiveSelector)
        {
            foreach (var element in items)
                for (var element2 = element; element2 != null; element2 = recursiveSelector(element2))
                    yield return element2;
        }
        public static IEnumerable<TResult> Recursive<TSource, TResult>(this IEnumerable<TSource> items, Func<TSource, TSource> recursiveSelector, Func<TSource, TResult> selector)
        {
            foreach (var element in items)
                for (var element2 = element; element2 != null; element2 = recursiveSelector(element2))
                    yield return selector(element2);
        }
        public static IEnumerable<TResult> RecursiveMany<TSource, TResult>(this IEnumerable<TSource> items, Func<TSource, TSource> recursiveSelector, Func<TSource, IEnumerable<TResult>> selector)
        {
            foreach (var element in items)
                for (var element2 = element; element2 != null; element2 = recursiveSelector(element2))
                    foreach (var item in selector(element2))
                        yield return item;
        }

        #endregion

        #region Recursive - FuncAllRecursive<IEnumerable<T>>(IEnumerable<T> items)

        public static IEnumerable<TSource> Recursive<TSource>(this IEnumerable<TSource> items, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector)
        {
            // A LinkedList acts as the stack: children are inserted right after the current
            // element in their own order, and then the current element is removed. For items [A,B]
            // where A has children [A1,A2], this yields A, then A1 and A1's descendants, then A2,
            // then B.
            var stack = new LinkedList<TSource>(items);
            while (stack.Count > 0)
            {
                // Pop element from stack & push his dependencies
                var node = stack.First;
                // The element is yielded before its children are requested, so the caller sees a
                // node before the selector runs on it.
                yield return node.Value;

                var childDependencies = recursiveItemsSelector(node.Value);
                // A null child sequence is treated as a leaf.
                if (childDependencies != null)
                    foreach (var dependency in childDependencies)
                        node = stack.AddAfter(node, dependency);

                // Remove top
                stack.RemoveFirst();
            }
        }
        public static IEnumerable<TResult> Recursive<TSource, TResult>(this IEnumerable<TSource> items, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector, Func<TSource, TResult> selector)
        {
            // Uses a queue, so the order is breadth-first; the same example as above yields A, B,
            // A1, A2.
            var queue = new Queue<TSource>(items);
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                yield return selector(element);

                // Push element dependencies
                var childDependencies = recursiveItemsSelector(element);
                if (childDependencies != null)
                    foreach (var dependency in childDependencies)
                        queue.Enqueue(dependency);
            }
        }
        public static IEnumerable<TResult> RecursiveMany<TSource, TResult>(this IEnumerable<TSource> items, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector, Func<TSource, IEnumerable<TResult>> selector)
        {
            var queue = new Queue<TSource>(items);
            while (queue.Count > 0)
            {
                // Get next queue element dependencied
                var element = queue.Dequeue();

                // An element's own results come before those of its children; a null result adds
                // nothing, but the element's children are still visited.
                var selectorResults = selector(element);
                if (selectorResults != null)
                    foreach (var item in selectorResults)
                        yield return item;

                var childDependencies = recursiveItemsSelector(element);
                if (childDependencies != null)
                    foreach (var dependency in childDependencies)
                        queue.Enqueue(dependency);
            }
        }

        #endregion
    }
}
