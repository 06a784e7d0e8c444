/*
 * Implements an S3 REST client. Each public operation builds its URI with BuildUri, sends through
 * SendAsync (which rebuilds, re-signs and retries each attempt), turns a non-success answer into
 * an S3Exception via EnsureSuccessAsync, and maps response headers or XML bodies into model
 * objects. All calls share the one HttpClient and the options object. GetObjectAsync hands
 * ownership of the live response to the caller. A multipart upload is a fixed sequence: initiate,
 * then numbered parts, then complete, with an abort on any failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation.S3.Auth;
using Foundation.S3.Internal;
using Foundation.S3.Models;
using Foundation.S3.SigV4;

namespace Foundation.S3;

/// <summary>
/// S3 REST client over one pooled HttpClient. Every request is SigV4-signed with the credentials of
/// <see cref="S3ClientOptions"/>; 5xx, 429 and transport failures are retried up to
/// <see cref="S3ClientOptions.MaxRetries"/> times with exponential backoff (or the server's
/// Retry-After). Error answers surface as <see cref="S3Exception"/>.
/// </summary>
public sealed class S3Client : IDisposable
{
    /// <summary>
    /// The same prefix is added to each metadata key when writing in WithBody and stripped from
    /// header names when reading in UserMetadata.
    /// </summary>
    private const string META_PREFIX = "x-amz-meta-";

    // Kept by reference: the options are read on each request, so settings changed after
    // construction (MaxRetries, thresholds) take effect.
    private readonly S3ClientOptions _options;
    private readonly HttpClient _http;

    public S3Client(S3ClientOptions options)
    {
        // Validation runs before anything is stored, so invalid options throw before an HttpClient
        // is created.
        options.Validate();
        _options = options;
        // PooledConnectionLifetime limits how long a pooled connection is reused. Timeout applies
        // to each _http.SendAsync call, so each retry attempt gets its own timeout.
        _http = new HttpClient(new SocketsHttpHandler { PooledConnectionLifetime = options.ConnectionPooledLifetime })
        {
            Timeout = options.Timeout,
        };
    }

    public void Dispose() => _http.Dispose();

    // ---- Objects ------------------------------------------------------------------------------------------------------

    /// <summary>Streams the whole object; dispose the response to release the connection.</summary>
    public Task<GetObjectResponse> GetObjectAsync(string bucket, string key, CancellationToken ct = default)
        => GetObjectAsync(bucket, key, null, null, null, null, ct);

    /// <summary>
    /// Streams the object or the inclusive byte range [rangeStart, rangeEnd] (an open end when
    /// rangeEnd is null). With <paramref name="ifMatch"/>, a changed object throws
    /// <see cref="S3PreconditionFailedException"/>; a range past the end throws an
    /// <see cref="S3Exception"/> with status 416.
    /// </summary>
    public async Task<GetObjectResponse> GetObjectAsync(string bucket, string key, long? rangeStart, long? rangeEnd,
        string? ifMatch = null, string? versionId = null, CancellationToken ct = default)
    {
        // The request is built inside a lambda because SendAsync needs a new HttpRequestMessage
        // for every attempt. ResponseHeadersRead returns as soon as the headers arrive, leaving
        // the body unread on the connection.
        var response = await SendAsync(() =>
        {
            var request = new HttpRequestMessage(HttpMethod.Get, BuildUri(bucket, key, ("versionId", versionId)));
            // A range is sent only when rangeStart is set; rangeEnd alone is ignored. For example,
            // 0 and 99 give "bytes=0-99" (100 bytes), and 100 with a null end gives "bytes=100-".
            if (rangeStart.HasValue)
                request.Headers.TryAddWithoutValidation("Range", $"bytes={rangeStart.Value}-{rangeEnd?.ToString(CultureInfo.InvariantCulture)}");
            if (ifMatch != null)
                request.Headers.TryAddWithoutValidation("If-Match", ifMatch.StartsWith('"') ? ifMatch : $"\"{ifMatch}\"");
            return request;
        }, null, ct, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

        // Until the result object is returned, this method owns the response, so every failure
        // path disposes it before rethrowing.
        try
        {
            // A 412 becomes the precondition exception only when If-Match was sent. Any other 412
            // goes through EnsureSuccessAsync as a plain S3Exception.
            if (ifMatch != null && response.StatusCode == HttpStatusCode.PreconditionFailed)
                throw new S3PreconditionFailedException(key, ifMatch);
            await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
            // Body reads from the still-open connection, which is why the response itself is
            // handed over as Owner.
            return new GetObjectResponse
            {
                Body = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false),
                ContentLength = response.Content.Headers.ContentLength,
                ContentType = response.Content.Headers.ContentType?.ToString(),
                ETag = Header(response, "ETag"),
                LastModified = response.Content.Headers.LastModified?.UtcDateTime,
                VersionId = Header(response, "x-amz-version-id"),
                ServerSideEncryption = Header(response, "x-amz-server-side-encryption"),
                UserMetadata = UserMetadata(response),
                Owner = response,
            };
        }
        catch
        {
            response.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Reads the whole object into memory. Objects over <see cref="S3ClientOptions.MaxInMemoryObjectBytes"/>
    /// throw <see cref="S3ObjectTooLargeException"/>; when the ETag is a plain MD5 and the bytes do
    /// not match it, <see cref="S3IntegrityException"/> is thrown.
    /// </summary>
    public async Task<byte[]> GetObjectBytesAsync(string bucket, string key, CancellationToken ct = default)
    {
        using var resp = await GetObjectAsync(bucket, key, ct).ConfigureAwait(false);
        long limit = _options.MaxInMemoryObjectBytes;
        // ContentLength is null when the server sends no length. Comparing null with limit is
        // false, so in that case only the read loop enforces the limit.
        if (resp.ContentLength > limit)
            throw new S3ObjectTooLargeException(key, resp.ContentLength.Value, limit);

        using var ms = new MemoryStream();
        var buffer = new byte[81920];
        int n;
        // The size is checked after each chunk, so at most limit plus one 81920-byte buffer is
        // held before the exception is thrown.
        while ((n = await resp.Body!.ReadAsync(buffer, ct).ConfigureAwait(false)) > 0)
        {
            ms.Write(buffer, 0, n);
            if (ms.Length > limit)
                throw new S3ObjectTooLargeException(key, ms.Length, limit);
        }
        var bytes = ms.ToArray();

        // Multipart ETags ("…-N") and KMS-encrypted objects carry no MD5 of the content.
        var etag = (resp.ETag ?? string.Empty).Trim('"');
        // Only a 32-character ETag with no dash is treated as a content MD5. A multipart ETag such
        // as one ending in "-3" fails the dash test.
        if (etag.Length == 32 && !etag.Contains('-') && resp.ServerSideEncryption != "aws:kms")
        {
            // The computed digest is lowercase hex and the comparison ignores case, so an
            // uppercase ETag still matches.
            var md5 = Convert.ToHexStringLower(MD5.HashData(bytes));
            if (!string.Equals(md5, etag, StringComparison.OrdinalIgnoreCase))
                throw new S3IntegrityException(key, etag, md5);
        }
        return bytes;
    }

    /// <summary>Object headers; a missing object gives <c>Exists = false</c> rather than an exception.</summary>
    public async Task<HeadObjectResponse> HeadObjectAsync(string bucket, string key, CancellationToken ct = default)
    {
        using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Head, BuildUri(bucket, key)), null, ct).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return new HeadObjectResponse { Exists = false };
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
        return new HeadObjectResponse
        {
            Exists = true,
            ContentLength = response.Content.Headers.ContentLength ?? 0,
            ContentType = response.Content.Headers.ContentType?.ToString(),
            ETag = Header(response, "ETag"),
            LastModified = response.Content.Headers.LastModified?.UtcDateTime,
            VersionId = Header(response, "x-amz-version-id"),
            ServerSideEncryption = Header(response, "x-amz-server-side-encryption"),
            UserMetadata = UserMetadata(response),
        };
    }

    /// <summary>
    /// Single PUT of the bytes. With <see cref="S3ClientOptions.VerifyUploadIntegrity"/> a Content-MD5
    /// is sent, so the server rejects a body corrupted on the way.
    /// </summary>
    public async Task<PutObjectResponse> PutObjectAsync(string bucket, string key, byte[] body, string? contentType = null,
        IDictionary<string, string>? metadata = null, CancellationToken ct = default)
    {
        // Content-MD5 is the base64 of the raw digest, not hex, so it differs in form from the
        // ETag comparison on download.
        string? md5 = _options.VerifyUploadIntegrity ? Convert.ToBase64String(MD5.HashData(body)) : null;
        using var response = await SendAsync(
            () => WithBody(new HttpRequestMessage(HttpMethod.Put, BuildUri(bucket, key)), new ByteArrayContent(body), contentType, metadata, md5),
            null, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
        return PutResponse(response);
    }

    /// <summary>
    /// PUT of a seekable stream from its current position to its end, streamed (the payload hash is
    /// taken in a first pass). Above <see cref="S3ClientOptions.MultipartThreshold"/> the stream goes
    /// up as a multipart upload of <see cref="S3ClientOptions.MultipartPartSize"/> parts.
    /// </summary>
    public async Task<PutObjectResponse> PutObjectAsync(string bucket, string key, Stream body, string? contentType = null,
        IDictionary<string, string>? userMetadata = null, CancellationToken ct = default)
    {
        long start = body.Position;
        // Only the bytes from Position to the end count. For example, a 150 MB stream at position
        // 20 MB leaves 130 MB, which exceeds a 100 MB threshold and goes multipart, starting at
        // the current position.
        if (body.Length - start > _options.MultipartThreshold)
        {
            var mp = await UploadStreamMultipartAsync(bucket, key, body, contentType, _options.MultipartPartSize, userMetadata, ct).ConfigureAwait(false);
            return new PutObjectResponse { ETag = mp.ETag, VersionId = mp.VersionId, ServerSideEncryption = mp.ServerSideEncryption };
        }

        // Hashing reads the stream, so the builder resets Position to start before each attempt.
        // This also lets a retry resend the same bytes.
        string payloadHash = SigV4Primitives.HexSha256(body);
        using var response = await SendAsync(() =>
        {
            body.Position = start;
            return WithBody(new HttpRequestMessage(HttpMethod.Put, BuildUri(bucket, key)), new StreamContent(body), contentType, userMetadata, null);
        }, payloadHash, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
        return PutResponse(response);
    }

    public async Task<DeleteObjectResponse> DeleteObjectAsync(string bucket, string key, CancellationToken ct = default)
    {
        using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Delete, BuildUri(bucket, key)), null, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
        // DeleteMarker is true only when the header reads "true", ignoring case. An absent header
        // gives false.
        return new DeleteObjectResponse
        {
            VersionId = Header(response, "x-amz-version-id"),
            DeleteMarker = string.Equals(Header(response, "x-amz-delete-marker"), "true", StringComparison.OrdinalIgnoreCase),
        };
    }

    /// <summary>Server-side copy; the destination gets the source's metadata.</summary>
    public async Task<CopyObjectResponse> CopyObjectAsync(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey,
        CancellationToken ct = default)
    {
        using var response = await SendAsync(() =>
        {
            var request = new HttpRequestMessage(HttpMethod.Put, BuildUri(destinationBucket, destinationKey));
            // The source bucket is inserted unencoded and only the source key is URI-encoded.
            request.Headers.TryAddWithoutValidation("x-amz-copy-source", "/" + sourceBucket + "/" + SigV4Primitives.UriEncode(sourceKey, false));
            return request;
        }, null, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
        // The result fields come from the XML body, while the two version ids are taken from
        // response headers.
        var result = S3XmlReaders.ParseCopyObject(await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
        result.VersionId = Header(response, "x-amz-version-id");
        result.SourceVersionId = Header(response, "x-amz-copy-source-version-id");
        return result;
    }

    /// <summary>One page of a ListObjectsV2 listing; pass NextContinuationToken back for the next.</summary>
    public async Task<ListObjectsV2Response> ListObjectsV2Async(string bucket, string? prefix = null, string? delimiter = null,
        int? maxKeys = null, string? continuationToken = null, CancellationToken cancellationToken = default)
    {
        // Arguments left null are dropped by BuildUri, so only the options actually given reach
        // the query string. list-type=2 is always sent.
        using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, BuildUri(bucket, null,
            ("list-type", "2"),
            ("prefix", prefix),
            ("delimiter", delimiter),
            ("max-keys", maxKeys?.ToString(CultureInfo.InvariantCulture)),
            ("continuation-token", continuationToken))), null, cancellationToken).ConfigureAwait(false);
        await EnsureSuccessAsync(response, cancellationToken).ConfigureAwait(false);
        return S3XmlReaders.ParseListObjectsV2(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
    }

    // ---- Multipart ----------------------------------------------------------------------------------------------------

    /// <summary>
    /// Reads <paramref name="source"/> to its end in parts of <paramref name="partSize"/> bytes
    /// (default <see cref="S3ClientOptions.MultipartPartSize"/>) and completes the upload. Any failure
    /// aborts the upload before the exception propagates; an abort that fails too leaves an orphan
    /// for a later sweep.
    /// </summary>
    public async Task<CompleteMultipartUploadResponse> UploadStreamMultipartAsync(string bucket, string key, Stream source,
        string? contentType = null, int? partSize = null, IDictionary<string, string>? metadata = null, CancellationToken ct = default)
    {
        // The part buffer is allocated once at this size and reused for every part.
        int size = partSize ?? _options.MultipartPartSize;
        InitiateMultipartUploadResponse init;
        // The initiate request goes to the "uploads" sub-resource. Content type and metadata are
        // attached here, so they apply to the final object.
        using (var response = await SendAsync(
            () => WithBody(new HttpRequestMessage(HttpMethod.Post, BuildUri(bucket, key, ("uploads", ""))), null, contentType, metadata, null),
            null, ct).ConfigureAwait(false))
        {
            await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
            init = S3XmlReaders.ParseInitiateMultipart(await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
            init.ServerSideEncryption = Header(response, "x-amz-server-side-encryption");
        }
        string uploadId = init.UploadId!;

        // Everything after a successful initiate is inside this try, so any failure after the
        // upload exists leads to an abort.
        try
        {
            var parts = new List<UploadPartResponse>();
            var buffer = new byte[size];
            while (true)
            {
                int filled = 0, n;
                // ReadAsync may return fewer bytes than requested, so the loop fills the buffer
                // until it is full or the source ends. Only the final part can be short.
                while (filled < size && (n = await source.ReadAsync(buffer.AsMemory(filled, size - filled), ct).ConfigureAwait(false)) > 0)
                    filled += n;
                // An empty source still uploads one empty part, since completion needs at least one.
                if (filled == 0 && parts.Count > 0) break;

                // Parts are numbered from 1 in upload order. For example, with 8 MiB parts a 20
                // MiB source gives parts 1, 2 and 3 of 8, 8 and 4 MiB, and the short third part
                // ends the loop.
                int partNumber = parts.Count + 1;
                string? md5 = _options.VerifyUploadIntegrity ? Convert.ToBase64String(MD5.HashData(buffer.AsSpan(0, filled))) : null;
                // The content wraps the shared buffer. The buffer is refilled only after this
                // part's SendAsync has returned, so every attempt sends the same bytes.
                using (var response = await SendAsync(
                    () => WithBody(new HttpRequestMessage(HttpMethod.Put, BuildUri(bucket, key,
                        ("partNumber", partNumber.ToString(CultureInfo.InvariantCulture)), ("uploadId", uploadId))),
                        new ByteArrayContent(buffer, 0, filled), null, null, md5),
                    null, ct).ConfigureAwait(false))
                {
                    await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
                    // The ETag of each part is kept for the completion body. A missing header is
                    // stored as an empty string.
                    parts.Add(new UploadPartResponse { PartNumber = partNumber, ETag = Header(response, "ETag") ?? string.Empty });
                }
                // A 16 MiB source with 8 MiB parts fills both parts completely. The next pass
                // reads 0 bytes with parts already present and breaks, so no empty third part is
                // sent.
                if (filled < size) break;
            }

            string body = S3XmlReaders.BuildCompleteMultipartBody(parts);
            using var complete = await SendAsync(
                () => WithBody(new HttpRequestMessage(HttpMethod.Post, BuildUri(bucket, key, ("uploadId", uploadId))),
                    new StringContent(body, Encoding.UTF8), "application/xml", null, null),
                null, ct).ConfigureAwait(false);
            await EnsureSuccessAsync(complete, ct).ConfigureAwait(false);
            var result = S3XmlReaders.ParseCompleteMultipart(await complete.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
            result.VersionId = Header(complete, "x-amz-version-id");
            result.ServerSideEncryption = Header(complete, "x-amz-server-side-encryption");
            return result;
        }
        catch
        {
            // The abort uses CancellationToken.None so that it still runs when ct caused the
            // failure. The original exception is then rethrown, not the abort's.
            try { await AbortMultipartUploadAsync(bucket, key, uploadId, CancellationToken.None).ConfigureAwait(false); }
            catch { /* left for the orphan sweep */ }
            throw;
        }
    }

    /// <summary>One page of the bucket's unfinished multipart uploads; pass both Next markers back for the next.</summary>
    public async Task<ListMultipartUploadsResponse> ListMultipartUploadsAsync(string bucket, string? prefix = null, string? keyMarker = null,
        string? uploadIdMarker = null, CancellationToken cancellationToken = default)
    {
        // The "uploads" sub-resource is kept even with an empty value. Null markers are omitted,
        // which asks for the first page.
        using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, BuildUri(bucket, null,
            ("uploads", ""),
            ("prefix", prefix),
            ("key-marker", keyMarker),
            ("upload-id-marker", uploadIdMarker))), null, cancellationToken).ConfigureAwait(false);
        await EnsureSuccessAsync(response, cancellationToken).ConfigureAwait(false);
        return S3XmlReaders.ParseListMultipartUploads(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
    }

    public async Task AbortMultipartUploadAsync(string bucket, string key, string uploadId, CancellationToken ct = default)
    {
        using var response = await SendAsync(
            () => new HttpRequestMessage(HttpMethod.Delete, BuildUri(bucket, key, ("uploadId", uploadId))), null, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(response, ct).ConfigureAwait(false);
    }

    // ---- Transport ----------------------------------------------------------------------------------------------------

    /// <summary>
    /// Path style "{endpoint}/{bucket}/{key}", else virtual-hosted "{bucket}.{host}/{key}". Query
    /// parameters with a null or empty value are left out, except an empty value that names a
    /// sub-resource ("uploads", given as "").
    /// </summary>
    private Uri BuildUri(string bucket, string? key, params (string Name, string? Value)[] query)
    {
        // The endpoint is parsed on every call, so a changed Endpoint option takes effect on the
        // next request.
        var endpoint = new Uri(_options.Endpoint);
        string authority = endpoint.IsDefaultPort ? endpoint.Host : $"{endpoint.Host}:{endpoint.Port}";
        // Any path on the endpoint is kept as a prefix. For example, an endpoint ending in "/s3/"
        // contributes "/s3".
        string basePath = endpoint.AbsolutePath.TrimEnd('/');
        string path;
        if (_options.ForcePathStyle)
        {
            path = basePath + "/" + SigV4Primitives.UriEncode(bucket, true) + "/";
        }
        else
        {
            authority = bucket + "." + authority;
            path = basePath + "/";
        }
        // With a null key the path ends at the bucket with a trailing slash, which is the form
        // bucket-level calls use.
        if (key != null) path += SigV4Primitives.UriEncode(key, false);

        // Parameters keep the order given. For example, ("uploads","") becomes "uploads",
        // ("max-keys","5") becomes "max-keys=5", and a null or empty prefix is dropped.
        var parts = query
            .Where(q => q.Value != null && (q.Value.Length > 0 || q.Name == "uploads"))
            .Select(q => q.Value!.Length == 0 ? q.Name : q.Name + "=" + SigV4Primitives.UriEncode(q.Value, true));
        string qs = string.Join("&", parts);
        return new Uri($"{endpoint.Scheme}://{authority}{path}{(qs.Length > 0 ? "?" + qs : "")}");
    }

    private static HttpRequestMessage WithBody(HttpRequestMessage request, HttpContent? content, string? contentType,
        IDictionary<string, string>? metadata, string? contentMd5)
    {
        request.Content = content;
        if (content != null)
        {
            // A null contentType clears the header. A malformed one makes
            // MediaTypeHeaderValue.Parse throw inside the builder, and that exception is not
            // retried.
            content.Headers.ContentType = contentType != null ? MediaTypeHeaderValue.Parse(contentType) : null;
            if (contentMd5 != null) content.Headers.TryAddWithoutValidation("Content-MD5", contentMd5);
        }
        else if (contentType != null)
        {
            // A body-less request (multipart initiate) carries the type for the final object as a header.
            request.Content = new ByteArrayContent(Array.Empty<byte>());
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        }
        // Metadata is added to the request headers rather than the content headers, so it is sent
        // even when there is no body.
        if (metadata != null)
            foreach (var kv in metadata)
                request.Headers.TryAddWithoutValidation(META_PREFIX + kv.Key, kv.Value);
        return request;
    }

    /// <summary>
    /// Builds, signs and sends a fresh request per attempt. Transport failures, timeouts, 5xx and 429
    /// are retried while attempts remain; any other answer, success or not, is returned as is.
    /// </summary>
    private async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> build, string? payloadHash, CancellationToken ct,
        HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead)
    {
        // attempt starts at 0, so a MaxRetries of 3 allows up to four sends.
        for (int attempt = 0; ; attempt++)
        {
            HttpResponseMessage response;
            try
            {
                var request = build();
                // Each attempt is signed with the current time, so a retry carries a fresh
                // signature timestamp.
                await SigV4Signer.SignAsync(request, _options.AccessKeyId, _options.SecretAccessKey, _options.Region, _options.Service,
                    DateTime.UtcNow, payloadHash!).ConfigureAwait(false);
                response = await _http.SendAsync(request, completion, ct).ConfigureAwait(false);
            }
            catch (Exception ex) when ((ex is HttpRequestException || (ex is TaskCanceledException && !ct.IsCancellationRequested))
                                       && attempt < _options.MaxRetries)
            {
                // A TaskCanceledException while ct is not cancelled is the HttpClient timeout and
                // is retried. A cancellation from the caller propagates, and the delay itself also
                // honours ct.
                await Task.Delay(Backoff(attempt, null), ct).ConfigureAwait(false);
                continue;
            }

            int status = (int)response.StatusCode;
            // For example, a 503 with retries left is disposed and retried. On the last attempt
            // the 503 is returned, and the caller's EnsureSuccessAsync throws.
            if ((status >= 500 || status == 429) && attempt < _options.MaxRetries)
            {
                // Retry-After is read before the response is disposed, because disposing releases
                // the headers' owner.
                var retryAfter = RetryAfter(response);
                response.Dispose();
                await Task.Delay(Backoff(attempt, retryAfter), ct).ConfigureAwait(false);
                continue;
            }
            return response;
        }
    }

    private TimeSpan Backoff(int attempt, TimeSpan? retryAfter)
        => retryAfter ?? TimeSpan.FromTicks(_options.RetryBaseDelay.Ticks << Math.Min(attempt, 16));

    private static TimeSpan? RetryAfter(HttpResponseMessage response)
    {
        var header = response.Headers.RetryAfter;
        if (header?.Delta is { } delta) return delta;
        // The date form is converted to a span relative to the current UTC time.
        if (header?.Date is { } date) return date - DateTimeOffset.UtcNow;
        return null;
    }

    private static async Task EnsureSuccessAsync(HttpResponseMessage response, CancellationToken ct)
    {
        if (response.IsSuccessStatusCode) return;
        // The error body is read and parsed for the S3 code and message. Any Retry-After is passed
        // into the exception, and the response is left for the caller's using to dispose.
        string body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        var (code, message) = S3XmlReaders.ParseError(body);
        throw new S3Exception(response.StatusCode, code, message, body, RetryAfter(response));
    }

    private static PutObjectResponse PutResponse(HttpResponseMessage response) => new()
    {
        ETag = Header(response, "ETag"),
        VersionId = Header(response, "x-amz-version-id"),
        ServerSideEncryption = Header(response, "x-amz-server-side-encryption"),
    };

    private static string? Header(HttpResponseMessage response, string name)
    {
        // Response headers are checked first, then content headers, and only the first value is
        // returned.
        if (response.Headers.TryGetValues(name, out var values) || response.Content.Headers.TryGetValues(name, out values))
            return values.FirstOrDefault();
        return null;
    }

    private static IReadOnlyDictionary<string, string> UserMetadata(HttpResponseMessage response)
    {
        var metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Only response headers are scanned. The prefix is stripped from each key, keys are
        // compared without case, and repeated values are joined with commas.
        foreach (var header in response.Headers)
            if (header.Key.StartsWith(META_PREFIX, StringComparison.OrdinalIgnoreCase))
                metadata[header.Key.Substring(META_PREFIX.Length)] = string.Join(",", header.Value);
        return metadata;
    }
}
