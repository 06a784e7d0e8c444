using Microsoft.Extensions.DependencyInjection;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using Microsoft.ML.Tokenizers;

namespace Foundation.AI.Embed;

/// <summary>Turns text into an embedding vector.</summary>
public interface IEmbeddingProvider
{
    /// <summary>The L2-normalised embedding of <paramref name="text"/>, or null when no model is available.</summary>
    Task<float[]?> EmbedAsync(string text, CancellationToken ct = default);
}

public sealed class OnnxEmbeddingConfig
{
    /// <summary>Sentence-embedding model (.onnx) of the BERT family.</summary>
    public string ModelPath { get; set; } = string.Empty;

    /// <summary>WordPiece vocabulary (vocab.txt); null takes vocab.txt next to the model.</summary>
    public string? TokenizerPath { get; set; }
}

/// <summary>
/// Embeds with a BERT-style ONNX model: WordPiece ids in, last hidden state mean-pooled over the
/// attention mask (or a pooled 2-D output taken as is), then L2-normalised. The model loads on
/// first use; when the model file is missing every call returns null.
/// </summary>
public sealed class OnnxEmbeddingProvider : IEmbeddingProvider, IDisposable
{
    private const int MaxTokens = 512;

    private readonly Lazy<(InferenceSession Session, BertTokenizer Tokenizer)?> _model;

    public OnnxEmbeddingProvider(OnnxEmbeddingConfig config)
    {
        _model = new Lazy<(InferenceSession, BertTokenizer)?>(() =>
        {
            if (string.IsNullOrEmpty(config.ModelPath) || !File.Exists(config.ModelPath)) return null;
            var vocab = config.TokenizerPath
                        ?? Path.Combine(Path.GetDirectoryName(config.ModelPath) ?? ".", "vocab.txt");
            return (new InferenceSession(config.ModelPath), BertTokenizer.Create(vocab));
        });
    }

    public Task<float[]?> EmbedAsync(string text, CancellationToken ct = default)
    {
        if (_model.Value is not var (session, tokenizer)) return Task.FromResult<float[]?>(null);
        ct.ThrowIfCancellationRequested();

        var ids = tokenizer.EncodeToIds(text).ToList();
        if (ids.Count > MaxTokens)
        {
            ids = ids.Take(MaxTokens - 1).ToList();
            ids.Add(tokenizer.SeparatorTokenId);
        }
        var n = ids.Count;
        var inputs = new List<NamedOnnxValue>();
        foreach (var name in session.InputMetadata.Keys)
        {
            var tensor = new DenseTensor<long>(new[] { 1, n });
            for (var i = 0; i < n; i++)
            {
                tensor[0, i] = name switch
                {
                    "input_ids" => ids[i],
                    "attention_mask" => 1,
                    _ => 0, // token_type_ids: one segment
                };
            }
            inputs.Add(NamedOnnxValue.CreateFromTensor(name, tensor));
        }

        using var outputs = session.Run(inputs);
        var output = outputs.First().AsTensor<float>();
        var dims = output.Dimensions;
        var vector = new float[dims[^1]];
        if (dims.Length == 3)
        {
            for (var t = 0; t < dims[1]; t++)
                for (var d = 0; d < vector.Length; d++) vector[d] += output[0, t, d] / dims[1];
        }
        else
        {
            for (var d = 0; d < vector.Length; d++) vector[d] = output[0, d];
        }

        var norm = Math.Sqrt(vector.Sum(v => (double)v * v));
        if (norm > 0) for (var d = 0; d < vector.Length; d++) vector[d] = (float)(vector[d] / norm);
        return Task.FromResult<float[]?>(vector);
    }

    public void Dispose()
    {
        if (_model.IsValueCreated && _model.Value is var (session, _)) session.Dispose();
    }
}

public static class OnnxEmbeddingServiceExtensions
{
    public static IServiceCollection AddOnnxEmbedding(this IServiceCollection services, Action<OnnxEmbeddingConfig> configure)
    {
        var config = new OnnxEmbeddingConfig();
        configure(config);
        services.AddSingleton<IEmbeddingProvider>(_ => new OnnxEmbeddingProvider(config));
        return services;
    }
}
