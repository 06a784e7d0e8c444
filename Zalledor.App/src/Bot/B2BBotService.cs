/*
 * Starts a B2B executable from the application folder as a hidden child process and shuts it down
 * again, as the IBotService exported through MEF under the contract name "B2B". Start resolves an
 * optional api profile, a user and an application type from the arguments. It then opens a named
 * pipe server tied to a fresh random key and passes that key to the child on its command line.
 * Start fills _server, _process and _childProcessKiller in turn, and Stop disposes and clears them
 * with null checks, so Stop also works after a Start that threw partway.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using Zalledor.Collections;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Diagnostics;
using Zalledor.Logic;
using Zalledor.Logic.Authorization;
using Zalledor.Pipes;
using Zalledor.Services.Bot;

namespace Zalledor.App.Bot
{
    [Export("B2B", typeof(IBotService))]
    class B2BBotService : IBotService
    {
        NamedPipeServer _server;
        Process _process;
        ChildProcessKiller _childProcessKiller;

        public void Start(BotServiceArguments arguments)
        {
            var path = Path.Combine(ApplicationInfo.Folders.B2BApplicationDirectory, "Allaren.B2B.BlazorForms.exe");
            if (!File.Exists(path))
                throw new Exception($"B2B application not found in '{path}'.");

            // urls is required because it becomes the child's ASPNETCORE_URLS environment
            // variable, which ASP.NET Core reads as its listen addresses.
            var urls = arguments.GetValue<string>("urls");
            if (string.IsNullOrEmpty(urls))
                throw new Exception($"Argument 'urls' is missing.");

            // args is optional; a null value concatenates as an empty string, so it only leaves a
            // trailing space on the command line.
            var args = arguments.GetValue<string>("args");

            var apiprofile = arguments.GetValue<string>("apiprofile");
            var user = arguments.GetValue<string>("user");
            var externalsystem = arguments.GetValue<string>("externalsystem");

            ApiProfil apiProfil = null;
            if (!string.IsNullOrEmpty(apiprofile))
            {
                apiProfil = AuthorizationManager.GetProfile(apiprofile);
                if (apiProfil == null)
                    throw new Exception($"Unknown api profile '{apiprofile}'.");
            }

            // With no user argument, the profile's WymuszonyPracownikID is used when a profile was
            // given and that value is not null; otherwise AllarenAppContext.UserID is used. With a
            // user argument, the lookup uses that string instead.
            var xPracownik = string.IsNullOrEmpty(user) ? Data.DB.DatabaseRepository.GetUser(apiProfil?.WymuszonyPracownikID ?? AllarenAppContext.UserID) : Data.DB.DatabaseRepository.GetUser(user);
            if (xPracownik == null)
                throw new Exception($"Unknown user '{user}'.");

            // With no externalsystem argument, a profile whose TraktujJakoSystemZewnetrzny is true
            // supplies its TypAplikacji, and every other case gives Website. A given name is
            // parsed case-insensitively, so "website" matches Website, and a name that does not
            // parse also falls back to Website instead of failing.
            var xTyp = string.IsNullOrEmpty(externalsystem) ? (apiProfil?.TraktujJakoSystemZewnetrzny == true ? (Internal.Enums.TypAplikacjiMobilnej?)apiProfil.TypAplikacji : null) ?? Internal.Enums.TypAplikacjiMobilnej.Website
                                                            : Enum.TryParse<Internal.Enums.TypAplikacjiMobilnej>(externalsystem, true, out var xx) ? xx : Internal.Enums.TypAplikacjiMobilnej.Website;

            // Format "N" gives 32 hex digits with no hyphens. The same string goes to
            // CreateApiPipe and to the child as apipipe, so both sides hold the same key.
            var apikey = Guid.NewGuid().ToString("N");

            var apiargs = new ELMEVEX.Diagnostics.CommandLineArgumentCollection();
            apiargs.Add("apipipe", apikey);
            apiargs.Add("spath", ApplicationInfo.Folders.SessionSessionsB2BDirectory);

            // The server is created and enabled before the process starts, so it already exists
            // when the child comes up.
            _server = ControllerService.CreateApiPipe(apikey, xPracownik.Id, xTyp);
            _server.Enabled = true;

            // UseShellExecute must be false for EnvironmentVariables to take effect. The working
            // directory is the executable's own folder.
            var startInfo = new ProcessStartInfo(path, apiargs.GetAsCommandLine() + " " + args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                EnvironmentVariables =
                {
                    { "ASPNETCORE_URLS", urls }
                },
                WorkingDirectory = Path.GetDirectoryName(path)
            };

            _process = new Process { StartInfo = startInfo };

            if (!_process.Start())
                throw new Exception("Unable to start B2B service.");

            _childProcessKiller = new ChildProcessKiller();
            _childProcessKiller.AddProcess(_process.Handle);
        }

        public void Stop()
        {
            // Each teardown step swallows its own exceptions, so a failure here cannot stop the
            // process kill or the server shutdown that follow.
            try
            {
                _childProcessKiller?.Dispose();
            }
            catch
            {
            }
            finally
            {
                _childProcessKiller = null;
            }

            try
            {
                // Any exception from Kill is ignored; finally still disposes the process and
                // clears the field.
                _process?.Kill();
            }
            catch
            {
            }
            finally
            {
                _process?.Dispose();
                _process = null;
            }

            // The server is disabled before it is disposed, which reverses the enable done in
            // Start.
            if (_server != null)
            {
                _server.Enabled = false;
                _server.Dispose();
                _server = null;
            }
        }
    }
}
