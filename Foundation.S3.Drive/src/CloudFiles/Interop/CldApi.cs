using System.Runtime.InteropServices;

namespace Foundation.S3.Drive.CloudFiles.Interop;

/// <summary>
/// P/Invoke bindings for the Cloud Files API (cldflt.sys via cldapi.dll).
/// These are the host-side functions used to register a sync root and respond
/// to kernel callbacks. See:
/// https://learn.microsoft.com/en-us/windows/win32/api/cfapi/
/// </summary>
internal static class CldApi
{
    /// <summary>
    /// Every binding below loads from this one library. ExactSpelling stops the runtime from
    /// probing for A- or W-suffixed names, which these exports don't have. PreserveSig is left at
    /// its default, so failures come back as the returned int rather than as exceptions. Callers
    /// must test each result themselves, since a negative value signals an error.
    /// </summary>
    private const string Dll = "cldapi.dll";

    /// <summary>
    /// Register the host process with the kernel as the owner of the callbacks
    /// for all placeholders under <paramref name="syncRootPath"/>.
    /// </summary>
    [DllImport(Dll, CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern int CfConnectSyncRoot(
        [MarshalAs(UnmanagedType.LPWStr)] string syncRootPath,
        nint callbackTable,
        nint callbackContext,
        CF_CONNECT_FLAGS connectFlags,
        out CF_CONNECTION_KEY connectionKey);

    /// <summary>
    /// Takes the key written by the out parameter of CfConnectSyncRoot, so it only has meaning
    /// after a successful connect. No CharSet is set because nothing here is a string. The key is
    /// passed by value, so its layout must match the native key.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfDisconnectSyncRoot(CF_CONNECTION_KEY connectionKey);

    /// <summary>
    /// Respond to a FETCH_DATA / FETCH_PLACEHOLDERS / CANCEL callback that was
    /// raised in user mode.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfExecute(
        ref CF_OPERATION_INFO opInfo,
        ref CF_OPERATION_PARAMETERS opParams);

    /// <summary>
    /// Create a batch of placeholder files/directories under
    /// <paramref name="baseDirectoryPath"/>.
    /// </summary>
    [DllImport(Dll, CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern int CfCreatePlaceholders(
        [MarshalAs(UnmanagedType.LPWStr)] string baseDirectoryPath,
        [In, Out] CF_PLACEHOLDER_CREATE_INFO[] placeholderArray,
        uint placeholderCount,
        CF_CREATE_FLAGS createFlags,
        out uint entriesProcessed);

    /// <summary>
    /// Update metadata on an existing placeholder (size, file flags), or
    /// dehydrate ranges of its content.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfUpdatePlaceholder(
        Microsoft.Win32.SafeHandles.SafeFileHandle placeholderFile,
        ref CF_FS_METADATA fsMetadata,
        nint fileIdentity,
        uint fileIdentityLength,
        nint dehydrateRangeArray,
        uint dehydrateRangeCount,
        CF_UPDATE_FLAGS updateFlags,
        ref long inSyncUsn,
        nint overlapped);

    /// <summary>
    /// Report the provider's sync status for the sync root at
    /// <paramref name="syncRootPath"/>.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfReportSyncStatus(
        [MarshalAs(UnmanagedType.LPWStr)] string syncRootPath,
        nint syncStatus);

    /// <summary>
    /// Query placeholder state on <paramref name="fileHandle"/>.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfGetPlaceholderInfo(
        Microsoft.Win32.SafeHandles.SafeFileHandle fileHandle,
        CF_PLACEHOLDER_INFO_CLASS infoClass,
        nint infoBuffer,
        uint infoBufferLength,
        out uint returnedLength);

    /// <summary>
    /// Set the in-sync state of a placeholder.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfSetInSyncState(
        Microsoft.Win32.SafeHandles.SafeFileHandle fileHandle,
        CF_IN_SYNC_STATE inSyncState,
        CF_SET_IN_SYNC_FLAGS inSyncFlags,
        ref long inSyncUsn);

    /// <summary>
    /// Convert an existing plain file in a sync root to a placeholder.
    /// </summary>
    [DllImport(Dll, ExactSpelling = true)]
    public static extern int CfConvertToPlaceholder(
        Microsoft.Win32.SafeHandles.SafeFileHandle fileHandle,
        nint fileIdentity,
        uint fileIdentityLength,
        CF_CONVERT_FLAGS convertFlags,
        ref long convertUsn,
        nint overlapped);
}
