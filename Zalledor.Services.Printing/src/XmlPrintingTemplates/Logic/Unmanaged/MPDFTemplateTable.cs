/*
 * Wraps a native table object as a PdfTemplateTable. It keeps the native pointer alongside managed
 * arrays for the table's columns, options and texts, and disposal follows the same
 * Dealloc/HandleAllocations path as the other wrappers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using XMLSZABLON;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Interfaces;
using Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Collections;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Logic.Unmanaged {
    [DataContract(Name = "Table", Namespace = "http://www.printforms.example")]
    internal partial class MPDFTemplateTable : PdfTemplateTable, IDisposable {
        private unsafe CXMLSzablonObjectC* m_szablonObj;
         /// <summary>
         /// The child arrays are typed by the abstract base classes, not by the native wrapper
         /// classes.
         /// </summary>
         private PdfTemplateColumn[] m_columns;
        private PdfTemplateOption[] m_options;
        private PdfTemplateText[] m_texts;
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
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
