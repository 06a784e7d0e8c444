/*
 * Converts queries, .NET types and values into PostgreSQL forms. GetQuery accepts a ready Query,
 * raw SQL text or a built SqlQuery, which it writes through a fresh SqlQueryWriter. GetTypeName
 * maps a CLR type to a column type name. ToParameterString renders a value as a literal,
 * optionally with a cast named by GetTypeName. Every member is virtual, so a derived resolver can
 * change any of these mappings.
 */
using System;
using System.Globalization;
using System.Linq;
using FenraNix.DB;

namespace FenraNix.Sql
{
    /// <summary>
    /// Turns queries into SQL for PostgreSQL: built queries into text with parameters, .NET types
    /// into type names, and values into literals.
    /// </summary>
    public class SqlQueryResolver
    {
        public static SqlQueryResolver DefaultToStringResolver { get; } = new SqlQueryResolver();

        /// <summary>
        /// A Query as it is, SQL text as a Query, a built query as its SQL.
        /// </summary>
        public virtual Query GetQuery(object query)
        {
            switch (query)
            {
                case Query q:
                    return q;
                case string text:
                    return new Query(text);
                case SqlQuery sqlQuery:
                    // A new writer per call restarts parameter numbering at p0 for each query.
                    var writer = new SqlQueryWriter();
                    sqlQuery.Write(writer);
                    return writer.ToQuery();
                default:
                    throw new ArgumentException($"Unsupported query type: {query?.GetType().FullName ?? "null"}.", nameof(query));
            }
        }

        public virtual string GetTypeName(Type type)
        {
            // Nullable and enum types are reduced first, so int? and an int-backed enum both give
            // "integer".
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                type = Enum.GetUnderlyingType(type);

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return "boolean";
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16: return "smallint";
                // Each unsigned type maps to the next wider signed type so its whole range fits:
                // ushort 65535 needs integer, uint needs bigint and ulong needs numeric.
                case TypeCode.UInt16:
                case TypeCode.Int32: return "integer";
                case TypeCode.UInt32:
                case TypeCode.Int64: return "bigint";
                case TypeCode.UInt64:
                case TypeCode.Decimal: return "numeric";
                case TypeCode.Single: return "real";
                case TypeCode.Double: return "double precision";
                case TypeCode.DateTime: return "timestamp";
            }
            // Guid, TimeSpan and byte[] have TypeCode.Object, so they are tested after the switch;
            // any other type, string included, gives "text".
            if (type == typeof(Guid)) return "uuid";
            if (type == typeof(TimeSpan)) return "interval";
            if (type == typeof(byte[])) return "bytea";
            return "text";
        }

        /// <summary>
        /// The value as an SQL literal (strings quoted and escaped); withTypeCast adds its type,
        /// e.g. '2021-10-04 12:00:00'::timestamp.
        /// </summary>
        public virtual string ToParameterString(object value, bool withTypeCast)
        {
            // Null and DBNull give a bare NULL, with no cast even when withTypeCast is set.
            if (value == null || value is DBNull)
                return "NULL";

            string text;
            switch (value)
            {
                case bool b: text = b ? "TRUE" : "FALSE"; break;
                // Enums are written as their integer value, so a member with value 3 gives 3.
                case Enum e: text = Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); break;
                // The F specifiers drop trailing zero digits of the fraction, and DateTimeKind is
                // not written.
                case DateTime d: text = Quote(d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)); break;
                // The "c" format gives [-][d.]hh:mm:ss[.fffffff], so one day and two hours becomes
                // '1.02:00:00'.
                case TimeSpan t: text = Quote(t.ToString("c", CultureInfo.InvariantCulture)); break;
                // Bytes become hex bytea text in lowercase: {0x0A, 0xFF} gives '\x0aff'.
                case byte[] bytes: text = Quote("\\x" + string.Concat(bytes.Select(x => x.ToString("x2")))); break;
                // TypeCode SByte through Decimal covers the numeric primitives, which are written
                // unquoted in the invariant culture so that 1.5 never becomes 1,5; enums have
                // already matched above.
                case IFormattable f when Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal:
                    text = f.ToString(null, CultureInfo.InvariantCulture);
                    break;
                // Everything else, strings and Guid included, goes through ToString and is quoted.
                default: text = Quote(value.ToString()); break;
            }

            // The cast uses the runtime type, so a boxed int 5 gives 5::integer.
            return withTypeCast ? text + "::" + GetTypeName(value.GetType()) : text;
        }

        /// <summary>
        /// Embedded single quotes are doubled: it's becomes 'it''s'.
        /// </summary>
        private static string Quote(string text) => "'" + text.Replace("'", "''") + "'";
    }
}
