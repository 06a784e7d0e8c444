/*
 * Runs EngineSession against a real engine started as a child process. The session must
 * initialise, list volumes, and follow mount add and remove events. A second test covers the fault
 * path when no engine executable can be found. EngineSession is created by reflection through a
 * non-public constructor.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using Foundation.Shell.Contracts.V1.Mounts;
using Xunit;

namespace Foundation.Shell.Ui.Tests;

// Against the engine (026) as a child process sharing this LocalApplicationData.
public sealed class EngineSessionTests
{
    /// <summary>
    /// Passing true lets Activator reach the non-public parameterless constructor.
    /// </summary>
    private static EngineSession NewSession() => (EngineSession)Activator.CreateInstance(typeof(EngineSession), true)!;

    /// <summary>
    /// The libc kill call sends a signal to the child process, so this test depends on a Unix-like
    /// platform.
    /// </summary>
    [DllImport("libc")] private static extern int kill(int pid, int sig);

    [Fact]
    public async Task Session_lists_volumes_and_follows_mount_events()
    {
        var root = Sandbox.Tree();
        var psi = new ProcessStartInfo("dotnet", new[] { AppContext.BaseDirectory + "Foundation.Shell.Engine.dll" }) { RedirectStandardOutput = true };
        // HOME and the log directory both point at the sandbox, so the engine's files land there.
        psi.Environment["HOME"] = psi.Environment["FOUNDATION_SHELL_LOG_DIR"] = root;
        var engine = Process.Start(psi)!;
        Application.Current = new Application();
        var session = NewSession();
        try
        {
            // Reads the engine's standard output until a line starts with "Engine ready", waiting
            // at most 30 s for each line; a null line, meaning the output has closed, also ends
            // the loop.
            while (await engine.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)) is { } line && !line.StartsWith("Engine ready")) { }
            await session.EnsureInitializedAsync().WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(session.IsInitialized, session.Status);
            Assert.Contains(session.Volumes, v => v.Path == "/");
            Assert.Equal(session.Volumes.Count + " volumes", session.Status);

            int changes = 0;
            session.FoundationMountPathsChanged += () => changes++;
            var mnt = root + "/mnt";
            // Adds an S3 mount under the sandbox that points at a local endpoint; only the
            // returned id is used afterwards.
            var id = (await session.Transport!.RequestAsync<AddMountRequest, AddMountResponse>("mounts.add", new AddS3MountRequest(
                "Bucket", mnt, 0, false, "other", "http://127.0.0.1:9", "us-east-1", "bucket", "", "key", "secret"))).Id;
            // The session learns of mount changes through events, so the checks poll. The mnt +
            // "2" case shows that a sibling path sharing the prefix is not treated as inside the
            // mount.
            await Sandbox.Until(() => session.IsFoundationMountPath(mnt + "/a.txt"));
            Assert.False(session.IsFoundationMountPath(mnt + "2"));
            Assert.Empty(await session.GetMountQueueAsync(id.Value));
            // An unknown mount id causes an engine error, which the session turns into an empty
            // queue.
            Assert.Empty(await session.GetMountQueueAsync("no-such-mount")); // an engine error
            await session.Transport.RequestAsync<RemoveMountRequest, RemoveMountResponse>("mounts.remove", new RemoveMountRequest(id, false));
            await Sandbox.Until(() => !session.IsFoundationMountPath(mnt));
            // One change event is expected for the add and one for the remove.
            Assert.Equal(2, changes);
        }
        finally
        {
            await session.DisposeAsync();
            Application.Current = null;
            kill(engine.Id, 2); // Ctrl-C
            // Allows 20 s for the engine to exit after the signal, then kills it.
            if (!engine.WaitForExit(20_000)) engine.Kill();
        }
    }

    [Fact]
    public async Task Without_an_engine_the_session_faults_and_says_why()
    {
        var saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // XDG_DATA_HOME points at an empty sandbox so the engine executable is not found; the old
        // value is restored in finally.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Sandbox.Tree());
        try
        {
            var session = NewSession();
            await session.EnsureInitializedAsync();
            Assert.True(session.IsFaulted);
            Assert.StartsWith("Error: Foundation.Shell.Engine.exe not found", session.Status);
        }
        finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved); }
    }
}
