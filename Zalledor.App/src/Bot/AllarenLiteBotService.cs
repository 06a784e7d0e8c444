/*
 * Runs a bot service that opens a named-pipe API server. Unless the caller names the pipe, it also
 * launches a bundled web application as a hidden child process pointed at that pipe. Start checks
 * the license, the executable, the URLs and the API profile before opening anything. It then holds
 * the pipe server, the process and a child process killer in fields. Stop releases them in the
 * reverse order.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using Zalledor.Diagnostics;
using Zalledor.Logic;
using Zalledor.Pipes;
using Zalledor.Services.Bot;
using ELMEVEX.Diagnostics;

namespace Zalledor.App.Bot
{
    /// <summary>
    /// Exported under the contract name "VL", so it is found by that name among IBotService
    /// exports.
    /// </summary>
    [Export("VL", typeof(IBotService))]
    class AllarenLiteBotService : IBotService
    {
        NamedPipeServer _server;

        Process _process;
        ChildProcessKiller _childProcessKiller;


        public void Start(BotServiceArguments arguments)
        {
            if (!ApplicationInfo.License.HasEAllarenAPI())
                throw new Exception("Brak licencji AllarenLite");

            var processFile = Path.Combine(ApplicationInfo.Folders.VLApplicationDirectory, "AllarenLite.BlazorForms.exe");
            if (!File.Exists(processFile))
                throw new Exception($"AllarenLite application not found in '{processFile}'.");

            var argUrls = arguments.GetValue<string>("urls");
            if (string.IsNullOrEmpty(argUrls))
                throw new Exception("Argument 'urls' is missing.");

            // A missing 'args' value joins the command line as empty, which leaves only a trailing
            // space.
            var argAppArguments = arguments.GetValue<string>("args");

            var argApiProfile = arguments.GetValue<string>("apiprofile");
            var argPipeName = arguments.GetValue<string>("pipename");

            // An API profile, when given, must exist; an unknown name fails before the pipe is
            // opened.
            if (!string.IsNullOrEmpty(argApiProfile) && Logic.Authorization.AuthorizationManager.GetProfile(argApiProfile) == null)
                throw new Exception($"Unknown api profile '{argApiProfile}'.");

            var autoStartNpServer = false;
            // Without a pipe name, a fresh one is made from Guid format "N", which is 32 hex
            // digits. In that case the child is started and told the name through apipipe.
            if (string.IsNullOrEmpty(argPipeName))
            {
                argPipeName = Guid.NewGuid().ToString("N");
                autoStartNpServer = true;
            }

            _server = ControllerService.CreateApiPipe(argPipeName);
            _server.Enabled = true;

            // When the caller gives a pipe name, only the pipe server runs; no process is
            // launched, and the process and killer fields stay null.
            if (!autoStartNpServer)
                return;

            var processArguments = new CommandLineArgumentCollection();
            processArguments.Add("apipipe", argPipeName);
            processArguments.Add("spath", ApplicationInfo.Folders.SessionSessionsAllarenLiteDirectory);

            // Setting environment variables requires UseShellExecute to be false. ASPNETCORE_URLS
            // is the variable ASP.NET Core reads for its listening URLs.
            var processStartInfo = new ProcessStartInfo(processFile, processArguments.GetAsCommandLine() + " " + argAppArguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                EnvironmentVariables = { { "ASPNETCORE_URLS", argUrls } },
                WorkingDirectory = Path.GetDirectoryName(processFile)
            };
            _process = new Process { StartInfo = processStartInfo };

            if (!_process.Start())
                throw new Exception($"Unable to start AllarenLite service.");

            _childProcessKiller = new ChildProcessKiller();
            _childProcessKiller.AddProcess(_process.Handle);
        }

        public void Stop()
        {
            // Each part is null-checked and then cleared, so a repeated Stop, or one after a
            // partial Start, skips what is already gone. Errors from disposing the killer or
            // killing the process are swallowed, so the remaining parts are still released.
            if (_childProcessKiller != null)
            {
                try { _childProcessKiller.Dispose(); } catch { }
                finally { _childProcessKiller = null; }
            }
            if (_process != null)
            {
                try { _process?.Kill(); } catch { }
                finally { _process.Dispose(); _process = null; }
            }
            if (_server != null)
            {
                _server.Enabled = false;
                _server.Dispose();
                _server = null;
            }
        }
    }
}
