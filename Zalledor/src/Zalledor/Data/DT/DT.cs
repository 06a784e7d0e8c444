using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zalledor.Data.DB;

namespace Zalledor.Data.DT
{
    /// <summary>
    /// The kind of a record, as a number.
    /// </summary>
    public interface IRecordDataType
    {
        int DataType { get; }
    }

    /// <summary>
    /// A record's identity: the table it is in and its key.
    /// </summary>
    public sealed class RecordTID : IRecordDataType
    {
        public string Table { get; }
        public int DataType { get; }
        public int ID { get; }

        public RecordTID(string table, int dataType, int id)
        {
            Table = table;
            DataType = dataType;
            ID = id;
        }

        public override string ToString() => Table + "/" + ID.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A record loaded through DTManager.
    /// </summary>
    public interface IDT
    {
        int ID { get; }
        RecordTID TID { get; }
        /// <summary>
        /// Saves the fields changed since the record was loaded.
        /// </summary>
        void Commit();
    }

    public abstract class DT : IDT
    {
        public TableInfo Table { get; private set; }
        internal DTRecord RecordBase { get; private set; }
        public DTRecord Record => RecordBase;

        public int ID => RecordBase.ID;
        public RecordTID TID => new RecordTID(Table.DatabaseName, (int)(Table.DataType ?? 0), ID);

        internal void Load(TableInfo table, DTRecord record)
        {
            Table = table;
            RecordBase = record;
            record.Owner = this;
        }

        public void Commit()
        {
            var changed = RecordBase.ChangedFields.ToList();
            if (changed.Count == 0)
                return;

            // Column names are the record's own (read from the table), values go as parameters.
            var args = changed.Select(x => RecordBase.Values[x]).Concat(new object[] { ID }).ToArray();
            var sets = string.Join(", ", changed.Select((x, i) => x + " = {" + i + "}"));
            using (var link = DbManager.CreateLink())
                link.ExecuteNonQuery("UPDATE " + Table.DatabaseName + " SET " + sets + " WHERE " + Table.IDColumnName + " = {" + changed.Count + "}", args);
            RecordBase.ChangedFields.Clear();
        }

        public override string ToString() => TID.ToString();
    }

    public abstract class DT<TRecord> : DT where TRecord : DTRecord
    {
        public new TRecord Record => (TRecord)RecordBase;
    }

    /// <summary>
    /// The fields of a record by column name.
    /// </summary>
    public abstract class DTRecord
    {
        internal Dictionary<string, object> Values { get; private set; }
        internal HashSet<string> ChangedFields { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal string IDColumnName { get; private set; }
        /// <summary>
        /// The record object (DT) these fields belong to.
        /// </summary>
        internal DT Owner { get; set; }

        internal void Load(Dictionary<string, object> values, string idColumnName)
        {
            Values = values;
            IDColumnName = idColumnName;
        }

        public int ID => Get<int>(IDColumnName);

        /// <summary>
        /// The field as text (invariant culture); null when it is null.
        /// </summary>
        public string GetField(string name) => Convert.ToString(Values[CheckField(name)], CultureInfo.InvariantCulture);
        public void SetField(string name, object value)
        {
            name = CheckField(name);
            var oldValue = GetField(name);
            Values[name] = value;
            ChangedFields.Add(name);
            if (Owner != null)
                DTFunctionCallContext.Run(new DTFunctionCallContext(DTFunctionTrigger.AfterSetField, Owner, name, oldValue));
        }

        protected T Get<T>(string name)
        {
            var value = Values[CheckField(name)];
            if (value == null)
                return default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return type.IsEnum ? (T)Enum.ToObject(type, value) : (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        protected void Set(string name, object value) => SetField(name, value);

        private string CheckField(string name)
        {
            if (name == null || !Values.ContainsKey(name))
                throw new ArgumentException($"The record has no field \"{name}\".", nameof(name));
            return name;
        }
    }
}
