using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.DB;

namespace Zalledor.Data.DT
{
    public interface IDTManagerPrivate
    {
        /// <summary>
        /// The name under which the manager keeps its state in the logical call context.
        /// </summary>
        string LogicalCallContextIdentifier { get; }
    }

    /// <summary>
    /// Loads records (DT classes) from the tables TableInfoDeclaration names for them.
    /// </summary>
    public class DTManager : IDTManagerPrivate
    {
        public static DTManager Default { get; } = new DTManager();

        string IDTManagerPrivate.LogicalCallContextIdentifier => "Zalledor.Data.DT.DTManager";

        /// <summary>
        /// The record of the class that implements T (e.g. DTFirma for IFirma); null when there is
        /// no record with that key.
        /// </summary>
        public T GetDT<T>(int id) where T : class
        {
            var info = TableInfoDeclaration.GetInfos(true).Cast<TableInfo>().FirstOrDefault(x => typeof(T).IsAssignableFrom(x.DTType))
                ?? throw new ArgumentException($"No record class implements {typeof(T)}.");
            return Load(info, new[] { id }).FirstOrDefault() as T;
        }

        /// <summary>
        /// The record of that class; null when there is no record with that key.
        /// </summary>
        public T GetDTByType<T>(int id) where T : DT => GetDTListByType<T>(new[] { id }).FirstOrDefault();

        /// <summary>
        /// The records with those keys, in the keys' order; keys with no record are left out.
        /// </summary>
        public IList<T> GetDTListByType<T>(IEnumerable<int> ids) where T : DT => Load(TableInfoDeclaration.GetInfo(typeof(T)), ids).Cast<T>().ToList();

        private static IEnumerable<DT> Load(TableInfo info, IEnumerable<int> ids)
        {
            var keys = ids.ToArray();
            var result = DbManager.Execute("SELECT * FROM " + info.DatabaseName + " WHERE " + info.IDColumnName + " = ANY({0})", keys);

            var loaded = new Dictionary<int, DT>();
            for (var row = 0; row < result.RowCount; row++)
            {
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (var column = 0; column < result.ColumnCount; column++)
                    values[result.GetColumnName(column)] = result[row, column];

                var record = (DTRecord)Activator.CreateInstance(info.DTType.BaseType.GetGenericArguments()[0]);
                record.Load(values, info.IDColumnName);
                var dt = (DT)Activator.CreateInstance(info.DTType);
                dt.Load(info, record);
                loaded[dt.ID] = dt;
            }

            AllarenStatistics.DTObjectsCount += loaded.Count;
            AllarenStatistics.DTRecordsCount += loaded.Count;
            AllarenStatistics.DTTotalObjectsCount += loaded.Count;
            return keys.Where(loaded.ContainsKey).Select(x => loaded[x]);
        }
    }
}
