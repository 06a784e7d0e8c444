/*
 * Cloneable flowchart content, holding elements and connectors, with lookups for an element by id
 * and for a connector by both end elements and their handle ids.
 */
using System;
using System.Collections.Generic;

namespace Zalledor.Controls.Flowchart
{
    public interface IFlowchartData : ICloneable
    {
        IEnumerable<IElementData> Elements { get; }
        IEnumerable<IElementConnectorData> Connectors { get; }

        IElementData GetElementDataByID(ElementID id);
        IElementConnectorData GetConnector(ElementID from, string fromHandlerID, ElementID to, string toHandlerID);

    }
}
