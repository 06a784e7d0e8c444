/*
 * Extension methods for Tree<T> and TreeNode<T>: building trees from value paths or from flat
 * id/parent-id lists, deep copies that can be filtered or wrapped in ReadOnlyProxyTree, value
 * transforms that build a new tree or several alternative trees, merging one tree into another,
 * and traversals. Every walk uses an explicit Stack instead of recursion, so siblings are popped
 * last-first. The builders still add children in source order, so copies keep sibling order even
 * though they fill in subtrees in reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.DataStructures
{
    public static class TreeExtensions
    {
        #region Insert

        /// <summary>
        /// Walks the path in list from the root down. list[0] becomes the root of an empty tree, or
        /// must equal the existing root. Each later item reuses the first child with an equal
        /// value, or else is added as a new child. For example, inserting [a,b,c] and then [a,b,d]
        /// gives a→b→{c,d}.
        /// </summary>
        public static void Insert<T>(this Tree<T> tree, IList<T> list)
        {
            Guard.ArgumentNotNullOrEmpty(list, nameof(list));

            var node = tree.Root;

            if (node == null)
                tree.Root = node = new TreeNode<T>(list[0]);
            else if (!Equals(node.Value, list[0]))
                throw new ArgumentException("Invalid root value.", nameof(list));

            for (var i = 1; i < list.Count; i++)
            {
                var item = list[i];
                TreeNode<T> existingNode = null;
                foreach (var childNode in node.Childs)
                    if (Equals(childNode.Value, item))
                    {
                        existingNode = childNode;
                        break;
                    }
                // Childs.Add returns the new node, so it becomes the parent for the next item in
                // the path.
                node = existingNode ?? node.Childs.Add(item);
            }
        }
        /// <summary>
        /// Builds a forest from a flat list. Roots are items whose parentId is default or an empty
        /// string. Each node popped from the stack then claims every remaining item whose parentId
        /// equals its id. Example with int ids: A(1,0), B(2,1), C(3,2). A is a root, popping A
        /// attaches B, and popping B attaches C. Items whose parent id never matches stay in
        /// tempList and are left out of the result.
        /// </summary>
        public static IList<Tree<T>> FromList<T, TK>(this ICollection<T> list, Func<T, TK> id, Func<T, TK> parentId)
        {
            Guard.ArgumentNotNull(list, nameof(list));

            if (list.Count == 0)
                return new Tree<T>[0];

            var tempList = new List<T>(list);
            var resultList = new List<Tree<T>>();
            var stack = new Stack<TreeNode<T>>();

            // Walks backwards so RemoveAt does not shift indices not yet visited; as a result,
            // roots appear in resultList in reverse input order.
            for (var i = tempList.Count - 1; i >= 0; i--)
            {
                var item = tempList[i];
                if (IsDefaultOrEmpty(parentId(item)))
                {
                    var tree = new Tree<T>(item);
                    resultList.Add(tree);
                    stack.Push(tree.Root);
                    tempList.RemoveAt(i);
                }
            }

            // Any non-empty input with no root item reaches this throw.
            if (resultList.Count == 0 && tempList.Count > 0)
                throw new Exception("Root element not found.");

            // Stops early once every item has been placed, even if nodes remain on the stack.
            while (stack.Count > 0 && tempList.Count > 0)
            {
                var node = stack.Pop();
                var nodeId = id(node.Value);
                for (var i = tempList.Count - 1; i >= 0; i--)
                {
                    var item = tempList[i];
                    if (EqualityComparer<TK>.Default.Equals(parentId(item), nodeId))
                    {
                        // Because the scan runs backwards, siblings are added in reverse of their
                        // input order.
                        var childNode = node.Childs.Add(item);
                        stack.Push(childNode);
                        tempList.RemoveAt(i);
                    }
                }
            }

            return resultList;
        }

        #endregion

        #region Copy

        public static ITree<T> CopyConditionalReadOnly<T>(this ITree<T> tree, Func<ITreeNode<T>, bool> conditional)
        {
            return new ReadOnlyProxyTree<T>(CopyConditional(tree, conditional));
        }
        /// <summary>
        /// Nodes are tested against the source tree. A root that fails gives an empty tree, and a
        /// child that fails is never pushed, so its whole subtree is dropped even if its
        /// descendants would pass.
        /// </summary>
        public static Tree<T> CopyConditional<T>(this ITree<T> tree, Func<ITreeNode<T>, bool> conditional)
        {
            if (tree.Root == null || !conditional(tree.Root))
                return new Tree<T>();

            var result = new Tree<T>(tree.Root.Value);
            var stack = new Stack<Tuple<ITreeNode<T>, TreeNode<T>>>();
            stack.Push(Tuple.Create(tree.Root, result.Root));

            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                foreach (var child in pair.Item1.Childs)
                {
                    if (conditional(child))
                    {
                        var node = pair.Item2.Childs.Add(child.Value);
                        stack.Push(Tuple.Create(child, node));
                    }
                }
            }

            return result;
        }
        public static ITree<T> CopyReadOnly<T>(this ITree<T> tree)
        {
            return new ReadOnlyProxyTree<T>(Copy(tree));
        }
        /// <summary>
        /// Deep-copies the structure only; each Value is assigned as-is, so reference-type values
        /// are shared with the source.
        /// </summary>
        public static Tree<T> Copy<T>(this ITree<T> tree)
        {
            return tree.Root != null ? CreateTree(tree.Root) : new Tree<T>();
        }
        public static TreeNode<T> Copy<T>(this ITreeNode<T> root)
        {
            var result = new TreeNode<T>(root.Value);
            var stack = new Stack<Tuple<ITreeNode<T>, TreeNode<T>>>();
            stack.Push(Tuple.Create(root, result));

            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                foreach (var child in pair.Item1.Childs)
                {
                    var node = pair.Item2.Childs.Add(child.Value);
                    stack.Push(Tuple.Create(child, node));
                }
            }

            return result;
        }
        /// <summary>
        /// Same as the public Copy, but also maps every source node to its copy. VariantTransform
        /// relies on this map to move pending work entries onto the clone.
        /// </summary>
        private static TreeNode<T> Copy<T>(this ITreeNode<T> root, out IDictionary<ITreeNode<T>, TreeNode<T>> copyDictionary)
        {
            copyDictionary = new Dictionary<ITreeNode<T>, TreeNode<T>>();
            var result = new TreeNode<T>(root.Value);
            var stack = new Stack<Tuple<ITreeNode<T>, TreeNode<T>>>();
            stack.Push(Tuple.Create(root, result));


            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                copyDictionary[pair.Item1] = pair.Item2;
                foreach (var child in pair.Item1.Childs)
                {
                    var node = pair.Item2.Childs.Add(child.Value);
                    stack.Push(Tuple.Create(child, node));
                }
            }

            return result;
        }
        public static ITree<T> CreateReadOnlyTree<T>(this ITreeNode<T> root)
        {
            return new ReadOnlyProxyTree<T>(CreateTree(root));
        }
        public static Tree<T> CreateTree<T>(this ITreeNode<T> root)
        {
            return new Tree<T>(Copy(root));
        }

        #endregion

        #region Transform

        public static ITree<R> TransformReadOnly<T, R>(this ITree<T> tree, TreeNodeTransformDelegate<T, R> transformMethod)
        {
            return new ReadOnlyProxyTree<R>(Transform(tree, transformMethod));
        }
        public static Tree<R> Transform<T, R>(this ITree<T> tree, TreeNodeTransformDelegate<T, R> transformMethod)
        {
            return tree.Root != null ? new Tree<R>(Transform(tree.Root, transformMethod)) : new Tree<R>();
        }
        /// <summary>
        /// The delegate gets the source node and the already-built parent in the result tree (null
        /// for the root), so a child's value can depend on its parent's computed value.
        /// </summary>
        public static TreeNode<R> Transform<T, R>(this ITreeNode<T> root, TreeNodeTransformDelegate<T, R> transformMethod)
        {
            var node = new TreeNode<R>(transformMethod(root, null));
            var stack = new Stack<Tuple<ITreeNode<T>, TreeNode<R>>>();
            stack.Push(Tuple.Create(root, node));

            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                foreach (var child in pair.Item1.Childs)
                {
                    var childNode = pair.Item2.Childs.Add(transformMethod(child, pair.Item2));
                    stack.Push(Tuple.Create(child, childNode));
                }
            }

            return node;
        }
        public static IEnumerable<ITree<R>> VariantTransformReadOnly<T, R>(this ITree<T> tree, TreeNodeVariantTransformDelegate<T, R> transformMethod)
        {
            foreach (var i in VariantTransform(tree, transformMethod))
                yield return new ReadOnlyProxyTree<R>(i);
        }
        public static IEnumerable<Tree<R>> VariantTransform<T, R>(this ITree<T> tree, TreeNodeVariantTransformDelegate<T, R> transformMethod)
        {
            if (tree.Root != null)
                foreach (var node in VariantTransform(tree.Root, transformMethod))
                    yield return new Tree<R>(node);
        }
        /// <summary>
        /// Each delegate call yields alternative values for one node, and every combination becomes
        /// a separate result tree. Work entries are (source node, result node, index of next source
        /// child to handle). Example: root yields [r], and children x and y yield [x1,x2] and [y1].
        /// The results are r→{x1,y1} and r→{x2,y1}. A tree is yielded only when its own work stack
        /// empties, and the enumeration is lazy.
        /// </summary>
        public static IEnumerable<TreeNode<R>> VariantTransform<T, R>(this ITreeNode<T> root, TreeNodeVariantTransformDelegate<T, R> transformMethod)
        {
            // Each entry pairs a partial result root with its own pending work stack.
            var treeStack = new Stack<Tuple<TreeNode<R>, Stack<Tuple<ITreeNode<T>, TreeNode<R>, int>>>>();

            // Every root value starts an independent partial tree; if the root yields nothing, the
            // method yields nothing.
            foreach (var value in transformMethod(root, null))
            {
                var node = new TreeNode<R>(value);
                var stack = new Stack<Tuple<ITreeNode<T>, TreeNode<R>, int>>();
                stack.Push(Tuple.Create(root, node, 0));
                treeStack.Push(Tuple.Create(node, stack));
            }

            while (treeStack.Count > 0)
            {
                var pair = treeStack.Pop();
                var rootNode = pair.Item1;
                var stack = pair.Item2;

                // Cleared when some child yields no values; that partial tree is then dropped and
                // never yielded.
                var flag = true;
                while (stack.Count > 0 && flag)
                {
                    var p = stack.Pop();
                    var i = p.Item3;
                    foreach (var child in p.Item1.Childs.Skip(p.Item3))
                    {
                        var j = 0;
                        TreeNode<R> childNode = null;
                        foreach (var value in transformMethod(child, p.Item2))
                        {
                            // The first value extends the current tree in place; every later value
                            // branches off a clone.
                            if (++j == 1)
                            {
                                childNode = p.Item2.Childs.Add(value);
                                stack.Push(Tuple.Create(child, childNode, 0));
                            }
                            else
                            {
                                // The clone is taken after the first value was added, so it
                                // already contains childNode, whose copy is then given the
                                // alternative value.
                                var copyRootNode = rootNode.Copy(out var copyDictionary);
                                copyDictionary[childNode].Value = value;
                                // Stack enumerates top-to-bottom, so Reverse makes the rebuilt
                                // stack keep the original order, with the remaining entries mapped
                                // onto the clone's nodes.
                                var copyStack = new Stack<Tuple<ITreeNode<T>, TreeNode<R>, int>>(stack.Select(x => Tuple.Create(x.Item1, copyDictionary[x.Item2], x.Item3)).Reverse());
                                // The clone resumes this parent at the next sibling (i + 1),
                                // because the current tree continues the loop over the remaining
                                // siblings itself.
                                copyStack.Push(Tuple.Create(p.Item1, copyDictionary[p.Item2], i + 1));

                                treeStack.Push(Tuple.Create(copyRootNode, copyStack));
                            }
                        }

                        if (j == 0)
                        {
                            flag = false;
                            break;
                        }
                        
                        // Tracks the index of the sibling being handled so a clone can resume
                        // after it.
                        i++;
                    }
                }

                if (flag)
                    yield return rootNode;
            }
        }

        #endregion

        #region Extend

        /// <summary>
        /// Uses the extension's values unchanged for any nodes it adds.
        /// </summary>
        public static void Extend<T>(this TreeNode<T> node, TreeNode<T> extension, Func<T, T, bool> compare)
        {
            Extend(node, extension, compare, (s, d) => s.Value);
        }
        /// <summary>
        /// Merges extension into node: each extension child is matched to the first target child
        /// that compare accepts, or else a new child is created by transformMethod. Existing target
        /// nodes keep their values. Roots that do not match throw ArgumentException with an empty
        /// message.
        /// </summary>
        public static void Extend<T, G>(this TreeNode<T> node, ITreeNode<G> extension, Func<T, G, bool> compare, TreeNodeTransformDelegate<G, T> transformMethod)
        {
            if (!compare(node.Value, extension.Value))
                throw new System.ArgumentException("", nameof(extension));

            var stack = new Stack<Tuple<TreeNode<T>, ITreeNode<G>>>();
            stack.Push(Tuple.Create(node, extension));

            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                var targetNode = pair.Item1;

                foreach (var extension_child in pair.Item2.Childs)
                {
                    TreeNode<T> target_child = null;
                    foreach (var i in targetNode.Childs)
                    {
                        if (compare(i.Value, extension_child.Value))
                        {
                            target_child = i;
                            break;
                        }
                    }

                    if (target_child == null)
                    {
                        // transformMethod gets the extension child and the target parent it will
                        // be added under.
                        target_child = new TreeNode<T>(transformMethod(extension_child, targetNode));
                        targetNode.Childs.Add(target_child);
                    }

                    stack.Push(Tuple.Create(target_child, extension_child));
                }
            }
        }

        #endregion

        #region Iterate

        /// <summary>
        /// Every node of iteratePattern must have a match among the children of the corresponding
        /// source node, chosen as the first one compare accepts. Each matched pair is visited
        /// parent before children, with siblings last-first. A missing match throws, but pairs
        /// popped earlier have already been visited.
        /// </summary>
        public static void Iterate<T, G>(this ITreeNode<T> node, ITreeNode<G> iteratePattern, Func<T, G, bool> compare, Action<T, G> visit)
        {
            if (!compare(node.Value, iteratePattern.Value))
                throw new ArgumentException("Iterate pattern not found.", "iterate");

            var stack = new Stack<Tuple<ITreeNode<T>, ITreeNode<G>>>();
            stack.Push(Tuple.Create(node, iteratePattern));

            while (stack.Count > 0)
            {
                var pair = stack.Pop();
                var sourceNode = pair.Item1;
                var iterateNode = pair.Item2;

                foreach (var iterateChild in iterateNode.Childs)
                {
                    ITreeNode<T> sourceChild = null;
                    foreach (var i in sourceNode.Childs)
                    {
                        if (compare(i.Value, iterateChild.Value))
                        {
                            sourceChild = i;
                            break;
                        }
                    }

                    if (sourceChild == null)
                        throw new ArgumentException("Iterate pattern not found.", "iterate");

                    stack.Push(Tuple.Create(sourceChild, iterateChild));
                }

                // Runs after the children are pushed, but still before any of them is popped.
                visit(sourceNode.Value, iterateNode.Value);
            }
        }
        /// <summary>
        /// Labels nodes with outline numbers: root "1", its children "1.1", "1.2", and so on, by
        /// their position in Childs. Since siblings are pushed in order, a root with three children
        /// visits "1", "1.3", "1.2", "1.1", each followed by its own subtree.
        /// </summary>
        public static void OrderVisit<T>(this ITreeNode<T> root, Action<string, ITreeNode<T>> visit)
        {
            var stack = new Stack<Tuple<string, ITreeNode<T>>>();
            stack.Push(new Tuple<string, ITreeNode<T>>("1", root));
            while (stack.Count > 0)
            {
                var pair = stack.Pop();

                var i = 0;
                foreach (var child in pair.Item2.Childs)
                    stack.Push(Tuple.Create(pair.Item1 + "." + ++i, child));

                visit(pair.Item1, pair.Item2);
            }
        }
        public static IEnumerable<ITreeNode<T>> GetPreOrder<T>(this ITree<T> tree)
        {
            return tree.Root != null ? tree.Root.GetPreOrder() : Enumerable.Empty<ITreeNode<T>>();
        }
        /// <summary>
        /// Lazy pre-order. Parents come before children, but siblings come last-first: a root with
        /// children a and b yields root, b, a.
        /// </summary>
        public static IEnumerable<ITreeNode<T>> GetPreOrder<T>(this ITreeNode<T> root)
        {
            var stack = new Stack<ITreeNode<T>>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                foreach (var child in node.Childs)
                    stack.Push(child);
            }
        }
        public static IEnumerable<ITreeNode<T>> GetPostOrder<T>(this ITree<T> tree)
        {
            return tree.Root != null ? tree.Root.GetPostOrder() : Enumerable.Empty<ITreeNode<T>>();
        }
        /// <summary>
        /// Reversing the last-first pre-order gives a true post-order with siblings in original
        /// order (a, b, root). Reverse buffers the whole sequence before yielding the first node.
        /// </summary>
        public static IEnumerable<ITreeNode<T>> GetPostOrder<T>(this ITreeNode<T> root)
        {
            return root.GetPreOrder().Reverse();
        }
        /// <summary>
        /// Climbs Parent links to the top and then yields from that top node down to node,
        /// inclusive.
        /// </summary>
        public static IEnumerable<ITreeNode<T>> GetPath<T>(this ITreeNode<T> node)
        {
            var stack = new Stack<ITreeNode<T>>();
            for (var i = node; i != null; i = i.Parent)
                stack.Push(i);
            while (stack.Count > 0)
                yield return stack.Pop();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Default covers null, 0 and similar values, so with int ids a parent id of 0 marks a
        /// root, and no item's children can point to an id equal to default.
        /// </summary>
        private static bool IsDefaultOrEmpty<T>(T value)
        {
            if (EqualityComparer<T>.Default.Equals(value, default))
                return true;

            if (value is string stringValue && stringValue.Length == 0)
                return true;

            return false;
        }

        #endregion
    }
}
