using System;
using System.Collections.Generic;

namespace FenraNix.DB
{
    /// <summary>
    /// Tables of a database with their columns and keys, as read by IDbLink.GetSchemaModel.
    /// </summary>
    public class DbSchema
    {
        public IList<DbSchemaTable> Tables { get; } = new List<DbSchemaTable>();
    }

    public class DbSchemaTable
    {
        public string Schema { get; }
        public string Name { get; }
        public IList<DbSchemaColumn> Columns { get; } = new List<DbSchemaColumn>();
        /// <summary>
        /// Null when the table has none; its columns are the table's own column objects.
        /// </summary>
        public DbSchemaKey PrimaryKey { get; internal set; }
        public IList<DbSchemaForeignKey> ForeignKeys { get; } = new List<DbSchemaForeignKey>();

        public DbSchemaTable(string schema, string name)
        {
            Schema = schema;
            Name = name;
        }

        public override string ToString() => Schema + "." + Name;
    }

    public class DbSchemaColumn
    {
        public string Name { get; }
        /// <summary>
        /// The .NET type of the column's values; nullable value types for nullable columns.
        /// </summary>
        public Type Type { get; }

        public DbSchemaColumn(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public override string ToString() => Name;
    }

    public class DbSchemaKey
    {
        public string Name { get; }
        /// <summary>
        /// In key order.
        /// </summary>
        public IList<DbSchemaColumn> Columns { get; } = new List<DbSchemaColumn>();

        public DbSchemaKey(string name)
        {
            Name = name;
        }
    }

    public class DbSchemaForeignKey : DbSchemaKey
    {
        /// <summary>
        /// The table the key refers to.
        /// </summary>
        public DbSchemaTable ForeignTable { get; }

        public DbSchemaForeignKey(string name, DbSchemaTable foreignTable) : base(name)
        {
            ForeignTable = foreignTable;
        }
    }
}
