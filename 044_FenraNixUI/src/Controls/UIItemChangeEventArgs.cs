using System;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// An item the user changed in a view (moved or resized in a scheduler, for example).
    /// </summary>
    public class UIItemUpdatedEventArgs : UIItemEventArgs
    {
        public UIItemUpdatedEventArgs(object item) : base(item)
        {
        }
    }

    /// <summary>
    /// An item the user asked to create in a view.
    /// </summary>
    public class UIItemCreatedEventArgs : EventArgs
    {
    }
}
