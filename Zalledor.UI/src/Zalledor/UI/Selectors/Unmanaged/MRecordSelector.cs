/*
 * Presents records of one data type through a native control: it builds display text for a record
 * and loads records in batches by id. GetRecordText turns the requested text mode into an integer,
 * passes it with the control to Module1.eer, and uses the answer to decide whether code or name is
 * tried first. The list form of Load calls the single-id Load for each id and keeps only non-null
 * results. Both disposal paths go through Dispose(bool) to DisposeObject.
 */
namespace Zalledor.UI.Selectors.Unmanaged;

using global::System;
using global::System.Runtime.InteropServices;
using global::Zalledor.Data.DB;

/// <summary>
/// Implementacja selektora rekordów dla typów pochodzących z książki.
/// </summary>
internal unsafe partial class MRecordSelector : RecordSelector, IDisposable {

    private unsafe eDataType m_dataType = default;

    /// <summary>
    /// Native control set by the constructor and passed to Module1.eer on every GetRecordText call.
    /// </summary>
    private unsafe CKontrolkaCommon* m_control = null;

    private bool m_disposed;

    private bool m_deleteControl;

    public unsafe MRecordSelector(eDataType dataType, CKontrolkaCommon* control, [MarshalAs(UnmanagedType.U1)] bool deleteControl) {
        m_dataType = dataType;
        m_control = control;
        m_disposed = false;
        m_deleteControl = deleteControl;
    }

    private void ReleaseManaged()
        => this.DisposeObject(true);

    private void ReleaseUnmanaged()
        => this.DisposeObject(false);

    public unsafe override string GetRecordText(TypedRecordData recordData, RecordDataTextMode mode) {
        // Code maps to 1, Name maps to 0, and any other mode maps to 2.
        int h;
        if (mode == RecordDataTextMode.Code)
            h = 1;
        else {
            int l;
            if (mode != RecordDataTextMode.Name)
                l = 2;
            else
                l = 0;
            h = l;
        }
        string n;
        // True puts Code ahead of Name in the candidate array; false reverses that order.
        if (global::Module1.eer(this.m_control, h))
            n = global::Zalledor.AllarenDataHelper.FirstNotNullOrEmpty(new string[] { ((RecordData)recordData).Code, ((RecordData)recordData).Name });
        else
            n = global::Zalledor.AllarenDataHelper.FirstNotNullOrEmpty(new string[] { ((RecordData)recordData).Name, ((RecordData)recordData).Code });
        // Keeps this instance reachable until the native call that uses m_control has finished.
        global::System.GC.KeepAlive(this);
        return n;
    }

    public override global::System.Collections.Generic.IList<TypedRecordData> Load(global::System.Collections.Generic.IList<int> ids) {
        global::System.Collections.Generic.List<TypedRecordData> h;
        TypedRecordData b;
        h = new global::System.Collections.Generic.List<TypedRecordData>();
        using (var enumerator = ids.GetEnumerator()) {
            while (enumerator.MoveNext()) {
                int l = enumerator.Current;
                b = Load(l);
                // Ids whose record comes back null are skipped, so the result can be shorter than
                // ids, while the order still follows ids.
                if ((object)b != null) {
                    h.Add(b);
                }
            }
        }
        return h;
    }

    protected virtual void ThrowDisposed() {
        if (this.m_disposed) {
            throw new global::System.ObjectDisposedException("MRecordSelector");
        }
    }

    [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptionsAttribute]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            ReleaseManaged();
        } else {
            ReleaseUnmanaged();
        }
    }

    public override sealed void Dispose() {
        this.Dispose(true);
        global::System.GC.SuppressFinalize(this);
    }
}
