using System.Security.Cryptography;
using Environment = System.Environment;

namespace Foundation.Shell.Transport;

/// <summary>
/// Constants and helpers shared by engine host, client, and installer
/// for locating the named pipe and managing the per-session auth token.
/// </summary>
public static class EngineDiscovery
{
    /// <summary>Named pipe name used by the engine. Stable across versions.</summary>
    public const string DefaultPipeName = "Foundation.Shell.Engine.v1";

    /// <summary>Directory under LocalAppData where session token is stored.</summary>
    /// <remarks>
    /// DoNotVerify: where the folder does not exist yet (a fresh Linux account has no
    /// ~/.local/share) the plain lookup returns "" and the token would land relative to the
    /// current directory, different for engine and client.
    /// </remarks>
    public static string TokenDirectory =>
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify),
            "Foundation.Shell");

    public static string TokenFilePath => Path.Combine(TokenDirectory, "engine-session.tok");

    /// <summary>
    /// Generates a fresh 256-bit token, writes it to the token file, and returns it (Base64).
    /// Called by the engine host on startup.
    /// </summary>
    public static string GenerateAndStoreToken()
    {
        // 32 random bytes encode to a 44-character Base64 string.
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        Directory.CreateDirectory(TokenDirectory);
        // Overwrites any token left by an earlier session, so clients always read the one from the
        // current start.
        File.WriteAllText(TokenFilePath, token);
        return token;
    }

    /// <summary>
    /// Reads the session token written by the engine host.
    /// Called by clients before connecting.
    /// </summary>
    public static string ReadStoredToken()
    {
        // Throws rather than returning empty so a client does not connect with no token while the
        // engine is down.
        if (!File.Exists(TokenFilePath))
            throw new FileNotFoundException(
                $"Engine session token not found at '{TokenFilePath}'. Is the engine running?",
                TokenFilePath);
        // Trim tolerates surrounding whitespace or a trailing newline left by editing the file by
        // hand.
        return File.ReadAllText(TokenFilePath).Trim();
    }

    /// <summary>Deletes the session token file. Called by the engine host on clean shutdown.</summary>
    public static void DeleteStoredToken()
    {
        // Shutdown must not fail because the file is already gone or locked.
        try { if (File.Exists(TokenFilePath)) File.Delete(TokenFilePath); }
        catch { /* best effort */ }
    }
}
