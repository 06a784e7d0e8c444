/*
 * Holds one element's type, ID, value and bounds. Of these, XML serialization writes only the
 * rectangle.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Zalledor.Controls.Flowchart
{
    [Serializable]
    [XmlRoot(ElementName = "element")]
    public class ElementData : IElementData, ICloneable
    {
        [XmlIgnore]
        public Type Type { get; private set; }

        [XmlIgnore]
        public ElementID ID { get; set; }

        [XmlIgnore]
        public Object Value { get; set; }

        [XmlElement("rect")]
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Clone's object initializer uses this constructor so that it can also copy Type.
        /// </summary>
        private ElementData() { }
        public ElementData(Type type)
        {
            Type = type;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The copy is shallow: Value is the same object reference in both instances.
        /// </summary>
        public ElementData Clone()
        {
            return new ElementData
            {
                Type = Type,
                ID = ID,
                Value = Value,
                Rectangle = Rectangle
            };
        }
    }
}
