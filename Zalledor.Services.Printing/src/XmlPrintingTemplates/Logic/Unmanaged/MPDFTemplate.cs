/*
 * Wraps a native print template pointer as a data-contract PdfTemplate and exposes two page-break
 * flags as read/write properties that go straight to the native struct. Each accessor reads or
 * writes through m_szablon and then calls GC.KeepAlive. Both disposal paths end in
 * HandleAllocations.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Collections;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces;
using XMLSZABLON;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Unmanaged {
    [DataContract(Name = "PDFTemplate", Namespace = "http://www.printforms.example")]
    internal partial class MPDFTemplate : PdfTemplate, IDisposable {
        private PdfTemplateTable[] m_tables;
        private PdfTemplateOption[] m_options;
        /// <summary>
        /// Raw pointer to the native template. Every property dereferences it without a null check,
        /// so it must stay valid for as long as the wrapper is used.
        /// </summary>
        private unsafe CXMLPrintSzablonC* m_szablon;
        void Dealloc() {
            HandleAllocations();
        }
        public override unsafe bool FooterBreakingAllowed { 
            get { bool returnBool = this.m_szablon->bPokazywaniePodsumowanKolumnMozliwePoPrzerwaniuStrony;
    // Keeps the wrapper reachable until the native read has finished, so it cannot be collected
    // and cleaned up while m_szablon is still in use.
    GC.KeepAlive(this);
    return returnBool; }
            set { this.m_szablon->bPokazywaniePodsumowanKolumnMozliwePoPrzerwaniuStrony = value;
    GC.KeepAlive(this); }
        }
        public override unsafe bool HeaderBreakingAllowed { 
            get { bool returnBool = this.m_szablon->bPokazywanieNazwKolumnMozliwePoPrzerwaniuStrony;
    GC.KeepAlive(this);
    return returnBool; }
            set { this.m_szablon->bPokazywanieNazwKolumnMozliwePoPrzerwaniuStrony = value;
    GC.KeepAlive(this); }
        }
        #region IDisposable Members
        /// <summary>
        /// On .NET Framework this attribute lets the method see exceptions that signal corrupted
        /// process state, such as access violations raised from native code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            // Both branches reach HandleAllocations: the disposing path goes through Dealloc, and
            // the other path calls it directly.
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
