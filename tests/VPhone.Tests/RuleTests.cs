/*
 * Checks chat and settings behaviour against the shared "db" fixture. A settings value must keep
 * its concrete type after a save and reload from disk. Chat history must load in older pages.
 * Headers on messages must choose and cache sender names. Attachments uploaded to a local FTP
 * server must land at a path, and come back with a URL, derived from the file's extension, name
 * and size. The tests share the fixture's database, and some share the per-instance temporary
 * folder m_dir.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using VPhone.Data;
using VPhone.Framework.IO;
using VPhone.Framework.Settings;
using VPhone.Logic.Chat;
using VPhone.Settings;
using Xunit;

namespace VPhone.Tests
{
    /// <summary>
    /// Every class in the "db" collection shares one VPhoneDatabase, and xUnit does not run those
    /// classes in parallel with each other.
    /// </summary>
    [Collection("db")]
    public class RuleTests
    {
        private readonly VPhoneDatabase m_db;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder; only the
        /// tests that use it create it and delete it.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "vphone_" + Guid.NewGuid().ToString("N"));

        public RuleTests(VPhoneDatabase db) => m_db = db;

        [Fact]
        public void Settings_KeepTheirTypes()
        {
            var context = new LocalSettingsContextProvider(m_dir).CreateContext("app.config");
            context["Chat"] = new ChatSettings { LastUsedDateTime = new DateTime(2026, 12, 1) };
            context.Save();
            // A second provider on the same folder reads the saved file, so the assertion checks
            // what was written to disk rather than the in-memory context.
            var again = new LocalSettingsContextProvider(m_dir).CreateContext("app.config")["Chat"];
            // The folder is removed before the assertion so that a failing check still cleans up.
            Directory.Delete(m_dir, true);
            Assert.Equal(new DateTime(2026, 12, 1), Assert.IsType<ChatSettings>(again).LastUsedDateTime);
        }

        /// <summary>
        /// A new room on every call keeps state from an earlier load out of the conversation under
        /// test.
        /// </summary>
        private ChatConversation Load(int channel)
        {
            var room = new ChatRoom(m_db.Anna);
            room.LoadConversations(channel);
            return room.GetConversation(channel);
        }

        [Fact]
        public void History_Paging()
        {
            var channel = ChatManager.CreateChannel("Historia", null, null, new[] { m_db.Anna.ToString() });
            // Thirty messages, with their ids kept in send order.
            var ids = Enumerable.Range(1, 30).Select(i => ChatManager.SendMessage(channel, m_db.Anna, "m", ChatMessageFormat.Text).Id).ToArray();
            var c = Load(channel);

            // Sorting makes the comparison independent of where each page was inserted.
            string Loaded() => string.Join(",", c.Messages.Select(x => x.Id).OrderBy(x => x)); // older pages are appended
            // After the first extra page, every message except the 5 oldest is loaded and more
            // history remains; the second page brings in all 30 and sets AllHistoryLoaded; a third
            // call returns false.
            Assert.Equal((true, string.Join(",", ids.Skip(5)), false), (c.LoadMoreHistory(), Loaded(), c.AllHistoryLoaded));
            Assert.Equal((true, string.Join(",", ids), true), (c.LoadMoreHistory(), Loaded(), c.AllHistoryLoaded));
            Assert.False(c.LoadMoreHistory());
            Assert.Equal(ids.Last(), c.Chat.LastMessageId); // an older page leaves the room's newest id, which new-message checks start from
        }

        [Fact]
        public void SenderHeaders_AndNameCache()
        {
            var k = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_nazwa) VALUES ('Sklep') RETURNING k_idklienta");
            // The contact person belongs to the client just inserted, and both ids come back
            // through RETURNING.
            var p = DbManager.ExecuteScalar<int>("INSERT INTO tb_klientosoby (k_idklienta, ko_imie, ko_nazwisko) VALUES ({0}, 'Ewa', 'Lis') RETURNING ko_idosoby", k);
            var channel = ChatManager.CreateChannel("Klienci", null, null, new[] { m_db.Anna.ToString() });
            // Header cases: a known client; a client with a person; "---" with no closing line,
            // which stays part of the text; an unknown client; and the first client again.
            foreach (var text in new[] { $"---\nclient:{k}\n---\nA", $"---\nclient:{k}\nperson:{p}\n---\nB", "---\nC", "---\nclient:999999\n---\nD", $"---\nclient:{k}\n---\nE" })
                ChatManager.SendMessage(channel, m_db.Anna, text, ChatMessageFormat.Text);
            var m = Load(channel);
            m.LoadMoreHistory(m.LastMessageId); // the newest only
            // The newest message carries the first client's header, so its sender shows the
            // client's name as it is before the rename.
            Assert.Equal("Sklep", m.Messages[0].SenderDisplayName);
            // Message A also names this client but is loaded after the rename, so seeing the old
            // name there shows the name was cached.
            DbManager.ExecuteNonQuery("UPDATE tb_klient SET k_nazwa = 'Inna' WHERE k_idklienta = {0}", k);
            m.LoadMoreHistory();

            Assert.Equal("A|B|---\nC|D|E", string.Join("|", m.Messages.OrderBy(x => x.Id).Select(x => x.Message)));
            // The person's full name wins over the client's. A missing header end or an unknown
            // client falls back to the sending employee's name.
            Assert.Equal("Sklep|Ewa Lis|Anna Nowak|Anna Nowak|Sklep", string.Join("|", m.Messages.OrderBy(x => x.Id).Select(x => x.SenderDisplayName)));
        }

        [Fact]
        public void Attachments_FtpUpload()
        {
            // A random port in the range 20000–39999 makes a clash with another listener less
            // likely.
            var port = 20000 + new Random().Next(20000);
            Directory.CreateDirectory(m_dir);
            // The FTP server runs with write access, serves m_dir as its root and has a single
            // account, u with password p.
            using (var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {m_dir} -u u -P p") { UseShellExecute = false }))
                try
                {
                    // The connection is polled until it succeeds, with roughly ten seconds
                    // allowed.
                    Assert.True(VPhoneDatabase.WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }));
                    // Here the address carries the port itself.
                    var host = DbManager.ExecuteScalar<int>("INSERT INTO tb_ftphost (fth_address, fth_filespath) VALUES ({0}, '/att') RETURNING fth_idhost", "127.0.0.1:" + port);
                    // This inserts two logins for the host: one with no employee and one for the
                    // chat user.
                    DbManager.ExecuteNonQuery("INSERT INTO tb_ftpuser (fth_idhost, p_idpracownika, ftu_login, ftu_password) VALUES ({0}, NULL, 'u', 'p'), ({0}, {1}, 'x', 'x')", host, m_db.Anna);
                    var info = FtpServerConnectionInfo.Load(host);
                    info.HttpRootPath = "http://files.example/";
                    var file = Path.Combine(m_dir, "Umowa.PDF");
                    File.WriteAllText(file, "treść umowy");

                    var url = new FileHostService(info).Upload(file);

                    // Single() requires exactly one stored file. The ".PDF" extension becomes the
                    // lower-case folder "pdf".
                    var stored = Directory.GetFiles(Path.Combine(m_dir, "att", "pdf"), "*", SearchOption.AllDirectories).Single();
                    var name = Path.GetFileName(stored);
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(stored));
                    // The first three characters of the stored name become three nested folders.
                    // For example, a name starting "abc" is stored under pdf/a/b/c/.
                    Assert.Equal($"http://files.example/att/pdf/{name[0]}/{name[1]}/{name[2]}/{name}", url);
                    // Substring(21) drops the 21-character HTTP root, leaving the relative path
                    // inside the server folder.
                    Assert.Equal(Path.Combine(m_dir, url.Substring(21)), stored);
                    // The text is written as UTF-8, and its two accented letters take two bytes
                    // each, so 11 characters make 13 bytes and the name ends in "-13.pdf".
                    Assert.EndsWith($"-{new FileInfo(file).Length}.pdf", name);
                    // Uploading the same file again gives the same URL.
                    Assert.Equal(url, new FileHostService(info).Upload(file));
                    // The port in its own column, the address without one.
                    var own = DbManager.ExecuteScalar<int>("INSERT INTO tb_ftphost (fth_address, fth_port, fth_filespath) VALUES ('127.0.0.1', {0}, '/own') RETURNING fth_idhost", port);
                    DbManager.ExecuteNonQuery("INSERT INTO tb_ftpuser (fth_idhost, p_idpracownika, ftu_login, ftu_password) VALUES ({0}, NULL, 'u', 'p')", own);
                    info = FtpServerConnectionInfo.Load(own);
                    info.HttpRootPath = "http://files.example/";
                    Assert.StartsWith("http://files.example/own/pdf/", new FileHostService(info).Upload(file));
                    Assert.Single(Directory.GetFiles(Path.Combine(m_dir, "own", "pdf"), "*", SearchOption.AllDirectories));
                }
                finally
                {
                    // The server is stopped before the folder it serves is deleted.
                    server.Kill();
                    Directory.Delete(m_dir, true);
                }
        }
    }
}
