/*
 * Integration tests for the FenraNix database layer against a live PostgreSQL server. They cover
 * positional and named parameters, nested transactions and savepoints, query events, delayed
 * batches, paged cursors, schema reading, the select builder, the table changer and LISTEN/NOTIFY.
 * Most tests use one shared PgSqlLinkProvider and the CreateTable helper, which recreates a table
 * and hands back an open link that the caller must dispose. Table names carry an fxdb_ prefix and
 * each table is dropped before it is created, so reruns start empty. The QueryExecuted test builds
 * its own provider so its connection count and events see only its own link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.DB.Utils;
using FenraNix.Sql;
using Xunit;

namespace FenraNix.DB.Tests
{
    /// <summary>
    /// Runs against the PostgreSQL named by PGHOST/PGPORT/PGUSER/PGPASSWORD/PGDATABASE
    /// (default 127.0.0.1:5432 postgres/postgres apps_test).
    /// </summary>
    public class DbLinkTests
    {
        /// <summary>
        /// Built with no connection string, so it takes the server settings named in the class
        /// summary.
        /// </summary>
        private static readonly PgSqlLinkProvider Provider = new PgSqlLinkProvider();

        /// <summary>
        /// CASCADE also drops objects that depend on the old table; the returned link stays open
        /// and belongs to the caller.
        /// </summary>
        private static IDbLink CreateTable(string name, string columns)
        {
            var link = Provider.CreateLink();
            link.ExecuteNonQuery($"DROP TABLE IF EXISTS {name} CASCADE; CREATE TABLE {name} ({columns})");
            return link;
        }

        [Fact]
        public void Execute_PassesArgumentsAsParameters()
        {
            using (var link = Provider.CreateLink())
            {
                // {n} placeholders become query parameters, so the quote and semicolon in the
                // third argument reach the server as plain text; '{0}' inside a SQL string literal
                // is left alone, and {0} may appear twice.
                var result = link.Execute("SELECT {0}::int + {1} AS sum, {2}::text AS name, '{0}' AS literal, {0} AS again", 40, 2, "O'Hara; DROP TABLE x");
                Assert.Equal(42, result.GetValue<int>(0, "sum"));
                Assert.Equal("O'Hara; DROP TABLE x", result[0, 1]);
                Assert.Equal("{0}", result[0, 2]);
                // Column lookup ignores case, so "AGAIN" finds again, and GetValue converts the
                // int value to long.
                Assert.Equal(40, result.GetValue<long>(0, "AGAIN"));

                // Queries built by the reports use named parameters.
                var query = new Query("SELECT @1::int * 2 WHERE @2::text IS NULL", new List<QueryParameter> { new QueryParameter("@1", 21), new QueryParameter("@2", null) });
                // Named parameters are matched by name, and a null value binds as SQL NULL, so the
                // WHERE clause passes and 21 * 2 comes back.
                Assert.Equal(42, link.Execute(query)[0, 0]);
                Assert.Equal(0, link.ExecuteScalar<int>("SELECT count(*) FROM pg_class WHERE relname = {0}", "no such table"));
                // A placeholder with no matching argument, here {1} with a single argument, throws
                // FormatException.
                Assert.Throws<FormatException>(() => link.Execute("SELECT {1}", 1));
            }
        }

        [Fact]
        public void Transactions_CommitRollbackAndSavepoints()
        {
            // Collects each transaction's close reason in the order the transactions close.
            var closed = new List<DbLinkTransactionCloseReason>();
            using (var link = CreateTable("fxdb_tx", "v int"))
            {
                using (var t = link.Begin())
                {
                    // Subscribes to the transaction context opened by the Begin just above; the
                    // helper reads the current context when it is called.
                    link.TransactionContextClosed(closed);
                    // ExecuteNonQuery returns the affected row count, 2 for this two-row insert.
                    Assert.Equal(2, link.ExecuteNonQuery("INSERT INTO fxdb_tx VALUES ({0}), ({1})", 1, 2));
                    // A link created meanwhile on this thread shares the connection and transaction.
                    using (var inner = Provider.CreateLink())
                    using (var savepoint = inner.Begin())
                        inner.ExecuteNonQuery("INSERT INTO fxdb_tx VALUES (3)");
                    // The inner savepoint was disposed without a commit, so its row 3 is undone,
                    // while this commit keeps 1 and 2.
                    t.Commit();
                }
                // Disposed without Commit, this transaction rolls back, so the DELETE leaves no
                // trace.
                using (var t = link.Begin())
                {
                    link.TransactionContextClosed(closed);
                    link.ExecuteNonQuery("DELETE FROM fxdb_tx");
                }

                Assert.Equal(new[] { 1, 2 }, link.Execute("SELECT v FROM fxdb_tx ORDER BY v").Select(x => x.GetValue<int>("v")));
                // Only the two outer transactions report; the savepoint's rollback adds no entry
                // to the list.
                Assert.Equal(new[] { DbLinkTransactionCloseReason.Committed, DbLinkTransactionCloseReason.RolledBack }, closed.ToArray());
            }
        }

        [Fact]
        public void QueryExecuted_ReportsFailedQueryAndLinkCloses()
        {
            // A provider of its own, so the connection count and events below belong to this test
            // alone.
            var provider = new PgSqlLinkProvider();
            var events = new List<DbLinkQueryExecutedEventArgs>();
            // The sender of QueryExecuted is the connection's context, not the link.
            provider.QueryExecuted += (s, e) => { Assert.IsType<PgSqlLinkContext>(s); events.Add(e); };

            var link = provider.CreateLink();
            // Creating a link opens a connection at once.
            Assert.Equal(1, provider.ActiveConnectionsCount);
            link.ConnectionContext.Bag["x"] = 1;
            link.Execute("SELECT 1 UNION SELECT 2");
            Assert.ThrowsAny<Exception>(() => link.Execute("SELECT no_such_column"));
            link.Dispose();

            // Disposing the only link closes its connection.
            Assert.Equal(0, provider.ActiveConnectionsCount);
            // The UNION returns two rows; the failed query reports no row count but carries its
            // exception.
            Assert.Equal(2, events[0].RowCount);
            Assert.Null(events[1].RowCount);
            Assert.NotNull(events[1].Exception);
            // A disposed link refuses further queries.
            Assert.Throws<ObjectDisposedException>(() => link.Execute("SELECT 1"));
        }

        [Fact]
        public void DelayedBatch_RunsAtForceAndDispose()
        {
            using (var link = CreateTable("fxdb_batch", "v int"))
            {
                using (var other = Provider.CreateLink())
                {
                    // The queued insert has not been sent, so the other link still counts no rows.
                    other.DelayedBatchExecute("INSERT INTO fxdb_batch VALUES ({0})", 1);
                    Assert.Equal(0L, link.ExecuteScalar<long>("SELECT count(*) FROM fxdb_batch"));
                    // Force runs the queue now; the second insert, queued after it, runs when
                    // other is disposed, giving 2 rows in all.
                    other.Force();
                    other.DelayedBatchExecute("INSERT INTO fxdb_batch VALUES ({0})", 2);
                }
                Assert.Equal(2L, link.ExecuteScalar<long>("SELECT count(*) FROM fxdb_batch"));
            }
        }

        [Fact]
        public void Cursor_PagesTable()
        {
            using (var link = CreateTable("fxdb_cursor", "id int"))
                link.ExecuteNonQuery("INSERT INTO fxdb_cursor SELECT g FROM generate_series(1, 100) AS g");

            var manager = new DbQueryCursorManager(Provider);
            var query = new Query("SELECT id FROM fxdb_cursor WHERE id > {0} ORDER BY id", 0);
            // The second query counts the rows for RecordCount; the last two arguments are passed
            // as null.
            var cursor = manager.CreateCursor(query, new Query("SELECT 1 FROM fxdb_cursor WHERE id > {0}", 0), null, null);

            Assert.Equal(100, cursor.RecordCount);
            // The manager keeps each cursor by name until it is disposed.
            Assert.Same(cursor, manager.GetCursor(cursor.Name));
            // Execute takes an offset and a row count: Execute(10, 2) skips ten rows and returns
            // ids 11 and 12; the lambda fetches the page once per index.
            Assert.Equal(new[] { 11, 12 }, Enumerable.Range(0, 2).Select(i => cursor.Execute(10, 2)[i, 0]).Cast<int>());
            // Asking for 20 rows from offset 90 returns only the 10 that remain, 91 to 100.
            var last = cursor.Execute(90, 20);
            Assert.Equal(10, last.RowCount);
            Assert.Equal(91, last[0, 0]);
            // A cursor can be read again from the start after later pages.
            Assert.Equal(1, cursor.Execute(0, 5)[0, 0]);

            // Dispose removes the cursor from the manager and closes it to further reads.
            cursor.Dispose();
            Assert.Null(manager.GetCursor(cursor.Name));
            Assert.Equal(0, manager.CursorCount);
            Assert.Throws<ObjectDisposedException>(() => cursor.Execute(0, 1));

            // Without a count query, with a sort clause.
            using (var sorted = manager.CreateCursor(query, "id DESC", null))
            {
                // With no count query the record count is still 100, and the "id DESC" sort
                // overrides the query's own ORDER BY id, so the first row is 100.
                Assert.Equal(100, sorted.RecordCount);
                Assert.Equal(100, sorted.Execute(0, 1)[0, 0]);
            }
        }

        [Fact]
        public void GetSchemaModel_ReadsTablesColumnsAndKeys()
        {
            using (var link = Provider.CreateLink())
            {
                link.ExecuteNonQuery("DROP SCHEMA IF EXISTS fxdb_schema CASCADE; CREATE SCHEMA fxdb_schema;" +
                    "CREATE TABLE fxdb_schema.parent (a int, b text, PRIMARY KEY (b, a));" +
                    "CREATE TABLE fxdb_schema.child (id serial PRIMARY KEY, pa int, pb text, note text, amount numeric NOT NULL, FOREIGN KEY (pb, pa) REFERENCES fxdb_schema.parent (b, a));" +
                    "CREATE TABLE fxdb_schema.grandchild (id int, child_id int REFERENCES fxdb_schema.child)");
                // Only this test's schema is kept, keyed by table name.
                var tables = link.GetSchemaModel().Tables.Where(x => x.Schema == "fxdb_schema").ToDictionary(x => x.Name);

                Assert.Equal(new[] { "child", "grandchild", "parent" }, tables.Keys.OrderBy(x => x));
                var parent = tables["parent"];
                var child = tables["child"];
                // Key columns follow the constraint's order (b, a), not the table's column order
                // (a, b).
                Assert.Equal(new[] { "b", "a" }, parent.PrimaryKey.Columns.Select(x => x.Name));
                // Key columns are the same objects as the table's columns: b is the second column
                // of parent.
                Assert.Same(parent.Columns[1], parent.PrimaryKey.Columns[0]);
                // The serial id maps to int and numeric NOT NULL to decimal, both non-nullable;
                // text columns map to string.
                Assert.Equal(new[] { typeof(int), typeof(string), typeof(string), typeof(decimal) }, new[] { child.Columns[0], child.Columns[3], child.Columns[2], child.Columns[4] }.Select(x => x.Type));
                // pa is an int column without NOT NULL, so it maps to int?.
                Assert.Equal(typeof(int?), child.Columns[1].Type);
                // The foreign key points at the same parent table object, and its columns keep the
                // declared order pb, pa.
                Assert.Same(parent, child.ForeignKeys.Single().ForeignTable);
                Assert.Equal(new[] { "pb", "pa" }, child.ForeignKeys.Single().Columns.Select(x => x.Name));
                // grandchild has no primary key; its REFERENCES clause, which lists no columns,
                // still resolves to child.
                Assert.Null(tables["grandchild"].PrimaryKey);
                Assert.Same(child, tables["grandchild"].ForeignKeys.Single().ForeignTable);
            }
        }

        /// <summary>
        /// Target for ToObjects, which fills the properties from result columns named by the select
        /// aliases.
        /// </summary>
        private class Person
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public int? Company { get; set; }
        }

        [Fact]
        public void SelectBuilder_RunsJoinsWhereAndLimit()
        {
            using (var link = CreateTable("fxdb_person", "p_id int, p_name text, p_firm int, p_flags int, p_active bool, p_slots int[]"))
            {
                // Firm 2's parent is firm 1. Ann is active with flag bit 0 set, Bob is active with
                // no flags and no firm, and O'Neil is inactive.
                link.ExecuteNonQuery("DROP TABLE IF EXISTS fxdb_firm; CREATE TABLE fxdb_firm (f_id int, f_parent int);" +
                    "INSERT INTO fxdb_firm VALUES (1, NULL), (2, 1);" +
                    "INSERT INTO fxdb_person VALUES (1, 'Ann', 2, 1, true, '{10,20}'), (2, 'Bob', NULL, 0, true, NULL), (3, 'O''Neil', 1, 1, false, NULL)");

                var q = new SqlQuerySelect();
                var p = q.From.Add("fxdb_person");
                var firm = q.Join.AddOn(SqlClauseJoinEntryType.Left, "fxdb_firm", "f_id", p, "p_firm");
                var pf = new SqlTable("fxdb_firm", "pf");
                // pf is a second, aliased copy of fxdb_firm, joined to firm's parent through a
                // free expression rather than a column pair.
                var parent = q.Join.AddOnExpression(SqlClauseJoinEntryType.Left, pf, SqlExpression.AreEquals(firm.Column("f_parent"), pf.Column("f_id")));
                q.Select.Add(p, "p_id", "Id");
                q.Select.Add(p, "p_name", "Name");
                // For Ann, firm 2 has parent 1, so the coalesce gives 1; Bob has no firm, so both
                // values are NULL.
                q.Select.Add(SqlExpression.Coalesce(parent.Column("f_id"), firm.Column("f_id")), "Company");
                // PostgreSQL arrays start at 1, so index One picks Ann's first slot, 10.
                q.Select.Add(p.Column("p_slots")[SqlExpression.One], "FirstSlot");
                q.Where.AddEquals(p.Column("p_active"), SqlExpression.True);
                // Bit 0 is the lowest bit: Ann's flags of 1 pass it, and Bob, whose flags are 0,
                // passes through the upper-case name match.
                q.Where.Add(SqlExpression.Or(SqlExpression.IsBitOn(p.Column("p_flags"), 0), SqlExpression.AreEquals(SqlFunction.Upper(p.Column("p_name")), SqlExpression.Argument("BOB"))));
                // Both remaining people have flags below 8, so bit 3 is off for each.
                q.Where.Add(SqlExpression.IsBitOff(p.Column("p_flags"), 3));
                q.Limit = 5;

                var result = link.Execute(q);
                var people = result.ToObjects<Person>().OrderBy(x => x.Id).ToList();
                Assert.Equal(new[] { "Ann", "Bob" }, people.Select(x => x.Name));
                Assert.Equal(new int?[] { 1, null }, people.Select(x => x.Company));
                Assert.Equal(10, result.Single(x => x.GetValue<int>("Id") == 1).GetValue<int?>("FirstSlot"));

                // The new condition is ANDed with the others; O'Neil is inactive, so no row
                // remains.
                q.Where.AddEquals(p, "p_name", SqlExpression.Argument("O'Neil"));
                Assert.Equal(0, link.Execute(q).RowCount);
                // The logged form writes the arguments in as escaped literals.
                var text = Provider.QueryResolver.GetQuery(q).GetUnsafeEscapeString(SqlQueryResolver.DefaultToStringResolver);
                Assert.Contains("'O''Neil'", text);
                Assert.Contains("LIMIT 5", text);
            }
        }

        [Fact]
        public void TableChanger_InsertsAndReturnsKey()
        {
            // The work runs inside a transaction that is committed before the checks.
            using (var link = CreateTable("fxdb_windows", "acw_id serial PRIMARY KEY, acw_caption text, acw_owner int"))
            using (var t = link.Begin())
            {
                // This first row takes serial value 1, so the changer's record gets 2.
                link.ExecuteNonQuery("INSERT INTO fxdb_windows (acw_caption) VALUES ('first')");
                var changer = new DbTableChanger("fxdb_windows", "acw_id", true);
                var record = changer.Records.Add(new DbRecordValues { ["acw_caption"] = "it's mine", ["acw_owner"] = null });
                changer.Execute(link);
                t.Commit();

                // Execute fills the record's Key with the generated acw_id.
                Assert.Equal(2, (int)record.Key);
                Assert.Equal("it's mine", link.ExecuteScalar<string>("SELECT acw_caption FROM fxdb_windows WHERE acw_id = {0}", record.Key));
            }
        }

        [Fact]
        public void NotifyManager_ReceivesNotify()
        {
            var received = new System.Collections.Concurrent.BlockingCollection<PgSqlNotificationEventArgs>();
            // Waits up to ten seconds for the next notification and fails the test if none
            // arrives.
            PgSqlNotificationEventArgs Take()
            {
                Assert.True(received.TryTake(out var e, TimeSpan.FromSeconds(10)), "No notification within 10 s.");
                return e;
            }
            // The notify manager opens its own connection, separate from the links below.
            using (var notify = new PgSqlNotifyManager(PgSqlLinkProvider.CreateConnectionString()))
            {
                notify.Notification += (s, e) => received.Add(e);
                // Wait makes sure LISTEN is in place before anything is sent, since PostgreSQL
                // delivers only notifications sent after LISTEN.
                notify.ListenAsync("fxdb_chat", "lc_commands_7").Wait();

                using (var link = Provider.CreateLink())
                {
                    link.Execute("SELECT pg_notify({0}, {1})", "lc_commands_7", "call 123,1:5");
                    link.Execute("SELECT pg_notify({0}, {1})", "other_channel", "x");
                    link.Execute("NOTIFY fxdb_chat");
                }

                var first = Take();
                Assert.Equal("lc_commands_7", first.Channel);
                Assert.Equal("call 123,1:5", first.Message);
                // other_channel is not listened to, so the next notification taken is the one sent
                // on fxdb_chat; notifications arrive in the order they were sent.
                Assert.Equal("fxdb_chat", Take().Channel);
            }
        }
    }

    /// <summary>
    /// Test-only extension helpers for IDbLink.
    /// </summary>
    internal static class LinkTestExtensions
    {
        /// <summary>
        /// Adds the close reason of the link's current transaction to the list when that
        /// transaction ends; call it after Begin.
        /// </summary>
        public static void TransactionContextClosed(this IDbLink link, List<DbLinkTransactionCloseReason> closed)
            => link.ConnectionContext.TransactionContext.TransactionClosed += (s, e) => closed.Add(e.CloseReason);
    }
}
