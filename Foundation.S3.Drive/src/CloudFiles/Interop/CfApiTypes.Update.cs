using System.Runtime.InteropServices;

// Hand-authored marshaling types for the placeholder update / convert /
// in-sync / info-query surface of the Cloud Files API.
//
// All structs are explicitly sequenced + blittable, matching the pattern
// the first-round CfApiTypes file already uses.

namespace Foundation.S3.Drive.CloudFiles.Interop;

/* ------------------------------------------------------------------ */
/*  Enums + state flags.                                               */
/* ------------------------------------------------------------------ */

[Flags]
internal enum CF_UPDATE_FLAGS : uint
{
    NONE                         = 0,
    /// <summary>
    /// Flag bits, combined with OR when updating a placeholder. VERIFY_IN_SYNC makes the update
    /// fail if the file has left the in-sync state since it was last marked.
    /// </summary>
    VERIFY_IN_SYNC               = 0x00000001,
    MARK_IN_SYNC                 = 0x00000002,
    /// <summary>
    /// DEHYDRATE discards local data, so use it only where the content can be fetched again.
    /// </summary>
    DEHYDRATE                    = 0x00000004,
    ENABLE_ON_DEMAND_POPULATION  = 0x00000008,
    DISABLE_ON_DEMAND_POPULATION = 0x00000010,
    REMOVE_FILE_IDENTITY         = 0x00000020,
    CLEAR_IN_SYNC                = 0x00000040,
    REMOVE_PROPERTY              = 0x00000080,
    PASSTHROUGH_FS_METADATA      = 0x00000100,
    ALWAYS_FULL                  = 0x00000200,
    ALLOW_PARTIAL                = 0x00000400,
    REMOVE_TARGET                = 0x00000800,
}

internal enum CF_IN_SYNC_STATE : uint
{
    /// <summary>
    /// A plain value, not flags. Only one of these two applies at a time.
    /// </summary>
    NOT_IN_SYNC = 0,
    IN_SYNC     = 1,
}

[Flags]
internal enum CF_CONVERT_FLAGS : uint
{
    NONE                            = 0,
    /// <summary>
    /// Bit values differ from CF_UPDATE_FLAGS of the same name, so the two enums must not be cast
    /// into each other.
    /// </summary>
    MARK_IN_SYNC                    = 0x00000001,
    DEHYDRATE                       = 0x00000002,
    ENABLE_ON_DEMAND_POPULATION     = 0x00000004,
    ALWAYS_FULL                     = 0x00000008,
}

[Flags]
internal enum CF_SET_IN_SYNC_FLAGS : uint
{
    NONE = 0,
}

/* ------------------------------------------------------------------ */
/*  CF_PLACEHOLDER_STANDARD_INFO (CfGetPlaceholderInfo STANDARD class)  */
/* ------------------------------------------------------------------ */

internal enum CF_PLACEHOLDER_INFO_CLASS : uint
{
    /// <summary>
    /// Chooses which struct the info query fills. Standard needs a
    /// CF_PLACEHOLDER_STANDARD_INFO-sized buffer plus FileIdentityLength bytes.
    /// </summary>
    Basic = 0,
    Standard = 1,
}

/// <summary>
/// STANDARD placeholder metadata queried by <c>CfGetPlaceholderInfo</c>.
/// The BASIC class is the cheaper variant (pin state + in-sync state only);
/// STANDARD additionally returns the data sizes and the
/// file_id / sync_root_file_id.
///
/// Layout from the public CFAPI reference:
/// <code>
/// CF_PLACEHOLDER_STANDARD_INFO {
///   LONGLONG         OnDiskDataSize;
///   LONGLONG         ValidatedDataSize;
///   LONGLONG         ModifiedDataSize;
///   LONGLONG         PropertiesSize;
///   CF_PIN_STATE     PinState;
///   CF_IN_SYNC_STATE InSyncState;
///   LARGE_INTEGER    FileId;
///   LARGE_INTEGER    SyncRootFileId;
///   ULONG            FileIdentityLength;
///   BYTE             FileIdentity[ANYSIZE_ARRAY];
/// }
/// </code>
/// <c>FileIdentity</c> is a 1-element ANYSIZE array in the C declaration;
/// callers pass a buffer ≥ <c>sizeof(CF_PLACEHOLDER_STANDARD_INFO) +
/// FileIdentityLength</c> bytes — the same allocation shape every other
/// variable-length CFAPI struct uses.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct CF_PLACEHOLDER_STANDARD_INFO
{
    public long OnDiskDataSize;
    public long ValidatedDataSize;
    public long ModifiedDataSize;
    public long PropertiesSize;
    /// <summary>
    /// Declared as uint instead of enums, so raw values from the API pass through unchanged.
    /// </summary>
    public uint PinState;
    public uint InSyncState;
    public LARGE_INTEGER FileId;
    public LARGE_INTEGER SyncRootFileId;
    /// <summary>
    /// Gives how many identity bytes follow this struct in the caller's buffer. Reading more than
    /// that runs past the data.
    /// </summary>
    public uint FileIdentityLength;
    // FileIdentity (variable) follows in the unmanaged buffer.
}
