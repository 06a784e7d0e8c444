/*
 * Defines a document-store database holding one "mounts" store of StoredMount records;
 * InitializeAsync must finish before Mounts is used, because the table is only assigned after
 * version 1 of the schema is defined.
 */
using Foundation.DocStore;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Engine;

public sealed class MountStorage(IDBDatabase db) : DocStoreDatabase(db)
{
    public DocStoreTable<StoredMount, string> Mounts { get; private set; }

    public async Task InitializeAsync()
    {
        await Version(1).DefineStores(new Dictionary<string, string>
        {
            ["mounts"] = "__Id"
        });

        Mounts = Table<StoredMount, string>("mounts");
    }
}

public class StoredMount
{
    public string Id { get; set; }
    public MountConfig Config { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime ModifiedAtUtc { get; set; }
}
