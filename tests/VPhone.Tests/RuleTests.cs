using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VPhone.Data;
using VPhone.Framework.Diagnostics;
using VPhone.Framework.IO;
using VPhone.Framework.Settings;
using VPhone.Logic.Chat;
using VPhone.Settings;
using Xunit;

namespace VPhone.Tests
{
    [Collection("db")]
    public class RuleTests
    {
        private readonly VPhoneDatabase m_db;

        public RuleTests(VPhoneDatabase db)
        {
            m_db = db;
        }

        private static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "vphone_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Settings_StoredTypedInTheJsonFile_AreReadBackByANewContext()
        {
            var dir = TempDir();
            var used = new DateTime(2026, 12, 1, 10, 30, 0);
            var context = new LocalSettingsContextProvider(dir).CreateContext("app.config");
            context["Chat"] = new ChatSettings { LastUsedDateTime = used };
            context["Phone"] = new PhoneSettings { MinPort = 6000 };
            context.Save();

            var again = new LocalSettingsContextProvider(dir).CreateContext("app.config");
            Assert.Equal(used, Assert.IsType<ChatSettings>(again["Chat"]).LastUsedDateTime);
            Assert.Equal((6000, 5750), (Assert.IsType<PhoneSettings>(again["Phone"]).MinPort, ((PhoneSettings)again["Phone"]).MaxPort));
            Assert.Null(again["Window"]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Arguments_NamesIgnoreCase_AndValuesKeepLaterSeparators()
        {
            var args = new CommandLineArgumentCollection(new[] { "/DbHost:db:5433", "-startview", "Chat", "--taskbar", "/dbname=a=b" });
            Assert.Equal("db:5433", args.GetFirstOrDefault("dbhost"));
            Assert.Equal("Chat", args.GetFirstOrDefault("STARTVIEW"));
            Assert.True(args.Contains("taskbar"));
            Assert.Equal("a=b", args.GetFirstOrDefault("dbname"));
            Assert.Equal("x", args.GetFirstOrDefault("vuser", "x"));
        }

        [Fact]
        public void History_PagesBackwards25AtATime_UntilTheFirstMessage()
        {
            var channel = ChatManager.CreateChannel("Historia", null, null, new[] { m_db.Anna.ToString(), "9999" });
            var ids = Enumerable.Range(1, 30).Select(i => ChatManager.SendMessage(channel, m_db.Anna, "m" + i, ChatMessageFormat.Text).Id).ToArray();
            var room = new ChatRoom(m_db.Anna);
            room.LoadConversations(channel);
            var conversation = room.GetConversation(channel);

            Assert.True(conversation.LoadMoreHistory());
            Assert.Equal(ids.Skip(5), conversation.Messages.Select(x => x.Id.Value));
            Assert.False(conversation.AllHistoryLoaded);
            Assert.True(conversation.LoadMoreHistory());
            Assert.Equal(ids, conversation.Messages.Select(x => x.Id.Value).OrderBy(x => x)); // older pages are appended
            Assert.True(conversation.AllHistoryLoaded);
            Assert.False(conversation.LoadMoreHistory());
        }

        [Fact]
        public void SenderHeaders_NameTheClientOrPerson_AndTheirNamesAreCached()
        {
            var client = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_nazwa) VALUES ('Sklep') RETURNING k_idklienta");
            var person = DbManager.ExecuteScalar<int>("INSERT INTO tb_klientosoby (k_idklienta, ko_imie, ko_nazwisko) VALUES ({0}, 'Ewa', 'Lis') RETURNING ko_idosoby", client);
            var channel = ChatManager.CreateChannel("Klienci", null, null, new[] { m_db.Anna.ToString() });
            foreach (var text in new[] { $"---\nclient:{client}\n---\nZ formularza", $"---\nclient:{client}\nperson:{person}\n---\nOd osoby", "---\nbez nagłówka", "---\nclient:999999\n---\nNieznany" })
                ChatManager.SendMessage(channel, m_db.Anna, text, ChatMessageFormat.Text);
            var room = new ChatRoom(m_db.Anna);
            room.LoadConversations(channel);
            var conversation = room.GetConversation(channel);
            conversation.LoadMoreHistory();
            var m = conversation.Messages;

            Assert.Equal(((ChatExternalSenderDataType, int)?)(ChatExternalSenderDataType.Client, client), m[0].ExternalSender);
            Assert.Equal(((ChatExternalSenderDataType, int)?)(ChatExternalSenderDataType.ClientPerson, person), m[1].ExternalSender);
            Assert.Equal(new[] { "Z formularza", "Od osoby", "---\nbez nagłówka", "Nieznany" }, m.Select(x => x.Message));
            Assert.Null(m[2].ExternalSender);

            Assert.Equal("Sklep|Ewa Lis|Anna Nowak|Anna Nowak", string.Join("|", m.Select(x => x.SenderDisplayName)));
            DbManager.ExecuteNonQuery("UPDATE tb_klient SET k_nazwa = 'Nowa nazwa' WHERE k_idklienta = {0}", client);
            ChatManager.SendMessage(channel, m_db.Anna, $"---\nclient:{client}\n---\nJeszcze", ChatMessageFormat.Text);
            room.CheckForNewMessages(null);
            Assert.Equal("Sklep", conversation.Messages.Last().SenderDisplayName);
        }

        [Fact]
        public void FtpAddress_GivesHostPortAndRootFolder()
        {
            var info = new FtpServerConnectionInfo(@"files.example:2121\chat\att", "u", "p");
            Assert.Equal(("files.example", 2121, "/chat/att", "files.example:2121"), (info.Host, info.Port, info.RootDirectory, info.FullAddress));
            Assert.Equal(21, new FtpServerConnectionInfo("ftp://files.example", "u", null).Port);
        }

        [Fact]
        public void Attachments_AreUploadedOverFtp_UnderTheirContentHash()
        {
            var root = TempDir();
            var port = FreePort();
            using (var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {root} -u u -P p") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.True(VPhoneDatabase.WaitFor(() => { try { using (new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; } }));
                    var host = DbManager.ExecuteScalar<int>("INSERT INTO tb_ftphost (fth_address, fth_filespath) VALUES ({0}, '/att') RETURNING fth_idhost", "127.0.0.1:" + port);
                    DbManager.ExecuteNonQuery("INSERT INTO tb_ftpuser (fth_idhost, p_idpracownika, ftu_login, ftu_password) VALUES ({0}, NULL, 'u', 'p'), ({0}, {1}, 'inny', 'zle')", host, m_db.Anna);
                    var info = FtpServerConnectionInfo.Load(host);
                    info.HttpRootPath = "http://files.example/";

                    var file = Path.Combine(TempDir(), "Umowa.PDF");
                    File.WriteAllText(file, "treść umowy");
                    var url = new FileHostService(info).Upload(file);

                    var stored = Directory.GetFiles(Path.Combine(root, "att", "pdf"), "*.pdf", SearchOption.AllDirectories).Single();
                    var name = Path.GetFileName(stored);
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(stored));
                    Assert.Equal($"{name[0]}/{name[1]}/{name[2]}/{name}", string.Join("/", stored.Substring(root.Length).Split(Path.DirectorySeparatorChar).Skip(3)));
                    Assert.Equal("http://files.example/att/pdf/" + $"{name[0]}/{name[1]}/{name[2]}/{name}", url);
                    Assert.EndsWith("-" + new FileInfo(file).Length + ".pdf", name);
                    Assert.Equal(url, new FileHostService(info).Upload(file));
                }
                finally
                {
                    server.Kill();
                    Directory.Delete(root, true);
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
