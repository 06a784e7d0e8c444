using System.Buffers.Binary;
using System.Text.Json;

namespace Foundation.Shell.Transport;

/// <summary>
/// Wraps a <see cref="Stream"/> and provides atomic length-prefixed framing.
/// Write frames are serialized through a lock — safe to call from any thread.
/// Read frames are not thread safe; the transport owns a single read loop.
/// </summary>
public sealed class FrameStream : IDisposable
{
    public const int MaxFrameSize = 64 * 1024 * 1024; // 64 MB

    private readonly Stream _stream;
    private readonly bool _ownsStream;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    public FrameStream(Stream stream, bool ownsStream = true)
    {
        _stream     = stream ?? throw new ArgumentNullException(nameof(stream));
        _ownsStream = ownsStream;
    }

    /// <summary>Reads one complete frame. Returns the raw body bytes.</summary>
    public async Task<byte[]> ReadFrameAsync(CancellationToken ct)
    {
        var lenBuf = await ReadExactAsync(4, ct).ConfigureAwait(false);
        // Length prefix is 4 bytes, unsigned and big-endian; e.g. 00 00 01 00 means a 256-byte
        // body.
        var len    = BinaryPrimitives.ReadUInt32BigEndian(lenBuf);
        // A zero-length frame is valid and yields an empty body without reading further.
        if (len == 0) return [];
        // Checked before allocating, so a corrupt or hostile prefix cannot force a 4 GB buffer;
        // also keeps the int cast below non-negative.
        if (len > MaxFrameSize)
            throw new TransportException("frameTooLarge",
                $"Frame length {len} exceeds maximum {MaxFrameSize}");
        return await ReadExactAsync((int)len, ct).ConfigureAwait(false);
    }

    /// <summary>Serializes <paramref name="payload"/> to JSON and writes one frame.</summary>
    public async Task WriteFrameAsync<T>(T payload, CancellationToken ct)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(payload, WireJson.Default);
        // Sender enforces the same limit as the reader, so an oversized frame fails here rather
        // than being rejected by the peer.
        if (bytes.Length > MaxFrameSize)
            throw new TransportException("frameTooLarge",
                $"Serialized payload {bytes.Length} exceeds maximum {MaxFrameSize}");

        // Serialization happens outside the lock; only header, body and flush are held together so
        // frames from different threads never interleave. Once the lock is held the frame is written
        // whole: a cancel between header and body would leave the stream torn.
        await _writeLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var header = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(header, (uint)bytes.Length);
            await _stream.WriteAsync(header, CancellationToken.None).ConfigureAwait(false);
            await _stream.WriteAsync(bytes, CancellationToken.None).ConfigureAwait(false);
            await _stream.FlushAsync(CancellationToken.None).ConfigureAwait(false);
        }
        finally { _writeLock.Release(); }
    }

    private async Task<byte[]> ReadExactAsync(int count, CancellationToken ct)
    {
        var buffer = new byte[count];
        var read   = 0;
        while (read < count)
        {
            var n = await _stream.ReadAsync(buffer.AsMemory(read, count - read), ct)
                                   .ConfigureAwait(false);
            // A zero-byte read means end of stream; a partial frame is reported as a closed
            // connection.
            if (n == 0)
                throw new TransportException("connectionClosed",
                    $"Stream ended after {read} of {count} expected bytes");
            read += n;
        }
        return buffer;
    }

    public void Dispose()
    {
        if (_ownsStream)
            try { _stream.Dispose(); } catch { /* already closed */ }
        // Disposing while a write waits on the lock makes that write fail.
        _writeLock.Dispose();
    }
}
