/*
 * Wraps a native text object as a PdfTemplateText, translating a native flag and the barcode
 * settings into the managed interface types on each property read. A counter tracks whether
 * data-contract deserialization is in progress. Unlike the sibling wrappers, disposal also calls
 * the base class Dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using XMLSZABLON;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Unmanaged {
    [DataContract(Name = "Text", Namespace = "http://www.printforms.example")]
    internal partial class MPDFTemplateText : PdfTemplateText , IDisposable {
        private unsafe CXMLSzablonObjTextC* m_szablonObj;
        [NonSerialized]
        private int m_deserialization = 0;
        void Dealloc() {
            HandleAllocations();
        }
        public override unsafe bool BreakingAllowed { 
            // The native flag is negated, so breaking is reported as allowed when the native flag
            // is false.
            get { bool returnBool = !this.m_szablonObj->bLiniaObjTxtMozliwaNiePelnaMozliwaPrzerwanie;
    GC.KeepAlive(this);
    return returnBool; }
        }
        public override unsafe Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType? BarcodeType {
            get {
                CXMLSzablonObjTextC* szablonObj = this.m_szablonObj;
                    // Text that is not rendered as a barcode reports null rather than a default
                    // barcode type.
                    if (szablonObj->GetObjTxtHow() != eObjTextHow.otBarkod) { GC.KeepAlive(this); return null; }
                    switch (szablonObj->GetBarcodeObjTxtDesign()) {
                        case XMLSZABLON.BarcodeType.btCode128C: GC.KeepAlive(this); return Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType.Code128C;
                        case XMLSZABLON.BarcodeType.btCode128A: GC.KeepAlive(this); return Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType.Code128A;
                        // Several native symbologies collapse to Code128. For example, btEAN8 is
                        // returned as Code128, and so is any unlisted value through the default
                        // case.
                        case XMLSZABLON.BarcodeType.btCode128B:
                        case XMLSZABLON.BarcodeType.btCode39: 
                        case XMLSZABLON.BarcodeType.btEAN8: 
                        case XMLSZABLON.BarcodeType.btUPCa: 
                        case XMLSZABLON.BarcodeType.btUPCe: GC.KeepAlive(this); return Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType.Code128; 
                        case XMLSZABLON.BarcodeType.btINTL25: GC.KeepAlive(this); return Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType.INTL25;
                        default: GC.KeepAlive(this); return Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces.BarcodeType.Code128;
                    }
                }
            
        }
        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context) {
            m_deserialization++;
        }
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context) {
            m_deserialization--;
        }
        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                try {
                    Dealloc();
                }
                finally {
                    // Placed in finally so the base class is disposed even if Dealloc throws.
                    base.Dispose();
                }
            } else {
                HandleAllocations();
            }
        }
        /// <summary>
        /// Runs the disposing path, which also disposes the base, and then suppresses finalization.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
