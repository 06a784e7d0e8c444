using System;
using System.Collections;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// Drag and drop effects; the values are those of the desktop toolkits, so a platform casts them.
    /// </summary>
    [Flags]
    public enum UIDragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Scroll = unchecked((int)0x80000000),
        All = Copy | Move | Scroll,
    }

    /// <summary>
    /// What a source gives for dragged items: the data and the effects it allows.
    /// </summary>
    public class UIDragResult
    {
        public object Data { get; }
        public UIDragDropEffects AllowedEffects { get; }

        public UIDragResult(object data, UIDragDropEffects allowedEffects)
        {
            Data = data;
            AllowedEffects = allowedEffects;
        }
    }

    /// <summary>
    /// A source whose items can be dragged out of the list showing it.
    /// </summary>
    public interface IDataSourceDragService
    {
        UIDragResult Drag(IList items);
    }
    /// <summary>
    /// A source that takes drops; DestinationIndex of the info is the row dropped on.
    /// </summary>
    public interface IDataSourceDropService
    {
        UIDragDropEffects CanDrop(UIDropInfo info);
        void Drop(UIDropInfo info);
    }

    /// <summary>
    /// A list that keeps its own layout and says when it changes.
    /// </summary>
    public interface IListWithLayout
    {
        States.ListLayoutModel Layout { get; set; }
        event EventHandler LayoutChanged;
    }

    /// <summary>
    /// Moving an item before or after a target, or copying it under the target (as its child).
    /// </summary>
    public enum ListArrangeOperation
    {
        MoveBefore,
        MoveAfter,
        Copy,
    }
    /// <summary>
    /// A list that arranges its items itself.
    /// </summary>
    public interface IListArrangeSupport
    {
        bool CanArrange(ListArrangeOperation operation, object item, object target);
        bool Arrange(ListArrangeOperation operation, object item, object target);
    }
    /// <summary>
    /// An item that arranges itself against a target.
    /// </summary>
    public interface INodeArrangeSupport
    {
        bool CanArrange(ListArrangeOperation operation, object target);
        bool Arrange(ListArrangeOperation operation, object target);
    }
}
