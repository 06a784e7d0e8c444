/*
 * Launches a separate server process for the KSeF tests, waits until it reports it is listening,
 * and registers its address and public key as the Test environment's configuration. The
 * constructor reads the process's standard output line by line: a "PublicKey: " line gives the
 * key, and the "Listening on" line ends startup. Dispose kills the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Allaren.KSeF.Library;

namespace Allaren.KSeF.Tests
{
    /// <summary>
    /// Starts the KSeF stand-in (stubs/KSeFServer) on a free loopback port and points the Test
    /// environment at it through KSeFProvider.SetConfigurationData.
    /// </summary>
    public sealed class KSeFServerFixture : IDisposable
    {
        public const string Seller = "1111111111", Buyer = "9999999999", NoRead = "2222222222", Token = "api-token";
        public const int ChallengeLimit = 30;
        private readonly Process _server;

        public string BaseAddress { get; }

        public KSeFServerFixture()
        {
            // Single throws unless exactly one assembly metadata entry has the key "KSeFServer";
            // its value is the path of the server dll run with dotnet.
            var dll = typeof(KSeFServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "KSeFServer").Value;
            int port = FreePort();
            BaseAddress = "http://127.0.0.1:" + port;
            // Each --token pairs a NIP with the API token. The NoRead entry carries an extra
            // ":write" field, and the tests expect listing invoices to be refused for that NIP.
            _server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{dll}\" --port {port} --token {Seller}:{Token} --token {Buyer}:{Token} --token {NoRead}:{Token}:write --challenge-limit {ChallengeLimit}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string publicKey = null, line;
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening on"))
            {
                if (line.StartsWith("PublicKey: "))
                    publicKey = line.Substring("PublicKey: ".Length);
            }
            // A null line means the output ended before "Listening on" appeared. A null key means
            // the key line never came before it.
            if (line == null || publicKey == null)
                throw new InvalidOperationException("KSeF stand-in did not start: " + dll);
            KSeFProvider.SetConfigurationData(KSeFInterfaceEnvironmentType.Test, new Configuration(BaseAddress, publicKey));
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // the server process can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!_server.HasExited)
                _server.Kill();
            _server.Dispose();
        }

        /// <summary>
        /// Feeds the provider the server's address and the public key that was read from its
        /// output.
        /// </summary>
        public class Configuration : KSeFConfigurationDataBase
        {
            private readonly string _baseAddress, _publicKey;

            public Configuration(string baseAddress, string publicKey)
            {
                _baseAddress = baseAddress;
                _publicKey = publicKey;
            }

            public override string PublicKey => _publicKey;
            public override string UrlBaseAddress => _baseAddress;
        }
    }
}
