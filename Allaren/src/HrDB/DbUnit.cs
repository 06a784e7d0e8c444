/*
 * Maps each entity class to a table named hr_ plus its lower-cased type name and reads and writes
 * it with SQL built from the entity's properties. Every query first calls HrDb.EnsureTables, which
 * runs the embedded SQL script once per connection string. Column names are lower-cased property
 * names, and values go in as numbered placeholders {0}, {1} that DbManager fills from the argument
 * array. UpsertOne clears the entity's CacheHelper list, so the next cached read goes back to the
 * database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Reflection;
using Allaren.DB;
using Allaren.Helpers;
using Zalledor.Data.DB;

namespace Allaren.HrDB
{
    /// <summary>
    /// The module's tables (Sql/allaren_hr.sql), made once per database on the first query.
    /// </summary>
    public static class HrDb
    {
        /// <summary>
        /// The connection string the script last ran for; switching to another database runs it
        /// again.
        /// </summary>
        private static string s_createdFor;

        public static void EnsureTables()
        {
            if (s_createdFor == DbManager.ConnectionString)
                return;
            using (var stream = typeof(HrDb).Assembly.GetManifestResourceStream("Allaren.Sql.allaren_hr.sql"))
            using (var reader = new StreamReader(stream))
                DbManager.ExecuteNonQuery(reader.ReadToEnd());
            // Set only after the script succeeds, so if it throws the next query tries again.
            s_createdFor = DbManager.ConnectionString;
        }
    }

    /// <summary>
    /// The data unit of an entity: table hr_&lt;entity name&gt;, one column per public settable
    /// property of a plain type (not [NotMapped]).
    /// </summary>
    public static class DbUnit<T> where T : BaseEntity, new()
    {
        public static Repository<T> Repository { get; } = new Repository<T>();
    }

    public class Repository<T> where T : BaseEntity, new()
    {
        private static readonly string s_table = "hr_" + typeof(T).Name.ToLowerInvariant();
        /// <summary>
        /// Id is left out because the table's id is the key and the insert returns it; properties
        /// of other types, such as other entities, are not columns.
        /// </summary>
        private static readonly PropertyInfo[] s_columns = typeof(T).GetProperties()
            .Where(p => p.GetSetMethod() != null && p.Name != nameof(BaseEntity.Id) && IsPlain(p.PropertyType) && !p.IsDefined(typeof(NotMappedAttribute), true))
            .ToArray();

        private static bool IsPlain(Type type)
        {
            // Unwraps nullables so int? and DateTime? count as plain like int and DateTime.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }

        public List<T> GetList() => Select("", new object[0]);

        public T Get(int? id) => id.HasValue ? Select(" WHERE id = {0}", new object[] { id.Value }).FirstOrDefault() : null;

        /// <summary>
        /// The rows equal to the model in every property it has a value in (nullable and text
        /// properties; null ones do not filter).
        /// </summary>
        public List<T> GetListFor(T model)
        {
            var args = new List<object>();
            var where = new List<string>();
            if (model.Id.HasValue)
            {
                args.Add(model.Id.Value);
                where.Add("id = {0}");
            }
            // Only reference and nullable properties filter, since a non-nullable int or bool
            // always has a value and would always filter. Example: Id null and EmployeeId 5 give "
            // WHERE employeeid = {0}" with args [5].
            foreach (var p in s_columns.Where(p => !p.PropertyType.IsValueType || Nullable.GetUnderlyingType(p.PropertyType) != null))
            {
                var value = p.GetValue(model);
                if (value == null)
                    continue;
                where.Add(p.Name.ToLowerInvariant() + " = {" + args.Count + "}");
                args.Add(value);
            }
            // With nothing to filter on every row is returned.
            return Select(where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where), args.ToArray());
        }

        /// <summary>
        /// Inserts a new entity (and sets its Id) or updates the row of its Id.
        /// </summary>
        public T UpsertOne(T model)
        {
            HrDb.EnsureTables();
            var args = s_columns.Select(p => p.GetValue(model)).ToArray();
            var names = s_columns.Select(p => p.Name.ToLowerInvariant()).ToArray();
            if (model.Id.HasValue)
            {
                // Column i takes placeholder {i} and the id the next index, e.g. three columns
                // give "... = {2} WHERE id = {3}".
                var set = names.Select((n, i) => n + " = {" + i + "}");
                DbManager.ExecuteNonQuery("UPDATE " + s_table + " SET " + string.Join(", ", set) + " WHERE id = {" + args.Length + "}", args.Concat(new object[] { model.Id.Value }).ToArray());
            }
            else
            {
                var values = names.Select((n, i) => "{" + i + "}");
                // RETURNING id hands back the new row's key, which is written into the model.
                model.Id = DbManager.ExecuteScalar<int>("INSERT INTO " + s_table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", values) + ") RETURNING id", args);
            }
            CacheHelper<T>.Clear();
            return model;
        }

        private static List<T> Select(string where, object[] args)
        {
            HrDb.EnsureTables();
            return DbManager.Execute<T>("SELECT * FROM " + s_table + where + " ORDER BY id", args).ToList();
        }
    }
}
