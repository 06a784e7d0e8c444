/*
 * Wraps a native option object as a PdfTemplateOption. Its Checked state is read from the native
 * side on each access, with no cached copy.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using XMLSZABLON;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Unmanaged {
    [DataContract(Name = "Option", Namespace = "http://www.printforms.example")]
    internal partial class MPDFTemplateOption : PdfTemplateOption, IDisposable {
        private unsafe CXMLSzablonObjOptionC* m_szablonObj;
        void Dealloc() {
            HandleAllocations();
        }
        public override unsafe bool Checked { 
            // Queries the native object on every read, passing false. This override defines only a
            // getter, so the value always reflects the current native state.
            get { bool returnBool = this.m_szablonObj->GetPtrOptionValue(false);
    GC.KeepAlive(this);
    return returnBool; }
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
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
