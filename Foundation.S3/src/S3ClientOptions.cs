/*
 * Holds client settings and the exception raised when an expected ETag precondition fails.
 * Validate checks only the four required strings, not the numeric settings.
 */
using System;

namespace Foundation.S3;

/// <summary>
/// The message carries both the key and the expected ETag.
/// </summary>
public sealed class S3PreconditionFailedException : Exception
{
    public string Key { get; }
    public string ExpectedEtag { get; }
    public S3PreconditionFailedException(string key, string expectedEtag)
        : base($"Precondition failed for '{key}'. Expected ETag '{expectedEtag}'.")
    {
        Key = key;
        ExpectedEtag = expectedEtag;
    }
}

public class S3ClientOptions
{
    public string Endpoint { get; set; } = null!;
    public string AccessKeyId { get; set; } = null!;
    public string SecretAccessKey { get; set; } = null!;
    public string Region { get; set; } = "us-east-1";
    public string Service { get; set; } = "s3";
    public bool ForcePathStyle { get; set; } = true;
    public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(5);
    public TimeSpan ConnectionPooledLifetime { get; set; } = TimeSpan.FromMinutes(5);
    /// <summary>
    /// 512L * 1024 * 1024 is 536,870,912 bytes. The L suffix keeps the multiplication in long.
    /// </summary>
    public long MaxInMemoryObjectBytes { get; set; } = 512L * 1024 * 1024;
    public long MultipartThreshold { get; set; } = 16L * 1024 * 1024;
    /// <summary>
    /// 16 * 1024 * 1024 is 16,777,216, which fits in an int.
    /// </summary>
    public int MultipartPartSize { get; set; } = 16 * 1024 * 1024;
    public bool VerifyUploadIntegrity { get; set; } = true;
    public int MaxRetries { get; set; } = 3;
    public TimeSpan RetryBaseDelay { get; set; } = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// Throws InvalidOperationException for the first missing value, checking Endpoint,
    /// AccessKeyId, SecretAccessKey and Region in that order. Null, empty and whitespace-only
    /// values all count as missing.
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(Endpoint))
            throw new InvalidOperationException("S3ClientOptions.Endpoint is required.");
        if (string.IsNullOrWhiteSpace(AccessKeyId))
            throw new InvalidOperationException("S3ClientOptions.AccessKeyId is required.");
        if (string.IsNullOrWhiteSpace(SecretAccessKey))
            throw new InvalidOperationException("S3ClientOptions.SecretAccessKey is required.");
        if (string.IsNullOrWhiteSpace(Region))
            throw new InvalidOperationException("S3ClientOptions.Region is required.");
    }
}
