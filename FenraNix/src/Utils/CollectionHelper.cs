using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Collections;

namespace FenraNix.Utils
{
    public static class CollectionHelper
    {
        /// <summary>
        /// Yields the root, then each next item from <paramref name="recursiveSelector"/> until it
        /// gives null. A null root yields nothing.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public static IEnumerable<TSource> Recursive<TSource>(this TSource root, Func<TSource, TSource> recursiveSelector)
            where TSource : class
        {
            for (var current = root; current != null; current = recursiveSelector(current))
                yield return current;
        }
        /// <summary>
        /// As above, for a selector whose result type is wider than the root's: the walk goes on
        /// while the items are of the root's type and stops at the first that is not (or null).
        /// Where both overloads fit, the one above is chosen.
        /// </summary>
        public static IEnumerable<TItem> Recursive<TSource, TItem>(this TSource root, Func<TSource, TItem> recursiveSelector)
            where TSource : class, TItem
            where TItem : class
        {
            for (TItem current = root; current != null; current = current is TSource source ? recursiveSelector(source) : null)
                yield return current;
        }
        /// <summary>
        /// Yields the root and then its items depth-first, each item before its own items. Null
        /// item lists are skipped.
        /// </summary>
        public static IEnumerable<TSource> Recursive<TSource>(this TSource root, Func<TSource, IEnumerable<TSource>> recursiveItemsSelector)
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
        /// <summary>
        /// The collections one after another, in argument order.
        /// </summary>
        public static IEnumerable<T> Combine<T>(params IEnumerable<T>[] collections)
        {
            return collections.SelectMany(x => x);
        }

        /// <summary>
        /// Same count and equal items at each index; two nulls are equal, one null is not.
        /// </summary>
        public static bool SequenceEqual<T>(IList<T> first, IList<T> second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            if (first.Count != second.Count)
                return false;

            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < first.Count; i++)
                if (!comparer.Equals(first[i], second[i]))
                    return false;

            return true;
        }

        /// <summary>
        /// Makes destination follow source in order: for each source item the matching destination
        /// item (searched from that position on) is moved into place, or a new one is created and
        /// inserted; destination items left over at the end are removed.
        /// </summary>
        public static void SynchronizeWithOrder<TSource, TDestination>(IEnumerable<TSource> source, IList<TDestination> destination, Func<TSource, TDestination, bool> equals, Func<TSource, TDestination> create)
        {
            Guard.ArgumentNotNull(source, nameof(source));
            Guard.ArgumentNotNull(destination, nameof(destination));

            var index = 0;
            foreach (var item in source)
            {
                var found = -1;
                for (var i = index; i < destination.Count; i++)
                {
                    if (equals(item, destination[i]))
                    {
                        found = i;
                        break;
                    }
                }

                if (found == -1)
                    destination.Insert(index, create(item));
                else if (found != index)
                {
                    var existing = destination[found];
                    destination.RemoveAt(found);
                    destination.Insert(index, existing);
                }
                index++;
            }

            while (destination.Count > index)
                destination.RemoveAt(destination.Count - 1);
        }
        /// <summary>
        /// Clears destination and adds every source item.
        /// </summary>
        public static void SynchronizeWithClear<T>(IEnumerable<T> source, ICollection<T> destination)
        {
            destination.Clear();
            foreach (var item in source)
                destination.Add(item);
        }

        /// <summary>
        /// Element type of an array, T of IEnumerable&lt;T&gt;, object for any other IEnumerable,
        /// else null.
        /// </summary>
        public static Type GetItemType(this Type type)
        {
            Guard.ArgumentNotNull(type, nameof(type));

            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return type.GetGenericArguments()[0];

            foreach (var i in type.GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return i.GetGenericArguments()[0];

            return typeof(IEnumerable).IsAssignableFrom(type) ? typeof(object) : null;
        }
        public static Type GetItemType(object collection)
        {
            return collection?.GetType().GetItemType();
        }

        /// <summary>
        /// An IList that is neither read-only nor fixed-size (arrays are fixed-size). With
        /// newInstance the item type must also be creatable: a value type, or a concrete class with
        /// a public parameterless constructor.
        /// </summary>
        public static bool AllowAdd(this object collection, bool newInstance = false)
        {
            if (!(collection is IList list) || list.IsReadOnly || list.IsFixedSize)
                return false;
            if (!newInstance)
                return true;

            var itemType = GetItemType(collection);
            return itemType != null && (itemType.IsValueType || !itemType.IsAbstract && !itemType.IsInterface && itemType.HasDefaultConstructor());
        }
        /// <summary>
        /// Never for arrays; IBindingList.AllowRemove for binding lists; otherwise a writable IList.
        /// </summary>
        public static bool AllowRemove(this object collection)
        {
            if (collection == null || collection.GetType().IsArray)
                return false;
            if (collection is IBindingList bindingList)
                return bindingList.AllowRemove;

            return collection is IList list && !list.IsReadOnly;
        }
        public static void Add(object collection, object item)
        {
            ((IList)collection).Add(item);
        }
        /// <summary>
        /// First item of an IEnumerable; null when empty or not a collection.
        /// </summary>
        public static object FirstOrDefault(object collection)
        {
            if (collection is IEnumerable enumerable)
                foreach (var item in enumerable)
                    return item;

            return null;
        }

        /// <summary>
        /// The first item whose key repeats the key of an earlier item, or default.
        /// </summary>
        public static TSource GetFirstNonuniqueOrDefault<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in source)
                if (!keys.Add(keySelector(item)))
                    return item;

            return default;
        }

        /// <summary>
        /// A live list of proxies over a non-generic source list: proxies are created from source
        /// items when read, and written proxies are stored as their source (found or created).
        /// </summary>
        public static IList<TProxy> ToTransformProxyListFormCollection<TSource, TProxy>(this IList sourceCollection, Func<TSource, TProxy> createProxyFromSource, Func<TProxy, TSource> createSourceFromProxy, Func<TProxy, TSource> getSourceFromProxy)
            where TSource : class
            where TProxy : class
        {
            return new TransformProxyList<TSource, TProxy>(sourceCollection, createProxyFromSource, createSourceFromProxy, getSourceFromProxy);
        }
        /// <summary>
        /// A live list showing the TSource items of a non-generic list as TResult; an added item
        /// must be a TSource.
        /// </summary>
        public static IList<TResult> ToCastListFormCollection<TSource, TResult>(this IList sourceCollection)
            where TSource : class
            where TResult : class
        {
            return new TransformProxyList<TSource, TResult>(sourceCollection, x => (TResult)(object)x, x => (TSource)(object)x, x => x as TSource);
        }
        /// <summary>
        /// As ToCastListFormCollection, but every item is cast without a check.
        /// </summary>
        public static IList<TResult> ToCastListUnsafeFormCollection<TSource, TResult>(this IList sourceCollection)
            where TSource : class
            where TResult : class
        {
            return new TransformProxyList<TSource, TResult>(sourceCollection, x => (TResult)(object)x, x => (TSource)(object)x, x => (TSource)(object)x);
        }
        /// <summary>
        /// A live view of the list as another item type; an added item must be a TSource.
        /// </summary>
        public static IList<TResult> ToCastList<TSource, TResult>(this IList<TSource> sourceCollection)
            where TSource : class
            where TResult : class
        {
            return ToCastListFormCollection<TSource, TResult>((IList)sourceCollection);
        }
        /// <summary>
        /// A live view of a non-generic list as TResult; every item is cast without a check.
        /// </summary>
        public static IList<TResult> ToCastListUnsafe<TResult>(this IList sourceCollection)
            where TResult : class
        {
            return ToCastListUnsafeFormCollection<object, TResult>(sourceCollection);
        }
        public static IList<TProxy> ToTransformProxyList<TSource, TProxy>(this IList<TSource> sourceCollection, Func<TSource, TProxy> createProxyFromSource, Func<TProxy, TSource> createSourceFromProxy, Func<TProxy, TSource> getSourceFromProxy)
            where TSource : class
            where TProxy : class
        {
            return new TypedTransformProxyList<TSource, TProxy>(sourceCollection, createProxyFromSource, createSourceFromProxy, getSourceFromProxy);
        }
        /// <summary>
        /// A live read-only view of the selector applied to each source item.
        /// </summary>
        public static IList<TResult> ToSelectorProxyList<TSource, TResult>(this IList<TSource> sourceCollection, Func<TSource, TResult> selector)
            where TSource : class
        {
            return new TypedSelectorProxyList<TSource, TResult>(sourceCollection, selector);
        }
    }
}
#if !NET9_0_OR_GREATER

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's overload priority marker, which net48 lacks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public int Priority { get; }

        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }
    }
}
#endif
