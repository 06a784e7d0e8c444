/*
 * Runs the bot manager against temporary INI-style config files to check how tasks start, fail and
 * log, how config values are read, and how a service command line survives a round trip. The
 * config's lines drive everything: each section names a task, and its keys are that task's
 * arguments.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zalledor.App.Bot;
using Zalledor.App.Bot.Unmanaged;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The bot's tasks from its config file, run by the manager the way the bot start builds it, in
    /// the started app (whose database holds no licence).
    /// </summary>
    [Collection("App")]
    public sealed class BotTests
    {
        private readonly StartedApp m_app;

        public BotTests(StartedApp app) => m_app = app;

        [Fact]
        public void Enabling_StartsEachTaskByItsServiceName_AndLogsWhatFails()
        {
            var file = Path.GetTempFileName();
            // The second [VL] section is reported as 'VL 2' below, so a repeated section name gets
            // a number; the line starting with ';' gives no task.
            File.WriteAllLines(file, new[] { "; bot", "[Sync]", "[VL]", "urls=http://localhost:5000", "[VL]", "urls=http://localhost:5001" });
            var log = new List<string>();
            // With the interceptor enabled, the failures also go to a file under the session bot
            // logs directory, which is read back below.
            using (var manager = new MBotManager(file) { LogInterceptor = new BotLogFileInterceptor { Enabled = true }, LogEnabled = true })
            {
                manager.Log += (s, e) => log.Add(e.Message);
                // Enabling is what starts the tasks, run on the app's thread.
                m_app.Run(() => manager.Enabled = true);

                // Messages follow the sections' order: Sync fails because no service has that
                // name, and both VL tasks fail on the licence.
                Assert.Equal(new[] { "Task 'Sync' did not start: Unknown service 'Sync'.", "Task 'VL' did not start: Brak licencji AllarenLite", "Task 'VL 2' did not start: Brak licencji AllarenLite" }, log);
                Assert.Empty(manager.GetActiveServices());
                Assert.Contains(log[1], Directory.GetFiles(ApplicationInfo.Folders.SessionBotLogsDirectory).SelectMany(File.ReadAllLines));
                m_app.Run(() => manager.Enabled = false);
            }
            File.Delete(file);
        }

        [Fact]
        public void ConfigArguments_WithSpacesAroundTheEqualsSign_AreFoundByName()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "[VL]", "urls = http://localhost:5000" });
            // Spaces around '=' are trimmed from both the key and the value.
            Assert.Equal("http://localhost:5000", BotConfig.Parse(file).GetTask("VL").GetValue<string>("urls"));
            File.Delete(file);
        }

        [Fact]
        public void ServiceCommandLine_KeepsAFolderEndingInABackslash_AsOneArgument()
        {
            var args = new ELMEVEX.Diagnostics.CommandLineArgumentCollection();
            args.Add("spath", @"C:\Sessions\B2B\");
            args.Add("apipipe", "abc");

            // Reading the built command line back shows that the trailing backslash did not join
            // the closing quote and swallow the 'apipipe' argument.
            var read = new ELMEVEX.Diagnostics.CommandLineArgumentCollection(args.GetAsCommandLine());
            Assert.Equal(@"C:\Sessions\B2B\", read.GetFirstOrDefault("spath"));
            Assert.Equal("abc", read.GetFirstOrDefault("apipipe"));
        }
    }
}
