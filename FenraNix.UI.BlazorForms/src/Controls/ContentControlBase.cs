/*
 * Holds one content object and keeps it mirrored in Children: assigning a different value removes
 * the old entry and adds the new one, with both steps wrapped in a layout suspension.
 */
using System.Collections.Generic;
using FenraNix.UI.Controls;

namespace FenraNix.UI.BlazorForms.Controls
{
    public abstract class ContentControlBase : ContainerControl, IContentControl
    {
        private object _content;
        public object Content
        {
            get => _content;
            set
            {
                // The reference check means reassigning the same object does nothing, so Children
                // never holds it twice.
                if (_content != value)
                {
                    // A null old value skips the remove and a null new value skips the add, so
                    // clearing Content just removes the previous entry.
                    SuspendLayout();

                    if (_content != null)
                        Children.Remove(_content);

                    _content = value;

                    if (_content != null)
                        Children.Add(_content);

                    ResumeLayout();
                }
            }
        }
    }
}
