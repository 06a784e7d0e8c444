/*
 * Declares sequential-layout structs and constants that mirror Cloud Files native types, so
 * managed code can read callback payloads from native memory and build transfer descriptions for
 * the CldApi imports. Field order and widths must match the native definitions, because
 * LayoutKind.Sequential lays fields out in declared order.
 */
using System.Runtime.InteropServices;

namespace Foundation.S3.Drive.CloudFiles.Interop;

/// <summary>
/// Wraps a single 64-bit value in QuadPart, giving the same 8-byte layout as the native type.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct LARGE_INTEGER { public long QuadPart; }

[StructLayout(LayoutKind.Sequential)]
internal struct FILE_BASIC_INFO
{
    /// <summary>
    /// As in Win32 FILE_BASIC_INFO, these times are 100-nanosecond ticks since 1601 UTC.
    /// </summary>
    public long CreationTime;
    public long LastAccessTime;
    public long LastWriteTime;
    public long ChangeTime;
    public uint FileAttributes;
}

[StructLayout(LayoutKind.Sequential)]
internal struct TRANSFER_DATA_OP
{
    public CF_OPERATION_TRANSFER_DATA_FLAGS Flags;
    public int CompletionStatus;
    /// <summary>
    /// Buffer is a raw native pointer, so this struct's size differs between 32-bit and 64-bit
    /// processes.
    /// </summary>
    public nint Buffer;
    public long Offset;
    public long Length;
}

[StructLayout(LayoutKind.Sequential)]
internal struct TRANSFER_PLACEHOLDERS_OP
{
    public CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS Flags;
    public int CompletionStatus;
    public long PlaceholderTotalCount;
    public nint PlaceholderArray;
    /// <summary>
    /// PlaceholderCount gives the number of entries starting at the PlaceholderArray pointer.
    /// </summary>
    public uint PlaceholderCount;
    public uint EntriesProcessed;
}

// ===========================================================================
// Callback payload structures
// ===========================================================================

/// <summary>
/// Payload for <see cref="CF_CALLBACK_TYPE.FETCH_DATA"/>.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FETCH_DATA_PARAMS
{
    public uint Flags;
    public long RequiredFileOffset;
    public long RequiredLength;
    public long OptionalFileOffset;
    public long OptionalLength;
    public long LastDehydrationTime;
    public uint LastDehydrationReason;
}

[StructLayout(LayoutKind.Sequential)]
internal struct FETCH_PLACEHOLDERS_PARAMS
{
    public uint Flags;
    public nint Pattern;
}

[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_RENAME_PARAMS
{
    public uint Flags;
    /// <summary>
    /// Because TargetPath is a plain nint, the UTF-16 path must be read explicitly, for example
    /// with Marshal.PtrToStringUni.
    /// </summary>
    public nint TargetPath; // PCUWSTR
}

[StructLayout(LayoutKind.Sequential)]
internal struct OPEN_COMPLETION_PARAMS
{
    public uint Flags;
}

[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_DELETE_PARAMS
{
    public uint Flags;
}

[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_DEHYDRATE_PARAMS
{
    public uint Flags;
    public uint Reason;
}

// ===========================================================================
// Constants
// ===========================================================================

internal static class NtStatus
{
    /// <summary>
    /// The unchecked casts store NTSTATUS bit patterns at or above 0x80000000 as negative ints, so
    /// they fit the int CompletionStatus fields.
    /// </summary>
    public const int SUCCESS = unchecked((int)0x00000000);
    public const int UNSUCCESSFUL = unchecked((int)0xC0000001);
    public const int NETWORK_UNREACHABLE = unchecked((int)0xC000023C);
    public const int CLOUD_FILE_REQUEST_CANCELED = unchecked((int)0xC000CF1B);
    public const int ACCESS_DENIED = unchecked((int)0xC0000022);
}

internal static class FileAttribute
{
    // Mirrors the Win32 FILE_ATTRIBUTE_* constants.
    public const uint READONLY = 0x00000001;
    /// <summary>
    /// These flags combine with bitwise OR; for example, READONLY | ARCHIVE is 0x21, and (attrs
    /// &amp; DIRECTORY) != 0 tests for a directory.
    /// </summary>
    public const uint DIRECTORY = 0x00000010;
    public const uint ARCHIVE = 0x00000020;
    public const uint NORMAL = 0x00000080;
}
