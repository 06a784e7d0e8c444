using System.Collections.Generic;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// The values an item is to take, by property name (Start, End, ResourceId of a scheduler
    /// item, for example); of a changed item, only those that differ from its own.
    /// </summary>
    public class UIItemChanges : Dictionary<string, object>
    {
        public bool IsEmpty => Count == 0;
    }

    /// <summary>
    /// An item the user changed in a view (moved or resized in a scheduler, for example).
    /// </summary>
    public class UIItemUpdatedEventArgs : UIItemEventArgs
    {
        public UIItemChanges Changes { get; }

        public UIItemUpdatedEventArgs(object item, UIItemChanges changes) : base(item)
        {
            Changes = changes;
        }
    }

    /// <summary>
    /// An item the user asked to create in a view, with the values it is to have.
    /// </summary>
    public class UIItemCreatedEventArgs : Views.UIEventArgs
    {
        public UIItemChanges Changes { get; }

        public UIItemCreatedEventArgs(UIItemChanges changes)
        {
            Changes = changes;
        }
    }
}
