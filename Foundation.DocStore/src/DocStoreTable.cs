using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace Foundation.DocStore;

/// <summary>
/// One store of a database: items of type <typeparamref name="T"/> kept as JSON under keys of
/// type <typeparamref name="TKey"/>, the key being the item's key property.
/// </summary>
public sealed class DocStoreTable<T, TKey> where T : class
{
    private readonly IDBDatabase _db;
    private readonly string _name;
    private readonly StoreSpec _spec;
    private readonly PropertyInfo _keyProperty;

    internal DocStoreTable(IDBDatabase db, string name, StoreSpec spec)
    {
        _db = db;
        _name = name;
        _spec = spec;
        _keyProperty = typeof(T).GetProperty(spec.KeyPath)!;
    }

    public async Task<T?> GetAsync(TKey key)
        => Query("WHERE pk = $v", key).FirstOrDefault();

    /// <summary>
    /// Inserts or replaces the item under <paramref name="key"/>, or under the item's own key when
    /// none is given. On an auto-increment store an item whose key is unset gets a new key, which
    /// is written back into it.
    /// </summary>
    public async Task PutAsync(T item, TKey key = default!) => Write(item, key, replace: true);

    /// <summary>Inserts the item; fails if its key is taken.</summary>
    public async Task AddAsync(T item) => Write(item, default!, replace: false);

    public async Task DeleteAsync(TKey key)
        => _db.Run(c => IDBDatabase.Scalar(c, $"DELETE FROM \"{_name}\" WHERE pk = $k", ("$k", key)));

    /// <summary>All items, in key order.</summary>
    public async Task<List<T>> ToListAsync() => Query("", null);

    /// <summary>Starts a query on the index named by the property <paramref name="index"/> selects.</summary>
    public DocStoreWhereClause<T, TKey, TProp> Where<TProp>(Expression<Func<T, TProp>> index)
        => new(this, ((MemberExpression)index.Body).Member.Name);

    internal List<T> Query(string where, object? value, string limit = "")
    {
        return _db.Run(c =>
        {
            using var cmd = IDBDatabase.Command(c, $"SELECT doc FROM \"{_name}\" {where} ORDER BY pk {limit}", ("$v", value));
            using var reader = cmd.ExecuteReader();
            var items = new List<T>();
            while (reader.Read()) items.Add(JsonSerializer.Deserialize<T>(reader.GetString(0))!);
            return items;
        });
    }

    private void Write(T item, TKey key, bool replace)
    {
        if (IsUnset(key)) key = (TKey)_keyProperty.GetValue(item)!;
        _db.Run(c =>
        {
            using var tx = c.BeginTransaction();
            if (_spec.AutoIncrement && IsUnset(key))
            {
                // The new key is known only after the insert, so the stored JSON is written again with it.
                var inserted = IDBDatabase.Scalar(c, $"INSERT INTO \"{_name}\" (doc) VALUES ($doc) RETURNING pk", ("$doc", Serialize(item)))!;
                key = (TKey)Convert.ChangeType(inserted, typeof(TKey));
                SetKey(item, key);
                IDBDatabase.Scalar(c, $"UPDATE \"{_name}\" SET doc = $doc WHERE pk = $k", ("$doc", Serialize(item)), ("$k", key));
            }
            else
            {
                SetKey(item, key);
                // Only a clash on the key replaces the row; a clash on a unique index still fails.
                var onConflict = replace ? " ON CONFLICT (pk) DO UPDATE SET doc = excluded.doc" : "";
                IDBDatabase.Scalar(c, $"INSERT INTO \"{_name}\" (pk, doc) VALUES ($k, $doc){onConflict}", ("$k", key), ("$doc", Serialize(item)));
            }
            tx.Commit();
            return 0;
        });
    }

    private static bool IsUnset(TKey key) => EqualityComparer<TKey>.Default.Equals(key, default!);

    private void SetKey(T item, TKey key) => _keyProperty.SetValue(item, Convert.ChangeType(key, _keyProperty.PropertyType));

    private static string Serialize(T item) => JsonSerializer.Serialize(item);
}

/// <summary>A query on one index, finished by <see cref="Equals(TProp)"/>.</summary>
public sealed class DocStoreWhereClause<T, TKey, TProp> where T : class
{
    private readonly DocStoreTable<T, TKey> _table;
    private readonly string _index;

    internal DocStoreWhereClause(DocStoreTable<T, TKey> table, string index)
    {
        _table = table;
        _index = index;
    }

    /// <summary>The items whose indexed property equals <paramref name="value"/>.</summary>
    public DocStoreCollection<T, TKey> Equals(TProp value)
        => new(_table, $"WHERE {DocStoreVersion.PathOf(_index)} = json_extract($v, '$')", JsonSerializer.Serialize(value));
}

/// <summary>The result of a query, read when <see cref="First"/> or <see cref="ToArray"/> is awaited.</summary>
public sealed class DocStoreCollection<T, TKey> where T : class
{
    private readonly DocStoreTable<T, TKey> _table;
    private readonly string _where;
    private readonly string _value;

    internal DocStoreCollection(DocStoreTable<T, TKey> table, string where, string value)
    {
        _table = table;
        _where = where;
        _value = value;
    }

    /// <summary>The match with the lowest key, or null when nothing matches.</summary>
    public async Task<T?> First() => _table.Query(_where, _value, "LIMIT 1").FirstOrDefault();

    /// <summary>Every match, in key order (as a list, the form the callers keep).</summary>
    public async Task<List<T>> ToArray() => _table.Query(_where, _value);
}
