/*
 * Wraps a pointer to an unmanaged universal-file view in a disposable managed object. Each
 * property first checks through ThrowIfDisposed that the view pointer is set and not released. It
 * then asks the native layer for the file behind the view, queries that file, and keeps this
 * object alive until the native call returns. Dispose hands cleanup to ReleaseUnmanaged.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Zalledor.Data.DB;

namespace Zalledor.IO.Internal.Unmanaged
{
    /// <summary>
    /// Infrastructure "Universal file API" class.
    /// </summary>
    public partial class MUniversalFile : IUniversalFile, IDisposable
    {
        /// <summary>
        /// A view to the unmanaged object.
        /// </summary>
        private unsafe CUniversalFileViewC* m_view;

        private DataCache m_dataCached;

        /// <summary>
        /// Gets - true if the current object is a special unified event file.
        /// </summary>
        public virtual unsafe Boolean IsSpecial
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                ThrowIfDisposed();
                Boolean retval = CUniversalFileC.fIsSpecial(CUniversalFileC.fGetFile((CViewBaseC*)m_view));
                // Keeps this object reachable until the native call has returned, so finalization
                // cannot release the view while it is still in use.
                GC.KeepAlive(this);
                return retval;
            }
        }

        /// <summary>
        /// Gets - true if the current object is a file.
        /// </summary>
        public virtual unsafe Boolean IsFile
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                ThrowIfDisposed();
                Boolean retval = CUniversalFileC.fIsFile(CUniversalFileC.fGetFile((CViewBaseC*)m_view));
                GC.KeepAlive(this);
                return retval;
            }
        }

        private void ReleaseAll()
        {
            ReleaseUnmanaged();
        }

        private unsafe void ThrowIfDisposed()
        {
            CUniversalFileViewC* view = m_view;
            // A null pointer and a view that the native side reports as released both count as
            // disposed.
            if (view != null && !CUniversalFileC.fIsViewReleased((CViewBaseC*)view))
            {
                GC.KeepAlive(this);
            }
            else
            {
                throw new ObjectDisposedException("MUniversalFile");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored, so explicit disposal and any other caller take the
            // same cleanup path.
            ReleaseUnmanaged();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public interface IPrinting
        {
            void ExportToPdf(IRecordInfo recInfo, string fileName);
        }
    }

}
