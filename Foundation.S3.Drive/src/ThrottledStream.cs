namespace Foundation.S3.Drive;

/// <summary>
/// Read-only wrapper that caps how fast bytes can be read from <paramref name="inner"/>: after each
/// read it waits until the bytes read so far fit the rate measured from the first read. Used by the
/// chunk caches (download cap) and the write-back queue (upload cap).
/// </summary>
internal sealed class ThrottledStream(Stream inner, long bytesPerSecond, bool leaveOpen) : Stream
{
    private readonly System.Diagnostics.Stopwatch _clock = new();
    private long _bytesRead;

    public override bool CanRead => inner.CanRead;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => inner.Length;
    public override long Position { get => inner.Position; set => throw new NotSupportedException(); }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int n = inner.Read(buffer, offset, Slice(count));
        var wait = Account(n);
        if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        return n;
    }

    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        => ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        int n = await inner.ReadAsync(buffer[..Slice(buffer.Length)], cancellationToken).ConfigureAwait(false);
        var wait = Account(n);
        if (wait > TimeSpan.Zero) await Task.Delay(wait, cancellationToken).ConfigureAwait(false);
        return n;
    }

    // One read never asks for more than a second's worth of bytes, so the pacing stays smooth.
    private int Slice(int count) => (int)Math.Min(count, bytesPerSecond);

    private TimeSpan Account(int n)
    {
        if (!_clock.IsRunning) _clock.Start();
        _bytesRead += n;
        var due = TimeSpan.FromSeconds((double)_bytesRead / bytesPerSecond);
        return due - _clock.Elapsed;
    }

    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing && !leaveOpen) inner.Dispose();
        base.Dispose(disposing);
    }
}
