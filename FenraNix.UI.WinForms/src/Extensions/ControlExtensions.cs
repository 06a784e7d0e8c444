using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenraNix.Utils;

namespace FenraNix.Windows.Forms
{
    internal static class ControlExtensions
    {
        /// <summary>
        /// The control and every control under it.
        /// </summary>
        public static IEnumerable<Control> Recursive(this Control root, Func<Control, IEnumerable<Control>> childrenSelector)
            => CollectionHelper.Recursive(root, childrenSelector);
    }
}
