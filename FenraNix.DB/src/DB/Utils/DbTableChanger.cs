using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenraNix.Sql;

namespace FenraNix.DB.Utils
{
    /// <summary>
    /// Inserts records into one table; with a generated key each record gets the key the
    /// database gave it.
    /// </summary>
    public class DbTableChanger
    {
        public string TableName { get; }
        public string KeyColumn { get; }
        public bool IsKeyGenerated { get; }
        public DbRecordValuesCollection Records { get; } = new DbRecordValuesCollection();

        public DbTableChanger(string tableName, string keyColumn, bool isKeyGenerated)
        {
            TableName = tableName;
            KeyColumn = keyColumn;
            IsKeyGenerated = isKeyGenerated;
        }

        public void Execute(IDbLink link)
        {
            foreach (var record in Records)
            {
                var insert = new SqlQueryInsertEx(TableName, IsKeyGenerated ? KeyColumn : null);
                foreach (var value in record)
                    insert.Add(value.Key, SqlExpression.Argument(value.Value));

                var result = link.Execute(insert);
                record.Key = IsKeyGenerated ? result[0, 0] : (record.TryGetValue(KeyColumn, out var key) ? key : null);
            }
        }
    }

    /// <summary>
    /// Column values of one record by column name.
    /// </summary>
    public class DbRecordValues : Dictionary<string, object>
    {
        /// <summary>
        /// The record's key, set by DbTableChanger.Execute.
        /// </summary>
        public object Key { get; set; }
    }

    public class DbRecordValuesCollection : Collection<DbRecordValues>
    {
        public new DbRecordValues Add(DbRecordValues record)
        {
            base.Add(record);
            return record;
        }
    }
}
