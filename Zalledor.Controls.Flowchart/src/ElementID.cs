/*
 * Wraps a string as an element identifier that compares, hashes and prints by that string, and can
 * generate the first free "#(n)" ID for a flowchart.
 */
using System;

namespace Zalledor.Controls.Flowchart
{
    public class ElementID
    {
        private string m_id;

        private ElementID() { }
        private ElementID(string id)
        {
            m_id = id;
        }

        public override int GetHashCode()
        {
            return m_id.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            var id = obj as ElementID;
            if (id == null)
                return false;
            return m_id.Equals(id.m_id);
        }
        public override string ToString()
        {
            return m_id;
        }

        public static ElementID Create(string id)
        {
            // Both null and empty IDs are rejected, with NullReferenceException rather than an
            // argument exception.
            if (String.IsNullOrEmpty(id))
                throw new NullReferenceException("id");
            return new ElementID(id);
        }
        internal static ElementID Create(IFlowchartData data)
        {
            // Tries "#(0)", "#(1)" and so on until the data has no element with that ID; if the
            // first two are taken the result is "#(2)".
            int i = 0;
            ElementID id = null;
            do
            {
                id = new ElementID("#(" + i.ToString() + ")");
                i++;
            }
            while (data.GetElementDataByID(id) != null);

            return id;
        }
        /// <summary>
        /// Object.Equals handles null on either side before calling the overridden Equals, so two
        /// nulls compare equal.
        /// </summary>
        public static bool operator ==(ElementID a, ElementID b) { return Object.Equals(a, b); }
        public static bool operator !=(ElementID a, ElementID b) { return !Object.Equals(a, b); }
    }
}
