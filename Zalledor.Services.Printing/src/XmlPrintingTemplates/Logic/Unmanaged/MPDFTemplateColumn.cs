/*
 * Wraps a native column object as a data-contract PdfTemplateColumn and holds only the
 * m_szablonObj pointer. Disposal follows the same Dealloc/HandleAllocations path as the other
 * template wrappers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using XMLSZABLON;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Unmanaged {
    [DataContract(Name = "Column", Namespace = "http://www.printforms.example")]
    internal partial class MPDFTemplateColumn : PdfTemplateColumn, IDisposable {
        private unsafe CXMLSzablonObjColumnC* m_szablonObj;
        void Dealloc() {
            HandleAllocations();
        }
        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                Dealloc();
            }
            else {
                HandleAllocations();
            }
        }
        public sealed override void Dispose() {
            Dispose(true);
            // Suppresses finalization after explicit disposal so that cleanup is not repeated from
            // the finalizer queue.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
