/*
 * Identifies a simulation object by the pair of an eDataType and an int ID, and compares and
 * hashes on both parts together. Converting it to int keeps only the ID, so values of different
 * types can become equal numbers.
 */
using Zalledor.Internal.Enums;
using System;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren
{
    /// <summary>
    /// Reprezentuje ID obiektu
    /// </summary>
    public struct AllarenObjectID
    {
        public AllarenObjectID(eDataType dataType, int id)
        {
            DataType = dataType;
            ID = id;
        }

        #region props

        /// <summary>
        /// Typ obiektu
        /// </summary>
        public eDataType DataType { get; }

        /// <summary>
        /// ID obiektu
        /// </summary>
        public int ID { get; }

        #endregion

        #region operator

        public static implicit operator int(AllarenObjectID obj)
        {
            return obj.ID;
        }
        /// <summary>
        /// Sprawdzenie czy dwa Tid są równe
        /// </summary>
        public static bool operator ==(AllarenObjectID a, AllarenObjectID b)
        {
            return a.DataType == b.DataType && a.ID == b.ID;
        }
        /// <summary>
        /// Sprawdzenie czy dwa Tid są różne
        /// </summary>
        public static bool operator !=(AllarenObjectID a, AllarenObjectID b)
        {
            return a.DataType != b.DataType || a.ID != b.ID;
        }

        #endregion

        #region Equals

        public override int GetHashCode()
        {
            // The hash XORs the enum's underlying value with the ID. For example, value 3 and ID 5
            // give 6. Unequal pairs can share a hash, and equality still checks both fields.
            return (int)DataType ^ ID;
        }
        public override bool Equals(Object o)
        {
            if (!(o is AllarenObjectID))
                return false;
            AllarenObjectID other = (AllarenObjectID)o;
            return this == other;
        }

        #endregion
    }
}
