/*
 * Cloneable data for one flowchart element: its type, id and rectangle, plus a value that can be
 * replaced.
 */
using System;
using System.Drawing;

namespace Zalledor.Controls.Flowchart
{
    public interface IElementData : ICloneable
    {
        Type Type { get; }

        ElementID ID { get; }
        object Value { get; set; }

        Rectangle Rectangle { get; }
    }
}
