/*
 * Builds the schema model with three queries run in order on the given link. The first lists
 * tables, the second their columns, and the third their primary and foreign key constraints. The
 * later steps attach data only to tables found by the first step. A dictionary keyed by schema and
 * table name joins rows to those tables, and rows of any other table are skipped. Column types are
 * mapped from information_schema data_type names to CLR types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.DB.Schema
{
    /// <summary>
    /// Reads the schema model from information_schema: tables and views, their columns, primary
    /// and foreign keys.
    /// </summary>
    internal static class DbSchemaReader
    {
        public static DbSchema Read(IDbLink link)
        {
            var schema = new DbSchema();
            // The key includes the schema because the same table name can appear in several
            // schemas.
            var tables = new Dictionary<Tuple<string, string>, DbSchemaTable>();

            var result = link.Execute("SELECT table_schema, table_name FROM information_schema.tables ORDER BY table_schema, table_name");
            for (var i = 0; i < result.RowCount; i++)
            {
                var table = new DbSchemaTable((string)result[i, 0], (string)result[i, 1]);
                tables[Tuple.Create(table.Schema, table.Name)] = table;
                schema.Tables.Add(table);
            }

            // Ordering by ordinal_position makes each table's Columns list follow the table's own
            // column order.
            result = link.Execute("SELECT table_schema, table_name, column_name, data_type, is_nullable FROM information_schema.columns ORDER BY table_schema, table_name, ordinal_position");
            for (var i = 0; i < result.RowCount; i++)
            {
                // is_nullable holds the text "YES" or "NO", so only "YES" makes the type nullable.
                if (tables.TryGetValue(Tuple.Create((string)result[i, 0], (string)result[i, 1]), out var table))
                    table.Columns.Add(new DbSchemaColumn((string)result[i, 2], GetType((string)result[i, 3], (string)result[i, 4] == "YES")));
            }

            // The LEFT JOINs keep primary keys, which have no referential_constraints row, so
            // their columns 5 and 6 are null. For a foreign key, ftc is the constraint being
            // referenced, and its table is the referenced table.
            result = link.Execute(
                "SELECT tc.table_schema, tc.table_name, tc.constraint_name, tc.constraint_type, kcu.column_name, ftc.table_schema, ftc.table_name " +
                "FROM information_schema.table_constraints AS tc " +
                "JOIN information_schema.key_column_usage AS kcu ON kcu.constraint_schema = tc.constraint_schema AND kcu.constraint_name = tc.constraint_name AND kcu.table_schema = tc.table_schema AND kcu.table_name = tc.table_name " +
                "LEFT JOIN information_schema.referential_constraints AS rc ON rc.constraint_schema = tc.constraint_schema AND rc.constraint_name = tc.constraint_name " +
                "LEFT JOIN information_schema.table_constraints AS ftc ON ftc.constraint_schema = rc.unique_constraint_schema AND ftc.constraint_name = rc.unique_constraint_name " +
                "WHERE tc.constraint_type IN ('PRIMARY KEY', 'FOREIGN KEY') " +
                "ORDER BY tc.table_schema, tc.table_name, tc.constraint_name, kcu.ordinal_position");
            // previous holds the schema, table and constraint name of the key being filled, so
            // that consecutive rows are grouped into one key.
            Tuple<string, string, string> previous = null;
            DbSchemaKey key = null;
            for (var i = 0; i < result.RowCount; i++)
            {
                if (!tables.TryGetValue(Tuple.Create((string)result[i, 0], (string)result[i, 1]), out var table))
                    continue;

                // Rows of one key follow each other, in key column order.
                var id = Tuple.Create(table.Schema, table.Name, (string)result[i, 2]);
                // Example: the row (public, orders, orders_pkey, PRIMARY KEY, id) creates the
                // primary key. The next row (public, orders, orders_fk, FOREIGN KEY, customer_id,
                // public, customers) has a different id, so it starts a foreign key to customers.
                if (!id.Equals(previous))
                {
                    previous = id;
                    // Reset so that a constraint whose referenced table is not in the model gets
                    // no key, and its rows are skipped until the next constraint.
                    key = null;
                    if ((string)result[i, 3] == "PRIMARY KEY")
                        key = table.PrimaryKey = new DbSchemaKey(id.Item3);
                    else if (result[i, 5] != null && tables.TryGetValue(Tuple.Create((string)result[i, 5], (string)result[i, 6]), out var foreignTable))
                    {
                        key = new DbSchemaForeignKey(id.Item3, foreignTable);
                        table.ForeignKeys.Add((DbSchemaForeignKey)key);
                    }
                }

                // Key columns are matched by exact name; a key column missing from the table's
                // column list is left out of the key.
                var column = table.Columns.FirstOrDefault(x => x.Name == (string)result[i, 4]);
                if (key != null && column != null)
                    key.Columns.Add(column);
            }

            return schema;
        }

        /// <summary>
        /// Example: ("integer", true) gives int?, while ("integer", false) gives int.
        /// </summary>
        private static Type GetType(string dataType, bool nullable)
        {
            Type type;
            switch (dataType)
            {
                case "smallint": type = typeof(short); break;
                case "integer": type = typeof(int); break;
                case "bigint": type = typeof(long); break;
                case "numeric": case "money": type = typeof(decimal); break;
                case "real": type = typeof(float); break;
                case "double precision": type = typeof(double); break;
                case "boolean": type = typeof(bool); break;
                case "date":
                case "timestamp without time zone":
                case "timestamp with time zone": type = typeof(DateTime); break;
                case "interval": case "time without time zone": type = typeof(TimeSpan); break;
                case "uuid": type = typeof(Guid); break;
                // This case and the ones below return before the Nullable wrap, since byte[],
                // object and string are reference types.
                case "bytea": return typeof(byte[]);
                // information_schema reports array columns as "ARRAY" and enum or composite types
                // as "USER-DEFINED". Names not listed, such as "text", fall to string.
                case "ARRAY": case "USER-DEFINED": return typeof(object);
                default: return typeof(string);
            }

            // Only value types picked in the switch reach this line, so MakeGenericType always
            // gets a type Nullable<> accepts.
            return nullable ? typeof(Nullable<>).MakeGenericType(type) : type;
        }
    }
}
