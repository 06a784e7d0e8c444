using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace FenraNix.UI.BlazorForms.Files;

/// <summary>
/// A forward-only, read-only stream over a file of the browser's file input: each read fetches the
/// next bytes from the browser and tells the entry that data was read.
/// </summary>
internal abstract class FileListEntryStream : Stream
{
    private long _position;

    protected IJSRuntime JsRuntime { get; }
    protected ElementReference InputFileElement { get; }
    protected FileListEntryImpl File { get; }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => File.Size;
    public override long Position
    {
        get => _position;
        set => throw new NotSupportedException();
    }

    protected FileListEntryStream(IJSRuntime jsRuntime, ElementReference inputFileElement, FileListEntryImpl file)
    {
        JsRuntime = jsRuntime;
        InputFileElement = inputFileElement;
        File = file;
    }

    public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        var maxBytes = (int)Math.Min(count, Length - _position);
        if (maxBytes <= 0)
            return 0;

        var read = await CopyFileDataIntoBufferAsync(_position, buffer, offset, maxBytes, cancellationToken);
        _position += read;
        File.RaiseOnDataRead();
        return read;
    }
    public override int Read(byte[] buffer, int offset, int count)
        => throw new NotSupportedException("The browser's file data can only be read asynchronously.");

    protected abstract Task<int> CopyFileDataIntoBufferAsync(long sourceOffset, byte[] destination, int destinationOffset, int maxBytes, CancellationToken cancellationToken);

    /// <summary>
    /// The bytes [offset, offset + count) of the file, as the browser gives them.
    /// </summary>
    protected ValueTask<byte[]> ReadFileDataAsync(long offset, int count, CancellationToken cancellationToken)
        => JsRuntime.InvokeAsync<byte[]>("FenraNix.InputFile.readFileData", cancellationToken, InputFileElement, File.Id, offset, count);

    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}

/// <summary>
/// Reads over a remote (server-side) connection: the data comes in messages of at most the message
/// size, fetched ahead into a buffer of the buffer size.
/// </summary>
internal sealed class RemoteFileListEntryStream : FileListEntryStream
{
    private readonly int _maxMessageSize;
    private readonly byte[] _buffer;
    private int _bufferOffset;
    private int _bufferCount;

    public RemoteFileListEntryStream(IJSRuntime jsRuntime, ElementReference inputFileElement, FileListEntryImpl file, int maxMessageSize, int maxBufferSize)
        : base(jsRuntime, inputFileElement, file)
    {
        _maxMessageSize = maxMessageSize;
        _buffer = new byte[Math.Max(maxMessageSize, maxBufferSize)];
    }

    protected override async Task<int> CopyFileDataIntoBufferAsync(long sourceOffset, byte[] destination, int destinationOffset, int maxBytes, CancellationToken cancellationToken)
    {
        if (_bufferCount == 0)
        {
            var count = (int)Math.Min(_buffer.Length, Length - sourceOffset);
            var filled = 0;
            while (filled < count)
            {
                var chunk = await ReadFileDataAsync(sourceOffset + filled, Math.Min(_maxMessageSize, count - filled), cancellationToken);
                if (chunk == null || chunk.Length == 0)
                    break;
                Array.Copy(chunk, 0, _buffer, filled, chunk.Length);
                filled += chunk.Length;
            }

            _bufferOffset = 0;
            _bufferCount = filled;
        }

        var read = Math.Min(maxBytes, _bufferCount);
        Array.Copy(_buffer, _bufferOffset, destination, destinationOffset, read);
        _bufferOffset += read;
        _bufferCount -= read;
        return read;
    }
}

/// <summary>
/// Reads where .NET runs in the browser's own process: no message limit applies, so each read
/// takes all it asks for in one call.
/// </summary>
internal sealed class SharedMemoryFileListEntryStream : FileListEntryStream
{
    public SharedMemoryFileListEntryStream(IJSRuntime jsRuntime, ElementReference inputFileElement, FileListEntryImpl file)
        : base(jsRuntime, inputFileElement, file)
    {
    }

    public static bool IsSupported(IJSRuntime jsRuntime) => jsRuntime is IJSInProcessRuntime;

    protected override async Task<int> CopyFileDataIntoBufferAsync(long sourceOffset, byte[] destination, int destinationOffset, int maxBytes, CancellationToken cancellationToken)
    {
        var data = await ReadFileDataAsync(sourceOffset, maxBytes, cancellationToken);
        Array.Copy(data, 0, destination, destinationOffset, data.Length);
        return data.Length;
    }
}
