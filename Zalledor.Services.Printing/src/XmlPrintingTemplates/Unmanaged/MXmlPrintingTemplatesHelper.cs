/*
 * Provides the MEF-exported XmlPrintingTemplatesHelper, built around either an IWydrukXml or an
 * IRecordInfo, each paired with a template UID. Disposal in both modes reaches HandleAllocations,
 * which is empty here, so disposing releases nothing at this level.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Xml.Schema;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.ComponentModel.Composition;
namespace Zalledor.Services.Printing.XmlPrintingTemplates.Unmanaged {
    [Export(typeof(XmlPrintingTemplatesHelper))]
    internal partial class MXmlPrintingTemplatesHelper : XmlPrintingTemplatesHelper, IDisposable {
        private Zalledor.Data.DB.IRecordInfo m_recordInfo;
        private Zalledor.Logic.Functions.Wydruki.IWydrukXml m_wydrukXml;
        private string m_templateUID;
        public MXmlPrintingTemplatesHelper() {
        }
        /// <summary>
        /// Each parameterized constructor sets exactly one of m_wydrukXml or m_recordInfo together
        /// with the UID, and the other source stays null.
        /// </summary>
        public MXmlPrintingTemplatesHelper(Zalledor.Logic.Functions.Wydruki.IWydrukXml wydrukXml, string templateUid) {
            this.m_wydrukXml = wydrukXml;
            this.m_templateUID = templateUid;
        }
        public MXmlPrintingTemplatesHelper(Zalledor.Data.DB.IRecordInfo recordInfo, string templateUid) {
            this.m_recordInfo = recordInfo;
            this.m_templateUID = templateUid;
        }
        void Dealloc() {
            HandleAllocations();
        }
        void HandleAllocations() {
        }
        private void PostSaveDialog() {
            OnPostSave();
        }
        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                Dealloc();
            } else {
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
