/*
 * Serves line-based JSON requests over a named pipe on background tasks, passing each request's
 * URL and arguments to the handler given at construction. Setting Enabled starts a listen loop
 * that creates a pipe instance, waits for a client, hands the connection to its own serve task and
 * loops for the next client. One CancellationTokenSource per enabled period is shared by the loop
 * and every connection it accepted, and cancelling it disposes their pipes. Handler failures
 * become error answers, so a bad request does not close the connection.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zalledor.Pipes
{
    /// <summary>
    /// A named pipe that answers requests while enabled: each request is one JSON line
    /// {"url": ..., "args": [...]}, each answer one JSON line {"result": ...} or {"error": ...}.
    /// </summary>
    public sealed class NamedPipeServer : IDisposable
    {
        private readonly Func<string, JArray, object> _handler;
        /// <summary>
        /// Non-null exactly while enabled; Enabled reads its state from this, and each enable
        /// creates a fresh source.
        /// </summary>
        private CancellationTokenSource _cancellation;

        public string PipeName { get; }
        /// <summary>
        /// The employee and application type the pipe's client acts as, when the pipe was made
        /// for one.
        /// </summary>
        public int? UserId { get; set; }
        public Internal.Enums.TypAplikacjiMobilnej? ApplicationType { get; set; }

        public NamedPipeServer(string pipeName, Func<string, JArray, object> handler)
        {
            PipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>
        /// Listening starts when set and stops (open connections are closed) when cleared.
        /// </summary>
        public bool Enabled
        {
            get => _cancellation != null;
            set
            {
                if (value == Enabled)
                    return;
                if (value)
                {
                    _cancellation = new CancellationTokenSource();
                    // The token is captured before Task.Run, so a later disable and enable
                    // replaces the field without touching the previous loop.
                    var token = _cancellation.Token;
                    Task.Run(() => ListenAsync(token));
                }
                else
                {
                    // Cancelling disposes the waiting pipe and every served pipe through their
                    // token registrations.
                    _cancellation.Cancel();
                    _cancellation = null;
                }
            }
        }

        private async Task ListenAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // MaxAllowedServerInstances lets a new instance wait under the same name while
                // earlier connections are still being served.
                var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    // Disposing the waiting pipe ends the wait where the token alone does not.
                    using (token.Register(pipe.Dispose))
                        await pipe.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch
                {
                    // Cancellation makes the wait throw; any exception here ends the loop, and the
                    // unconnected instance is disposed.
                    pipe.Dispose();
                    return;
                }
                // Not awaited, so the loop returns at once to wait for the next client.
                var _ = Task.Run(() => Serve(pipe, token));
            }
        }

        private void Serve(NamedPipeServerStream pipe, CancellationToken token)
        {
            using (pipe)
            using (token.Register(pipe.Dispose))
            using (var reader = new StreamReader(pipe, new UTF8Encoding(false)))
            using (var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true })
            {
                try
                {
                    string line;
                    // One answer per request line, flushed at once by AutoFlush; ReadLine returns
                    // null when the client closes its end.
                    while (!token.IsCancellationRequested && (line = reader.ReadLine()) != null)
                        writer.WriteLine(Answer(line));
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private string Answer(string line)
        {
            try
            {
                var request = JObject.Parse(line);
                // A missing or non-array "args" becomes an empty array; e.g.
                // {"url":"/Media/Zalaczniki/Usun","args":[5]} passes that URL and [5].
                var result = _handler((string)request["url"], request["args"] as JArray ?? new JArray());
                return JsonConvert.SerializeObject(new { result });
            }
            catch (Exception ex)
            {
                // Any exception, malformed JSON included, is answered on the same connection with
                // its message.
                return JsonConvert.SerializeObject(new { error = ex.Message });
            }
        }

        /// <summary>
        /// Disposing only disables: the loop stops and open connections close through cancellation.
        /// </summary>
        public void Dispose() => Enabled = false;
    }
}
