using System.Runtime.InteropServices;

// Hand-authored marshaling structures for the Cloud Files API ("CFAPI").
// Verified against the public Win32 reference at
// https://learn.microsoft.com/en-us/windows/win32/api/_cfapi/.
//
// Every struct here is blittable: only fixed-width integer fields, enums,
// pointers (HFILE / HANDLE are pointer-sized), and explicitly-sequenced
// layouts. Callback delegates are `[UnmanagedFunctionPointer]`-attributed
// with the platform default calling convention.

namespace Foundation.S3.Drive.CloudFiles.Interop;

/* ------------------------------------------------------------------ */
/*  Core callback registration.                                        */
/* ------------------------------------------------------------------ */

[StructLayout(LayoutKind.Sequential)]
internal struct CF_CALLBACK_REGISTRATION
{
    /// <summary>
    /// Selects which CF_CALLBACK_TYPE the Callback pointer handles. The API expects the
    /// registration array to end with an entry whose Type is NONE.
    /// </summary>
    public CF_CALLBACK_TYPE Type;
    /// <summary>
    /// Must be a function pointer for a CF_CALLBACK delegate that stays referenced for as long as
    /// the connection is live. Otherwise the GC can collect the delegate while native code still
    /// calls it.
    /// </summary>
    public IntPtr Callback;
}

internal enum CF_CALLBACK_TYPE : uint
{
    FETCH_DATA                  = 0,
    VALIDATE_DATA               = 1,
    CANCEL_FETCH_DATA           = 2,
    FETCH_PLACEHOLDERS          = 3,
    CANCEL_FETCH_PLACEHOLDERS   = 4,
    NOTIFY_FILE_OPEN_COMPLETION = 5,
    NOTIFY_FILE_CLOSE_COMPLETION= 6,
    NOTIFY_DEHYDRATE            = 7,
    NOTIFY_DEHYDRATE_COMPLETION = 8,
    NOTIFY_DELETE               = 9,
    NOTIFY_DELETE_COMPLETION    = 10,
    NOTIFY_RENAME               = 11,
    NOTIFY_RENAME_COMPLETION    = 12,
    /// <summary>
    /// NONE marks the end of a callback registration array.
    /// </summary>
    NONE                        = 0xFFFFFFFF,
}

[Flags]
internal enum CF_CONNECT_FLAGS : uint
{
    NONE                         = 0,
    /// <summary>
    /// These are bit flags, so they can be ORed together when connecting. NONE requests none of the
    /// extras.
    /// </summary>
    REQUIRE_PROCESS_INFO         = 0x00000002,
    REQUIRE_FULL_FILE_PATH       = 0x00000004,
    BLOCK_SELF_IMPLICIT_HYDRATION= 0x00000008,
}

/* ------------------------------------------------------------------ */
/*  Callback info + parameters.                                        */
/* ------------------------------------------------------------------ */

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CF_CALLBACK_INFO
{
    /// <summary>
    /// Set by the system. Fields past StructSize must not be read if an older OS returns a shorter
    /// struct.
    /// </summary>
    public uint                  StructSize;
    public CF_CONNECTION_KEY     ConnectionKey;
    public IntPtr                CallbackContext;
    public IntPtr                VolumeGuidName;
    public IntPtr                VolumeDosName;
    public uint                  VolumeSerialNumber;
    public LARGE_INTEGER         SyncRootFileId;
    public IntPtr                SyncRootIdentity;     /* CF_CALLBACK_INFO_IDENTITY* */
    public uint                  SyncRootIdentityLength;
    public LARGE_INTEGER         FileId;
    public long                  FileSize;
    public IntPtr                FileIdentity;         /* CF_CALLBACK_INFO_IDENTITY* */
    public uint                  FileIdentityLength;
    public IntPtr                NormalizedPath;
    /// <summary>
    /// Opaque key for this transfer. It is copied into CF_OPERATION_INFO.TransferKey when the
    /// callback is answered.
    /// </summary>
    public long                  TransferKey;
    public byte                  PriorityHint;
    public IntPtr                CorrelationVector;    /* CF_CALLBACK_CORRELATION_VECTOR* */
    public IntPtr                ProcessInfo;          /* CF_CALLBACK_PROCESS_INFO* */
    /// <summary>
    /// Along with TransferKey and ConnectionKey, this identifies the request that an operation
    /// answers.
    /// </summary>
    public LARGE_INTEGER         RequestKey;
}

[StructLayout(LayoutKind.Explicit)]
internal unsafe struct CF_CALLBACK_PARAMETERS
{
    /// <summary>
    /// ParamSize gives how many bytes of the union are valid for the callback type that fired.
    /// </summary>
    [FieldOffset(0)]
    public uint                  ParamSize;

    /* All variants share the same blittable union; we define a few
     * concrete named fields rather than one struct per variant so the
     * callback implementations don't have to switch on type before
     * touching the payload. Offsets follow the underlying C union. */
    [FieldOffset(8)]
    public FETCH_DATA_PARAMS            FetchData;

    [FieldOffset(8)]
    public FETCH_PLACEHOLDERS_PARAMS    FetchPlaceholders;

    [FieldOffset(8)]
    public CANCEL_PARAMS                Cancel;

    [FieldOffset(8)]
    public NOTIFY_DEHYDRATE_PARAMS      NotifyDehydrate;

    [FieldOffset(8)]
    public NOTIFY_DELETE_PARAMS         NotifyDelete;

    [FieldOffset(8)]
    public NOTIFY_RENAME_PARAMS         NotifyRename;

    [FieldOffset(8)]
    public OPEN_COMPLETION_PARAMS       OpenCompletion;

    [FieldOffset(8)]
    public CLOSE_COMPLETION_PARAMS      CloseCompletion;
}

// Types.cs holds the copy of this struct that is built (its callers use Types.cs field names); not in the build.
#if CFAPI_DUPLICATE_STRUCTS
[StructLayout(LayoutKind.Sequential)]
internal struct FETCH_DATA_PARAMS
{
    public uint      Flags;
    /// <summary>
    /// FileOffset and Length give the byte range the system asks to hydrate. The answer goes back
    /// through TRANSFER_DATA_OP with a matching range.
    /// </summary>
    public long      FileOffset;
    public long      Length;
}

[StructLayout(LayoutKind.Sequential)]
internal struct FETCH_PLACEHOLDERS_PARAMS
{
    public uint      Flags;
    public IntPtr    PlaceholderFilter;     /* ACTIVE_PURGE_FILE_FILTER* */
    public IntPtr    PlaceholderEnumerationFlags;
    public IntPtr    Pass;                  /* CF_CALLBACK_PARAMETERS_FP_PASS* */
    public uint      PlaceholderCount;
    public IntPtr    FileMetadata;          /* CF_FS_METADATA* */
    public IntPtr    FileIdentity;
    public uint      FileIdentityLength;
}
#endif

[StructLayout(LayoutKind.Sequential)]
internal struct CANCEL_PARAMS
{
    public uint      Flags;
    public long      FileOffset;
    public long      Length;
}

// Types.cs holds the copy of this struct that is built (its callers use Types.cs field names); not in the build.
#if CFAPI_DUPLICATE_STRUCTS
[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_DEHYDRATE_PARAMS { public uint Flags; public IntPtr Unused; }

[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_DELETE_PARAMS { public uint Flags; public IntPtr TargetFile; }

[StructLayout(LayoutKind.Sequential)]
internal struct NOTIFY_RENAME_PARAMS
{
    public uint      Flags;
    public IntPtr    TargetPath;
    /// <summary>
    /// Not part of the native rename parameters; the source path is CF_CALLBACK_INFO.NormalizedPath.
    /// </summary>
    public IntPtr    SourcePath;
}

[StructLayout(LayoutKind.Sequential)]
internal struct OPEN_COMPLETION_PARAMS
{
    public uint      Flags;
    public uint      CompletionStatus;
    public long      TransferKey;
}
#endif

[Flags]
internal enum CF_CALLBACK_CLOSE_COMPLETION_FLAGS : uint { NONE = 0, DELETED = 0x1 }

[StructLayout(LayoutKind.Sequential)]
internal struct CLOSE_COMPLETION_PARAMS
{
    /// <summary>
    /// DELETED set means the file was removed as part of this close.
    /// </summary>
    public CF_CALLBACK_CLOSE_COMPLETION_FLAGS Flags;
}

/* ------------------------------------------------------------------ */
/*  Operation info + parameters (shim → CfApi).                        */
/* ------------------------------------------------------------------ */

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CF_OPERATION_INFO
{
    /// <summary>
    /// Must be set to the size of this struct before the operation call, or the API rejects it.
    /// </summary>
    public uint                   StructSize;
    /// <summary>
    /// Decides which member of CF_OPERATION_PARAMETERS the API reads.
    /// </summary>
    public CF_OPERATION_TYPE      Type;
    public CF_CONNECTION_KEY      ConnectionKey;
    public long                   TransferKey;
    public IntPtr                 CorrelationVector;
    public IntPtr                 SyncStatus;    /* CF_SYNC_STATUS* */
    public LARGE_INTEGER          RequestKey;
}

internal enum CF_OPERATION_TYPE : uint
{
    TRANSFER_DATA        = 0,
    RETRIEVE_DATA        = 1,
    ACK_DATA             = 2,
    RESTART_HYDRATION    = 3,
    TRANSFER_PLACEHOLDERS= 4,
    ACK_DEHYDRATE        = 5,
    ACK_DELETE           = 6,
    ACK_RENAME           = 7,
}

[StructLayout(LayoutKind.Explicit)]
internal unsafe struct CF_OPERATION_PARAMETERS
{
    /// <summary>
    /// Must cover the variant being used, measured from the start of the union through the end of
    /// that variant.
    /// </summary>
    [FieldOffset(0)]
    public uint ParamSize;

    /// <summary>
    /// Same offset 8 as the callback union, which keeps 8-byte members aligned. Only the variant
    /// matching CF_OPERATION_INFO.Type is read.
    /// </summary>
    [FieldOffset(8)]
    public TRANSFER_DATA_OP        TransferData;

    [FieldOffset(8)]
    public TRANSFER_PLACEHOLDERS_OP TransferPlaceholders;

    [FieldOffset(8)]
    public ACK_OP                  Ack;
}

// Types.cs holds the copy of this struct that is built (its callers use Types.cs field names); not in the build.
#if CFAPI_DUPLICATE_STRUCTS
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct TRANSFER_DATA_OP
{
    public uint      Flags;
    /// <summary>
    /// An NTSTATUS value. Zero reports success, and a failure code rejects the fetch for the
    /// requested range.
    /// </summary>
    public int       CompletionStatus;
    /// <summary>
    /// Must stay pinned or unmanaged until the transfer call returns. Offset and Length describe
    /// how many bytes it holds and where they go in the file.
    /// </summary>
    public IntPtr    Buffer;
    public long      Offset;
    public long      Length;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct TRANSFER_PLACEHOLDERS_OP
{
    public uint      Flags;
    public int       CompletionStatus;
    public long      PlaceholderTotalCount;
    /// <summary>
    /// Points to PlaceholderCount contiguous CF_PLACEHOLDER_CREATE_INFO entries. EntriesProcessed
    /// is filled by the call.
    /// </summary>
    public IntPtr    PlaceholderArray;     /* CF_PLACEHOLDER_CREATE_INFO[] */
    public uint      PlaceholderCount;
    public uint      EntriesProcessed;
}
#endif

[StructLayout(LayoutKind.Sequential)]
internal struct ACK_OP
{
    public uint      Flags;
    public int       CompletionStatus;
}

/* ------------------------------------------------------------------ */
/*  Placeholder create + metadata.                                     */
/* ------------------------------------------------------------------ */

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CF_FS_METADATA
{
    public FILE_BASIC_INFO BasicInfo;
    public long            FileSize;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CF_PLACEHOLDER_CREATE_INFO
{
    /// <summary>
    /// The string must stay alive and pinned until the create call returns.
    /// </summary>
    public IntPtr                   RelativeFileName;     /* PCWSTR NUL-terminated */
    public CF_FS_METADATA           FsMetadata;
    public IntPtr                   FileIdentity;          /* const void* */
    public uint                     FileIdentityLength;
    public CF_PLACEHOLDER_CREATE_FLAGS Flags;
    /// <summary>
    /// Result and CreateUsn are written by the system for each entry. Initial values are ignored.
    /// </summary>
    public int                      Result;                /* HRESULT, output */
    public long                     CreateUsn;             /* USN, output */
}

[Flags]
internal enum CF_PLACEHOLDER_CREATE_FLAGS : uint
{
    NONE                         = 0,
    DISABLE_ON_DEMAND_POPULATION = 0x00000001,
    /// <summary>
    /// Flag bits. MARK_IN_SYNC creates the placeholder already in sync, so no upload is expected
    /// for it.
    /// </summary>
    MARK_IN_SYNC                 = 0x00000002,
    SUPERSEDE                    = 0x00000004,
    ALWAYS_FULL                  = 0x00000008,
}

[Flags]
internal enum CF_CREATE_FLAGS : uint
{
    NONE         = 0,
    STOP_ON_ERROR= 0x00000001,
}

[Flags]
internal enum CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS : uint
{
    NONE                            = 0,
    STOP_ON_ERROR                   = 0x00000001,
    DISABLE_ON_DEMAND_POPULATION    = 0x00000002,
}

[Flags]
internal enum CF_OPERATION_TRANSFER_DATA_FLAGS : uint
{
    NONE = 0,
}

/* ------------------------------------------------------------------ */
/*  Connection key.                                                    */
/* ------------------------------------------------------------------ */

[StructLayout(LayoutKind.Sequential)]
internal struct CF_CONNECTION_KEY { public long Value; }

/* ------------------------------------------------------------------ */
/*  Callback delegate.                                                 */
/* ------------------------------------------------------------------ */

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal unsafe delegate void CF_CALLBACK(
    ref CF_CALLBACK_INFO callbackInfo,
    ref CF_CALLBACK_PARAMETERS callbackParameters);
