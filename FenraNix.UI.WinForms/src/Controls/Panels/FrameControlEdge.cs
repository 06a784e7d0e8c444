/*
 * Combinable frame edges, one bit each; All is 0xF, the four edges together (1+2+4+8), edited
 * through a custom designer editor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace FenraNix.UI.WinForms.Controls.Panels
{
    [Flags]
    [Editor(typeof(FrameControlEdgeEditor), typeof(UITypeEditor))]
    public enum FrameControlEdge
    {
        None = 0,
        Top = 0x1,
        Bottom = 0x2,
        Left = 0x4,
        Right = 0x8,
        All = 0xF
    }
}
