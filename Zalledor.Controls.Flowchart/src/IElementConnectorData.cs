/*
 * Read-only description of a connector: the element ids at both ends, the handle id used at each
 * end, and its middle bend points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalledor.Controls.Flowchart
{
    public interface IElementConnectorData : ICloneable
    {
        ElementID From { get; }
        ElementID To { get; }

        string FromHandleID { get; }
        string ToHandleID { get; }

        IEnumerable<Point> MiddlePoints { get; }

        string GetMiddlePointsString();
    }
}
