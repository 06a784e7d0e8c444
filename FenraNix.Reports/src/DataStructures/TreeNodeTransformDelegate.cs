using System;
using System.Collections.Generic;

namespace FenraNix.DataStructures
{
    /// <summary>
    /// Delegate that transform tree node (with childs included) from <see cref="T"/> to other <see cref="R"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="R"></typeparam>
    /// <param name="source"></param>
    /// <param name="destinationParent"></param>
    /// <returns></returns>
    public delegate R TreeNodeTransformDelegate<T, R>(ITreeNode<T> source, ITreeNode<R> destinationParent);
    /// <summary>
    /// Delegate that transform tree node (with childs included) from <see cref="T"/> to other <see cref="R"/> with multiple results.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="R"></typeparam>
    /// <param name="source"></param>
    /// <param name="destinationParent"></param>
    /// <returns></returns>
    public delegate IEnumerable<R> TreeNodeVariantTransformDelegate<T, R>(ITreeNode<T> source, ITreeNode<R> destinationParent);
}
