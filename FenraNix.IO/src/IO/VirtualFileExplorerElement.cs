/*
 * Base for the explorer and its nodes that stores a parent link, which SetChild sets to this
 * element when attaching a child and clears when detaching it.
 */
using System;

namespace FenraNix.IO
{
    public class VirtualFileExplorerElement
    {
        internal VirtualFileExplorerElement Parent { get; private set; }

        internal void SetChild(VirtualFileExplorerElement value, bool setChild)
        {
            if (setChild && value.Parent != null)
                throw new InvalidOperationException();

            value.Parent = setChild ? this : null;
        }
    }
}
