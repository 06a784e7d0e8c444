namespace Foundation.DocStore;

/// <summary>
/// Opens the databases kept under one folder: each database is the SQLite file
/// <c>&lt;folder&gt;/&lt;name&gt;.db</c>.
/// </summary>
public sealed class IDBFactory
{
    private readonly string _directory;

    public IDBFactory(string directory)
    {
        _directory = directory;
    }

    /// <summary>
    /// Opens (creating if needed) the database <paramref name="name"/>. When its stored version is
    /// below <paramref name="version"/>, <paramref name="upgrade"/> runs with the old and new
    /// versions and the new version is stored.
    /// </summary>
    public async Task<IDBOpenDBRequest> OpenAsync(string name, int version, Action<IDBDatabase, int, int> upgrade)
    {
        Directory.CreateDirectory(_directory);
        var db = new IDBDatabase(Path.Combine(_directory, name + ".db"));
        try
        {
            int oldVersion = db.Run(c => Convert.ToInt32(IDBDatabase.Scalar(c, "PRAGMA user_version")));
            if (oldVersion < version)
            {
                upgrade(db, oldVersion, version);
                // PRAGMA takes no parameters; the value is an int.
                db.Run(c => IDBDatabase.Scalar(c, "PRAGMA user_version = " + version));
            }
        }
        catch
        {
            db.Dispose();
            throw;
        }
        return new IDBOpenDBRequest(db);
    }
}

/// <summary>The finished open request; <see cref="Result"/> is the opened database.</summary>
public sealed class IDBOpenDBRequest
{
    internal IDBOpenDBRequest(IDBDatabase result)
    {
        Result = result;
    }

    public IDBDatabase Result { get; }
}
