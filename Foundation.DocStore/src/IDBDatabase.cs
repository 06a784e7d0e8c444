using Microsoft.Data.Sqlite;

namespace Foundation.DocStore;

/// <summary>
/// One open database: a single SQLite connection, used by one caller at a time.
/// </summary>
public sealed class IDBDatabase : IDisposable
{
    private readonly SqliteConnection _connection;
    private readonly object _gate = new();

    internal IDBDatabase(string path)
    {
        // No pooling, so Dispose really closes the file.
        _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        _connection.Open();
    }

    internal TResult Run<TResult>(Func<SqliteConnection, TResult> work)
    {
        lock (_gate) return work(_connection);
    }

    internal static SqliteCommand Command(SqliteConnection connection, string sql, params (string Name, object? Value)[] args)
    {
        var cmd = connection.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in args) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        return cmd;
    }

    internal static object? Scalar(SqliteConnection connection, string sql, params (string Name, object? Value)[] args)
    {
        using var cmd = Command(connection, sql, args);
        return cmd.ExecuteScalar();
    }

    public void Dispose()
    {
        lock (_gate) _connection.Dispose();
    }
}

/// <summary>
/// A parsed store definition such as <c>"++Id, &amp;Key, Index"</c>: the first entry is the key
/// property (<c>++</c> marks an auto-increment key; leading underscores, as in <c>"__Id"</c>, are
/// not part of the name), each further entry an index (<c>&amp;</c> marks it unique).
/// </summary>
internal sealed class StoreSpec
{
    public StoreSpec(string definition)
    {
        var parts = definition.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        AutoIncrement = parts[0].StartsWith("++", StringComparison.Ordinal);
        KeyPath = parts[0].TrimStart('+', '_');
        Indexes = parts.Skip(1).Select(p => (p.TrimStart('&'), p.StartsWith('&'))).ToArray();
    }

    public string KeyPath { get; }
    public bool AutoIncrement { get; }
    public (string Name, bool Unique)[] Indexes { get; }
}
