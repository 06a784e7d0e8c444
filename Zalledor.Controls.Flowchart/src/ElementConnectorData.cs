/*
 * Holds one connector's two endpoints (element IDs plus handle IDs) and its bend points, and XML
 * serialization writes only the handle IDs and bend points, never From or To. Equality and hashing
 * use the four endpoint fields but ignore MiddlePoints, so two connectors between the same handles
 * are equal whatever their route. Clone gives the copy its own point list, so changing the copy's
 * bends leaves the original unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

namespace Zalledor.Controls.Flowchart
{
    [XmlRoot(ElementName = "connector")]
    [Serializable]
    public class ElementConnectorData : IElementConnectorData, ICloneable
    {
        [XmlIgnore]
        public ElementID From { get; set; }

        [XmlIgnore]
        public ElementID To { get; set; }

        [XmlElement("from_handle_id")]
        public string FromHandleID { get; set; }

        [XmlElement("to_handle_id")]
        public string ToHandleID { get; set; }

        [XmlArray("middle_points")]
        [XmlArrayItem("p")]
        public List<Point> MiddlePoints { get; set; }
        /// <summary>
        /// Interface callers get the same list instance, typed as a sequence.
        /// </summary>
        IEnumerable<Point> IElementConnectorData.MiddlePoints => MiddlePoints;

        public ElementConnectorData()
        {
            MiddlePoints = new List<Point>();
        }

        public override bool Equals(object obj)
        {
            ElementConnectorData data = obj as ElementConnectorData;
            if (data == null) return false;

            // FromHandleID and ToHandleID must be non-null on this instance, or the Equals calls
            // throw.
            return From.Equals(data.From) && To.Equals(data.To) && FromHandleID.Equals(data.FromHandleID) && ToHandleID.Equals(data.ToHandleID);
        }

        public override int GetHashCode()
        {
            return From.GetHashCode() ^ To.GetHashCode() ^ FromHandleID.GetHashCode() ^ ToHandleID.GetHashCode();
        }

        public string GetMiddlePointsString()
        {
            // Points (10,20) and (30,40) give "10,20;30,40", and an empty list gives an empty
            // string.
            return string.Join(";", MiddlePoints.Select(i => $"{i.X},{i.Y}"));
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        public ElementConnectorData Clone()
        {
            return new ElementConnectorData
            {
                From = From,
                To = To,
                FromHandleID = FromHandleID,
                ToHandleID = ToHandleID,
                MiddlePoints = new List<Point>(MiddlePoints)
            };
        }
    }
}
