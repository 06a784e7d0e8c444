/*
 * Flag values for an element's display state; MouseOn, Selected and Focus can be combined, and
 * Normal means none is set.
 */
using System;
using System.Windows.Forms;

namespace Zalledor.Controls.Flowchart
{
    [Flags]
    public enum ElementState
    {
        Normal = 0,
        MouseOn = 1,
        Selected = 0b100,
        Focus = 0b1000
    }
}
