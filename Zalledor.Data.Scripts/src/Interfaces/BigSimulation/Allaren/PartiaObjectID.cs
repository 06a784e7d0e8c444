using Zalledor.Internal.Enums;
using System;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren
{
    /// <summary>
    /// Reprezentuje ID obiektu wraz z ID obiektu partii na której bazuje.
    /// </summary>
    public struct PartiaObjectID
    {
        /// <summary>
        /// Equality and the hash code use only this inner ID, so ZnacznikPartii never affects
        /// comparison.
        /// </summary>
        private AllarenObjectID vObjID;

        public PartiaObjectID(eDataType dataType, int id, String znacznikCode)
        {
            vObjID = new AllarenObjectID(dataType, id);
            ZnacznikPartii = znacznikCode;
        }
        #region props

        /// <summary>
        /// Typ obiektu
        /// </summary>
        public eDataType DataType => vObjID.DataType;

        /// <summary>
        /// ID obiektu
        /// </summary>
        public int ID => vObjID.ID;

        /// <summary>
        /// Przesyłany jako info w raporce stanu
        /// </summary>
        public String ZnacznikPartii { get; }

        #endregion

        #region operator

        /// <summary>
        /// Lets the ID be passed where an int is expected; the type and the batch marker are
        /// dropped.
        /// </summary>
        public static implicit operator int(PartiaObjectID obj)
        {
            return obj.ID;
        }
        /// <summary>
        /// Sprawdzenie czy dwa PartiaObjectID są równe
        /// </summary>
        public static bool operator ==(PartiaObjectID a, PartiaObjectID b)
        {
            // Two IDs with different ZnacznikPartii but the same type and ID compare as equal.
            return a.vObjID == b.vObjID;
        }
        /// <summary>
        /// Sprawdzenie czy dwa PartiaObjectID nie są równe
        /// </summary>
        public static bool operator !=(PartiaObjectID a, PartiaObjectID b)
        {
            return a.vObjID != b.vObjID;
        }

        #endregion

        #region Equals

        /// <summary>
        /// Same hash as the wrapped AllarenObjectID, which keeps it consistent with Equals accepting
        /// a bare AllarenObjectID.
        /// </summary>
        public override int GetHashCode()
        {
            return vObjID.GetHashCode();
        }
        public override bool Equals(Object o)
        {
            // Equals also matches a boxed AllarenObjectID with the same type and ID. A AllarenObjectID
            // compared the other way round does not match a PartiaObjectID.
            if (o is PartiaObjectID)
                return vObjID == ((PartiaObjectID)o).vObjID;
            if (!(o is AllarenObjectID))
                return false;
            AllarenObjectID other = (AllarenObjectID)o;
            return vObjID == other;
        }

        #endregion
    }
}
