namespace Foundation.DocStore;

/// <summary>
/// Base of a typed database: subclasses define their stores with
/// <c>Version(n).DefineStores(...)</c> and then take the tables with <see cref="Table{T,TKey}"/>.
/// </summary>
public abstract class DocStoreDatabase : IDisposable
{
    private readonly IDBDatabase _db;
    private readonly Dictionary<string, StoreSpec> _stores = new();

    protected DocStoreDatabase(IDBDatabase db)
    {
        _db = db;
    }

    /// <summary>
    /// Starts the store definitions of schema version <paramref name="version"/>. The open request
    /// has already stored the database version, so the number only names the schema here.
    /// </summary>
    protected DocStoreVersion Version(int version) => new(_db, _stores);

    /// <summary>The table of a store defined earlier.</summary>
    protected DocStoreTable<T, TKey> Table<T, TKey>(string name) where T : class
        => new(_db, name, _stores[name]);

    public void Dispose() => _db.Dispose();
}

/// <summary>The stores of one schema version.</summary>
public sealed class DocStoreVersion
{
    private readonly IDBDatabase _db;
    private readonly Dictionary<string, StoreSpec> _stores;

    internal DocStoreVersion(IDBDatabase db, Dictionary<string, StoreSpec> stores)
    {
        _db = db;
        _stores = stores;
    }

    /// <summary>
    /// Creates each store and its indexes where they do not exist yet. Items are kept as JSON in
    /// column <c>doc</c> under the key column <c>pk</c>; each index is an index on the JSON property.
    /// </summary>
    public async Task DefineStores(Dictionary<string, string> stores)
    {
        foreach (var (name, definition) in stores)
        {
            var spec = new StoreSpec(definition);
            _db.Run(c =>
            {
                using var tx = c.BeginTransaction();
                var pk = spec.AutoIncrement ? "pk INTEGER PRIMARY KEY AUTOINCREMENT" : "pk PRIMARY KEY NOT NULL";
                IDBDatabase.Scalar(c, $"CREATE TABLE IF NOT EXISTS \"{name}\" ({pk}, doc TEXT NOT NULL)");
                foreach (var (index, unique) in spec.Indexes)
                {
                    var kind = unique ? "UNIQUE INDEX" : "INDEX";
                    IDBDatabase.Scalar(c, $"CREATE {kind} IF NOT EXISTS \"{name}.{index}\" ON \"{name}\" ({PathOf(index)})");
                }
                tx.Commit();
                return 0;
            });
            _stores[name] = spec;
        }
    }

    /// <summary>The SQL expression of a JSON property; queries use the same text so the index serves them.</summary>
    internal static string PathOf(string property) => $"json_extract(doc, '$.{property}')";
}
