using System;
using System.Runtime.InteropServices;
using Foundation.S3.Drive.CloudFiles.Interop;

namespace Foundation.S3.Drive.CloudFiles;

/// <summary>
/// Helpers that issue CfExecute operations against a callback's
/// transfer key. CfExecute is the "do the thing the platform is
/// waiting for" entry point: until a callback is either fulfilled
/// (via <see cref="CfTransferData"/>) or acknowledged (via
/// <see cref="CfAck"/>), that request frame stays allocated in the
/// kernel and the caller stalls.
/// </summary>
internal static class S3CloudFilesPlaceholders
{
    // -----------------------------------------------------------------
    // TRANSFER_DATA — used for FETCH_DATA and CANCEL_FETCH_DATA
    // -----------------------------------------------------------------

    /// <summary>
    /// Fulfils a <c>FETCH_DATA</c> callback: delivers a window of bytes
    /// into the user-process buffer and (optionally) sets a terminal
    /// completion status. The buffer address must be valid for the
    /// duration of this P/Invoke. For the success path pass
    /// <c>completionStatus = 0</c>; for an error path pass a negative
    /// NTSTATUS (e.g. STATUS_INTERNAL_ERROR) and the provider will
    /// report the failure to anything that's waiting on the kernel
    /// request.
    /// </summary>
    public static void CfTransferData(
        CF_CONNECTION_KEY conn,
        in CF_CALLBACK_INFO info,
        nint buffer,
        long offset,
        long length,
        int completionStatus = 0)
    {
        // The transfer, correlation and request keys come from the callback so the platform can
        // match this reply to the pending request.
        var opInfo = new CF_OPERATION_INFO
        {
            StructSize = (uint)Marshal.SizeOf<CF_OPERATION_INFO>(),
            Type = CF_OPERATION_TYPE.TRANSFER_DATA,
            ConnectionKey = conn,
            TransferKey = info.TransferKey,
            CorrelationVector = info.CorrelationVector,
            RequestKey = info.RequestKey,
        };

        var param = new CF_OPERATION_PARAMETERS
        {
            ParamSize = (uint)Marshal.SizeOf<CF_OPERATION_PARAMETERS>(),
            TransferData = new TRANSFER_DATA_OP
            {
                Flags = CF_OPERATION_TRANSFER_DATA_FLAGS.NONE,
                CompletionStatus = completionStatus,
                Buffer = buffer,
                Offset = offset,
                Length = length,
            },
        };

        // A failing HRESULT becomes an exception; success returns normally.
        int hr = CldApi.CfExecute(ref opInfo, ref param);
        Marshal.ThrowExceptionForHR(hr);
    }

    /// <summary>
    /// Delivers an NTSTATUS-shaped error for an in-progress
    /// <c>FETCH_DATA</c> callback without copying any bytes. Useful
    /// when our data source (S3) failed and the caller's read should
    /// fail cleanly instead of timing out.
    /// </summary>
    public static void CfReportFetchError(
        CF_CONNECTION_KEY conn,
        in CF_CALLBACK_INFO info,
        int ntstatus)
    {
        // Zero-length transfer + non-zero completion status:
        // "deliver no bytes, surface this status".
        CfTransferData(conn, in info, nint.Zero, 0, 0, ntstatus);
    }

    // -----------------------------------------------------------------
    // ACK — closes a VALIDATE_DATA / NOTIFY callback without copying
    // any bytes.
    // -----------------------------------------------------------------

    public static void CfAck(
        CF_CONNECTION_KEY conn,
        in CF_CALLBACK_INFO info,
        CF_OPERATION_TYPE ackType,
        int completionStatus = 0)
    {
        // The operation type is the caller's, so it must be the acknowledgement type matching the
        // callback being closed.
        var opInfo = new CF_OPERATION_INFO
        {
            StructSize = (uint)Marshal.SizeOf<CF_OPERATION_INFO>(),
            Type = ackType,
            ConnectionKey = conn,
            TransferKey = info.TransferKey,
            CorrelationVector = info.CorrelationVector,
            RequestKey = info.RequestKey,
        };

        var param = new CF_OPERATION_PARAMETERS
        {
            ParamSize = (uint)Marshal.SizeOf<CF_OPERATION_PARAMETERS>(),
            Ack = new ACK_OP
            {
                Flags = 0,
                CompletionStatus = completionStatus,
            },
        };

        int hr = CldApi.CfExecute(ref opInfo, ref param);
        Marshal.ThrowExceptionForHR(hr);
    }

    // -----------------------------------------------------------------
    // TRANSFER_PLACEHOLDERS — create or convert real files into
    // dehydrated placeholders. Used by the FETCH_PLACEHOLDERS callback.
    // -----------------------------------------------------------------

    /// <summary>
    /// Hands an array of <see cref="CF_PLACEHOLDER_CREATE_INFO"/>
    /// values to the kernel in response to a <c>FETCH_PLACEHOLDERS</c>
    /// callback. The caller is responsible for keeping the array alive
    /// for the entire P/Invoke duration.
    /// </summary>
    public static void CfTransferPlaceholders(
        CF_CONNECTION_KEY conn,
        in CF_CALLBACK_INFO info,
        nint placeholderArray,
        uint placeholderCount,
        long totalCount,
        CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS flags =
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.STOP_ON_ERROR |
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.DISABLE_ON_DEMAND_POPULATION)
    {
        // Placeholder array memory is not copied here; it must stay pinned until CfExecute
        // returns.
        var opInfo = new CF_OPERATION_INFO
        {
            StructSize = (uint)Marshal.SizeOf<CF_OPERATION_INFO>(),
            Type = CF_OPERATION_TYPE.TRANSFER_PLACEHOLDERS,
            ConnectionKey = conn,
            TransferKey = info.TransferKey,
            CorrelationVector = info.CorrelationVector,
            RequestKey = info.RequestKey,
        };

        var param = new CF_OPERATION_PARAMETERS
        {
            ParamSize = (uint)Marshal.SizeOf<CF_OPERATION_PARAMETERS>(),
            TransferPlaceholders = new TRANSFER_PLACEHOLDERS_OP
            {
                Flags = flags,
                CompletionStatus = 0,
                PlaceholderTotalCount = totalCount,
                PlaceholderArray = placeholderArray,
                PlaceholderCount = placeholderCount,
                EntriesProcessed = 0,
            },
        };

        int hr = CldApi.CfExecute(ref opInfo, ref param);
        Marshal.ThrowExceptionForHR(hr);
    }
}
