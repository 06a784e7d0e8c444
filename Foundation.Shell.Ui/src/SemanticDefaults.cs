namespace Foundation.Shell.Ui;

/// <summary>
/// Where the bundled semantic-search model (all-MiniLM-L6-v2, quantized ONNX, with its WordPiece
/// vocab.txt) lives once downloaded, and how a configured path falls back to it.
/// </summary>
public static class SemanticDefaults
{
    public const string ModelName = "all-MiniLM-L6-v2";

    public static string ModelDirectory => Path.Combine(AppPaths.LocalAppDataRoot, "models", ModelName);

    public static string DefaultModelPath => Path.Combine(ModelDirectory, "model_quantized.onnx");

    public static string DefaultTokenizerPath => Path.Combine(ModelDirectory, "vocab.txt");

    public static bool DefaultModelDownloaded() => File.Exists(DefaultModelPath) && File.Exists(DefaultTokenizerPath);

    /// <summary>The configured model when it is set, else the downloaded default (which may not exist).</summary>
    public static string ResolveModelPath(string? configured) =>
        string.IsNullOrWhiteSpace(configured) ? DefaultModelPath : configured.Trim();

    /// <summary>The configured vocabulary when set; else the default one when it is on disk; else empty.</summary>
    public static string ResolveTokenizerPath(string? configured)
    {
        if (!string.IsNullOrWhiteSpace(configured)) return configured.Trim();
        return File.Exists(DefaultTokenizerPath) ? DefaultTokenizerPath : string.Empty;
    }
}
