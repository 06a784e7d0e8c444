using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// A table of the database: its name and key column, and the record class (DT) read from it.
    /// </summary>
    public interface ITableInfo
    {
        string DatabaseName { get; }
        string IDColumnName { get; }
    }

    /// <summary>
    /// A view: read only.
    /// </summary>
    public interface ITableInfoView : ITableInfo
    {
    }

    /// <summary>
    /// A table whose records carry their own rights.
    /// </summary>
    public interface ITableInfoWithRecordPermissionsSystem : ITableInfo
    {
        eDataType DType { get; }
    }

    public class TableInfo : ITableInfo
    {
        public string DatabaseName { get; }
        public string IDColumnName { get; }
        /// <summary>
        /// The kind of records of the table, when it has one.
        /// </summary>
        public eDataType? DataType { get; }
        /// <summary>
        /// The record class (a Zalledor.Data.DT.DT) of the table, or null.
        /// </summary>
        public Type DTType { get; }

        public TableInfo(string databaseName, string idColumnName, eDataType? dataType, Type dtType)
        {
            DatabaseName = databaseName;
            IDColumnName = idColumnName;
            DataType = dataType;
            DTType = dtType;
        }

        public override string ToString() => DatabaseName;
    }

    /// <summary>
    /// The tables of the program's database (see Data/DB/Sql/create_db.sql).
    /// </summary>
    public static class TableInfoDeclaration
    {
        private static readonly TableInfo[] s_infos =
        {
            new TableInfo("tb_firma", "fm_index", null, typeof(DT.DTFirma)),
            new TableInfo("tb_pracownicy", "p_idpracownika", eDataType.Pracownicy, typeof(DT.DTPracownik)),
            new TableInfo("tm_hasla", "tm_login", null, null),
            new TableInfo("tu_zalogowani", "zs_nazwa", null, null),
            new TableInfo("tb_appcustomwindows", "acw_id", null, null),
            new TableInfo("tb_zakladkiraportowe", "zr_id", null, null),
            new TableInfo("tb_powiat", "pw_id", null, typeof(DT.DTPowiat)),
            new TableInfo("tb_klient", "k_idklienta", eDataType.Klient, typeof(DT.DTKlient)),
            new TableInfo("tg_towary", "ttw_idtowaru", eDataType.TW, typeof(DT.DTTowary)),
            new TableInfo("tg_transakcje", "tr_idtrans", eDataType.dokument, null),
            new TableInfo("tg_transelem", "te_idelem", null, typeof(DT.DTTranselem)),
            new TableInfo("tb_zdarzenia", "zd_id", null, typeof(DT.DTZdarzenie)),
            new TableInfo("tg_planzlecen", "pz_id", null, typeof(DT.DTPlanZlecenia)),
            new TableInfo("tb_predekret", "dz_id", null, null),
            new TableInfo("mv.ts_multivals", "mvs_id", null, null),
            new TableInfo("mvv.tg_towary_mv", "ttw_idtowaru", null, null),
        };

        /// <summary>
        /// All tables, or with recordsOnly the tables of records (those with a record class).
        /// </summary>
        public static IEnumerable<ITableInfo> GetInfos(bool recordsOnly) => recordsOnly ? s_infos.Where(x => x.DTType != null) : s_infos;

        public static TableInfo GetInfo(eDataType dataType) => s_infos.FirstOrDefault(x => x.DataType == dataType) ?? throw new ArgumentException($"No table holds records of {dataType}.", nameof(dataType));
        public static TableInfo GetInfo(Type dtType) => s_infos.FirstOrDefault(x => x.DTType == dtType) ?? throw new ArgumentException($"No table holds records of {dtType}.", nameof(dtType));
    }
}
