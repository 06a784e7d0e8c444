using System.Collections.Generic;

namespace Zalledor.Services.Biometric.ZK.Internal
{
    /// <summary>
    /// W tym obiekcie przechowuje baze wzorcow ktore aktualnie znajduja sie na urzadzeniu
    /// Table has handle number and all templates loaded to this object are saved with name of type of int
    /// </summary>
    internal class FPDatabase
    {
        public FPDatabase(int handle)
        {
            Handle = handle;
            m_fpCacheGenerator = 0;
        }

        public int Handle { get; private set; }

        /// <summary>
        /// Each read increments the counter, so the first id is 1 and reading it twice skips a
        /// number.
        /// </summary>
        public int NextDBID { get { return ++m_fpCacheGenerator; } }

        public void AddData(int DBID, string IDFor)
        {
            // Dictionary.Add throws on a duplicate DBID, which cannot happen while ids come only
            // from NextDBID.
            m_toIDMap.Add(DBID, IDFor);
        }

        /// <summary>
        /// Converts DBID to string
        /// </summary>
        /// <param name="dbID"></param>
        /// <returns></returns>
        public string IDForByDBID(int dbID)
        {
            string ret;
            if(m_toIDMap.TryGetValue(dbID, out ret))
                return ret;
            return null;
        }

        private int m_fpCacheGenerator;

        private Dictionary<int, string> m_toIDMap = new Dictionary<int, string>();
    }
}
