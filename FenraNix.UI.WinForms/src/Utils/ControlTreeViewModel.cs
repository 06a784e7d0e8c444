/*
 * Wraps a control tree for display in an object browser. The root holds a ControlViewModel, which
 * creates a new view model for each direct child every time it is enumerated, so the tree follows
 * the live control hierarchy rather than a snapshot. Each node also exposes an info object whose
 * properties read the control's current type, visibility, size, text, depth and child counts on
 * every access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Views;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Utils
{
    internal class ControlTreeViewModel
    {
        /// <summary>
        /// Edits the model with the object browser, hides its label and leaves out static and
        /// non-public members, which keeps the private Control property below out of the browser.
        /// </summary>
        [UILayout(10, RowSizeMode = SizeMode.AutoSize)]
        [UIEditor(typeof(IObjectBrowserControl))]
        [UILabel(false)]
        [UIControlSetting("IncludeStaticMembers", false)]
        [UIControlSetting("IncludeNonPublicMembers", false)]
        public ControlViewModel Model { get; set; }

        public ControlTreeViewModel(Control control)
        {
            Model = new ControlViewModel(control);
        }

        public override string ToString()
        {
            return Model.ToString();
        }

        public class ControlViewModel : IEnumerable<ControlViewModel>
        {
            private Control Control { get; }
            public ControlInfoViewModel Info { get; }

            public ControlViewModel(Control control)
            {
                Control = control;
                Info = new ControlInfoViewModel(control);
            }

            public IEnumerator<ControlViewModel> GetEnumerator()
            {
                // Wraps only direct children; deeper levels appear as each child is enumerated in
                // turn.
                return Control.Controls.Cast<Control>().Select(x => new ControlViewModel(x)).GetEnumerator();
            }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public override string ToString()
            {
                // A null Text is shown as empty after the control's own string form.
                return $"{Control}: {Control.Text ?? string.Empty}";
            }
        }
        public class ControlInfoViewModel
        {
            public Control Control { get; }

            public string Type => Control.GetType().Name;
            public bool Visible => Control.Visible;
            public string Size => Control.Size.ToString();
            public string Text => Control.Text;
            /// <summary>
            /// Computed from the Parent chain on each read, not stored.
            /// </summary>
            public int Level => Control.Parent.Recursive(x => x.Parent).Count();
            public int ChildrenCount => Control.Controls.Count;
            /// <summary>
            /// Counts all descendants, not just direct children, and walks the whole subtree on
            /// each read.
            /// </summary>
            public int AllChildrenCount => Control.Controls.Cast<Control>().Recursive(x => x.Controls.Cast<Control>()).Count();

            public ControlInfoViewModel(Control control)
            {
                Control = control;
            }

            public override string ToString()
            {
                return DataHelper.FirstNotNullOrEmpty(Control.Text, Control.ToString());
            }
        }
    }
}
