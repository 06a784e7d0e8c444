using System.Net.Http;

namespace Foundation.Shell.Ui;

/// <summary>Progress of <see cref="SemanticModelDownloader.DownloadDefaultsAsync"/>.</summary>
public sealed class DownloadProgress
{
    public string Status { get; init; } = string.Empty;
    public long BytesDownloaded { get; init; }
    /// <summary>0 when the server did not say how large the file is.</summary>
    public long TotalBytes { get; init; }
}

/// <summary>
/// Downloads the default semantic model (all-MiniLM-L6-v2, quantized ONNX, ~22 MB) and its
/// vocabulary from HuggingFace into <see cref="SemanticDefaults.ModelDirectory"/>. Each file is
/// written to a temporary name first, so a cancelled download never leaves a torn model behind.
/// </summary>
public static class SemanticModelDownloader
{
    private const string RepoBase = "https://huggingface.co/Xenova/all-MiniLM-L6-v2/resolve/main/";

    private static readonly (string Url, Func<string> Target, string Label)[] Files =
    {
        (RepoBase + "vocab.txt", () => SemanticDefaults.DefaultTokenizerPath, "vocabulary"),
        (RepoBase + "onnx/model_quantized.onnx", () => SemanticDefaults.DefaultModelPath, "model"),
    };

    public static async Task DownloadDefaultsAsync(IProgress<DownloadProgress>? progress, CancellationToken ct)
    {
        Directory.CreateDirectory(SemanticDefaults.ModelDirectory);
        using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        foreach (var (url, target, label) in Files)
        {
            string status = $"Downloading {label}…";
            progress?.Report(new DownloadProgress { Status = status });

            using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
            response.EnsureSuccessStatusCode();
            long total = response.Content.Headers.ContentLength ?? 0;

            string path = target();
            string tmp = path + ".download";
            await using (var source = await response.Content.ReadAsStreamAsync(ct))
            await using (var file = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, ct)) > 0)
                {
                    await file.WriteAsync(buffer.AsMemory(0, read), ct);
                    done += read;
                    progress?.Report(new DownloadProgress { Status = status, BytesDownloaded = done, TotalBytes = total });
                }
            }
            File.Move(tmp, path, overwrite: true);
        }
        progress?.Report(new DownloadProgress { Status = "Download complete." });
    }
}
