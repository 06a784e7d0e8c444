/*
 * Tests a document store over SQLite files, opened through a factory that takes a database name, a
 * version and an upgrade callback. TestDb opens version 1, defines three stores from index strings
 * and then binds typed tables to them. The tests check that data survives a reopen and that the
 * upgrade callback fires only on the first open. They also check that unique indexes reject
 * duplicates while plain ones do not, that equality lookups work through an index, and how put,
 * add and delete treat keys.
 */
using Foundation.DocStore;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Foundation.DocStore.Tests;

/// <summary>
/// In the entries store, Id is filled in on insert, Key carries a unique index and Parent a plain
/// one.
/// </summary>
public class Entry
{
    public long Id { get; set; }
    public string Key { get; set; } = "";
    public string Parent { get; set; } = "";
    public DateTime Seen { get; set; }
}

/// <summary>
/// Named rows are keyed by the caller-supplied string Id rather than a generated number.
/// </summary>
public class Named
{
    public string Id { get; set; } = "";
    public string Text { get; set; } = "";
}

/// <summary>A database shaped like the callers': auto-increment, unique and plain indexes, and a string-keyed store.</summary>
public sealed class TestDb(IDBDatabase db) : DocStoreDatabase(db)
{
    public DocStoreTable<Entry, long> Entries { get; private set; } = default!;
    public DocStoreTable<Entry, long> Queue { get; private set; } = default!;
    public DocStoreTable<Named, string> Names { get; private set; } = default!;

    public static async Task<TestDb> OpenAsync(string dir, List<(int, int)>? upgrades = null)
    {
        // The callback records each (old, new) version pair; with upgrades null, the ?. skips
        // recording and the open still proceeds.
        var req = await new IDBFactory(dir).OpenAsync("Test.Db", 1, (db, oldV, newV) => upgrades?.Add((oldV, newV)));
        var store = new TestDb(req.Result);
        // Stores must be defined before the Table calls below bind to them; "queue" indexes Key
        // without the uniqueness that "entries" gives it.
        await store.Version(1).DefineStores(new Dictionary<string, string>
        {
            ["entries"] = "++Id, &Key, Parent",
            ["queue"] = "++Id, Key",
            ["names"] = "__Id",
        });
        store.Entries = store.Table<Entry, long>("entries");
        store.Queue = store.Table<Entry, long>("queue");
        store.Names = store.Table<Named, string>("names");
        return store;
    }
}

public sealed class DocStoreTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own directory and no two
    /// tests share a database file.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "docstore-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task Data_put_through_one_factory_is_read_back_by_a_new_factory()
    {
        var upgrades = new List<(int, int)>();
        // DateTime equality compares ticks only, so this checks the value survives storage to the
        // tick, not that its Kind does.
        var seen = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        // Disposing the first database before reopening makes the second open read only what
        // reached the file.
        using (var db = await TestDb.OpenAsync(_dir, upgrades))
        {
            var e = new Entry { Key = "a/x", Parent = "a/", Seen = seen };
            await db.Entries.PutAsync(e);
            Assert.Equal(1, e.Id); // the new key is written back into the item
            await db.Names.PutAsync(new Named { Id = "m1", Text = "first" });
        }
        // The factory names the file after the database with ".db" appended, inside the given
        // directory.
        Assert.True(File.Exists(Path.Combine(_dir, "Test.Db.db")));

        using (var db = await TestDb.OpenAsync(_dir, upgrades))
        {
            var e = await db.Entries.GetAsync(1);
            Assert.NotNull(e);
            Assert.Equal(("a/x", "a/", seen, 1L), (e!.Key, e.Parent, e.Seen, e.Id));
            Assert.Equal("first", (await db.Names.GetAsync("m1"))!.Text);
        }
        // The upgrade runs only when the stored version is below the requested one.
        Assert.Equal(new[] { (0, 1) }, upgrades);
    }

    [Fact]
    public async Task Unique_index_refuses_a_duplicate_but_a_plain_index_does_not()
    {
        using var db = await TestDb.OpenAsync(_dir);
        await db.Entries.AddAsync(new Entry { Key = "k" });

        // A second "k" breaks the unique Key index, and the SQLite error reaches the caller as a
        // SqliteException.
        await Assert.ThrowsAsync<SqliteException>(() => db.Entries.AddAsync(new Entry { Key = "k" }));
        // Put of a new item must not replace the row holding the unique value either.
        await Assert.ThrowsAsync<SqliteException>(() => db.Entries.PutAsync(new Entry { Key = "k", Parent = "other" }));
        var all = await db.Entries.ToListAsync();
        // The single row still has the default empty Parent, so the failed Put left the original
        // untouched.
        Assert.Equal("", Assert.Single(all).Parent);

        await db.Queue.AddAsync(new Entry { Key = "k" });
        await db.Queue.AddAsync(new Entry { Key = "k" });
        // The plain Key index allows duplicates, and ids in this store start at 1 independently of
        // "entries".
        Assert.Equal(new long[] { 1, 2 }, (await db.Queue.ToListAsync()).Select(q => q.Id));
    }

    [Fact]
    public async Task Where_Equals_finds_by_an_index()
    {
        using var db = await TestDb.OpenAsync(_dir);
        foreach (var (key, parent) in new[] { ("a/1", "a/"), ("b/1", "b/"), ("a/2", "a/") })
            await db.Entries.PutAsync(new Entry { Key = key, Parent = parent });

        // a/1 took id 1 and a/2 id 3; b/1 between them is skipped.
        Assert.Equal(new[] { "a/1", "a/2" }, (await db.Entries.Where(e => e.Parent).Equals("a/").ToArray()).Select(e => e.Key));
        // b/1 was the second item put, so it took id 2.
        Assert.Equal(2, (await db.Entries.Where(e => e.Key).Equals("b/1").First())!.Id);
        // With two matches, First returns a/1, the earlier one.
        Assert.Equal("a/1", (await db.Entries.Where(e => e.Parent).Equals("a/").First())!.Key);
        Assert.Null(await db.Entries.Where(e => e.Key).Equals("missing").First());
        // Equality is exact: "a" does not match the stored "a/".
        Assert.Empty(await db.Entries.Where(e => e.Parent).Equals("a").ToArray());
    }

    [Fact]
    public async Task Put_with_a_key_replaces_that_row_and_delete_removes_it()
    {
        using var db = await TestDb.OpenAsync(_dir);
        var e = new Entry { Key = "k", Parent = "p1" };
        await db.Entries.PutAsync(e);
        e.Parent = "p2";
        await db.Entries.PutAsync(e, e.Id); // same row, same unique value: an update, not a clash
        // A new object with the same Key but an explicit key of e.Id overwrites that row instead
        // of clashing with it, leaving one row with Parent p3.
        await db.Entries.PutAsync(new Entry { Key = "k", Parent = "p3" }, e.Id);
        Assert.Equal("p3", Assert.Single(await db.Entries.ToListAsync()).Parent);

        await db.Names.PutAsync(new Named { Id = "m", Text = "one" });
        // In the string-keyed store, Put with an existing Id replaces the row, whereas AddAsync on
        // the next line refuses it.
        await db.Names.PutAsync(new Named { Id = "m", Text = "two" });
        Assert.Equal("two", Assert.Single(await db.Names.ToListAsync()).Text);
        await Assert.ThrowsAsync<SqliteException>(() => db.Names.AddAsync(new Named { Id = "m" }));

        // Deletion is by primary key; GetAsync on a removed key returns null rather than throwing.
        await db.Entries.DeleteAsync(e.Id);
        await db.Names.DeleteAsync("m");
        Assert.Null(await db.Entries.GetAsync(e.Id));
        Assert.Null(await db.Names.GetAsync("m"));
    }
}
