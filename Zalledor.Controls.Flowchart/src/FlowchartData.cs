/*
 * Stores a flowchart as elements keyed by their ID plus a list of connectors between those IDs,
 * and keeps the two consistent. A connector is accepted only when both of its endpoints are
 * stored, and removing an element also drops every connector that touches it. Element lookups go
 * through the dictionary, while connector searches scan the list in insertion order. Clone builds
 * a separate copy by cloning each element and each connector.
 */
using System;
using System.Collections.Generic;

namespace Zalledor.Controls.Flowchart
{
    public class FlowchartData : IFlowchartData, ICloneable
    {
        /// <summary>
        /// Keyed by each element's own ID; AddElement keeps the keys unique and equal to data.ID.
        /// </summary>
        public Dictionary<ElementID, IElementData> m_elements = new Dictionary<ElementID, IElementData>();
        public List<IElementConnectorData> m_connectors = new List<IElementConnectorData>();

        #region IFlowChartData

        public IEnumerable<IElementData> Elements { get { return m_elements.Values; } }
        public IEnumerable<IElementConnectorData> Connectors { get { return m_connectors; } }

        public bool AddElement(IElementData data)
        {
            // A duplicate ID is refused with false rather than replacing the stored element.
            if (m_elements.ContainsKey(data.ID))
                return false;

            m_elements.Add(data.ID, data);

            return true;
        }

        public bool AddConnector(IElementConnectorData data)
        {
            // Both endpoints must already be stored, so elements have to be added before the
            // connectors that join them; handle IDs and repeated connectors are not checked.
            if (!m_elements.ContainsKey(data.From))
                return false;

            if (!m_elements.ContainsKey(data.To))
                return false;

            m_connectors.Add(data);
            return true;
        }

        public void RemoveElement(ElementID id)
        {
            if (!m_elements.Remove(id))
                return;

            // Walks backwards so that RemoveAt cannot shift an unvisited connector into the
            // current index and skip it.
            for (int i = m_connectors.Count - 1; i >= 0; i--)
            {
                if (m_connectors[i].From == id || m_connectors[i].To == id)
                    m_connectors.RemoveAt(i);
            }
        }

        public void RemoveConnector(IElementConnectorData data)
        {
            m_connectors.Remove(data);
        }

        public IElementData GetElementDataByID(ElementID id)
        {
            if (!m_elements.TryGetValue(id, out var data))
                return null;

            return data;
        }

        public IElementConnectorData GetConnector(ElementID from, string fromHandlerID, ElementID to, string toHandlerID)
        {
            foreach (var x in m_connectors)
            {
                if (x.From == from && x.To == to && x.FromHandleID == fromHandlerID && x.ToHandleID == toHandlerID)
                    return x;
            }

            return null;
        }

        public bool ContainsElement(ElementID id)
        {
            return m_elements.ContainsKey(id);
        }

        #endregion

        #region Clone

        object ICloneable.Clone() => Clone();

        public FlowchartData Clone()
        {
            var data = new FlowchartData();

            foreach (var p in m_elements)
                data.m_elements.Add(p.Key, (IElementData)p.Value.Clone());

            foreach (var c in m_connectors)
                data.m_connectors.Add((IElementConnectorData)c.Clone());

            return data;
        }

        #endregion
    }
}
