using System.Collections.Generic;
using System.Linq;
using Zalledor.Services.Printing;

namespace Zalledor.UI
{
    /// <summary>
    /// The print preview of documents: a document, a print source or a print task (with its
    /// attachments after it).
    /// </summary>
    public static class PrintingUIManager
    {
        /// <summary>
        /// The documents of the sources, merged in their order, in the report preview, from which
        /// they print or export. A record, an object or a list to print through a template, and a
        /// file, are printed by the old core's print screen.
        /// </summary>
        public static void ShowPrintPreview(params object[] sources)
        {
            var values = sources.SelectMany(GetValues).ToList();
            var documents = values.OfType<PrintDocument>().Where(x => x.FileName == null).ToList();
            if (documents.Count < values.Count)
                NotAvailable.Show("Print templates");
            if (documents.Count == 0)
                return;
            foreach (var other in documents.Skip(1))
                documents[0].MergeWith(other);
            documents[0].ShowPreview();
        }

        private static IEnumerable<object> GetValues(object source)
        {
            if (source is PrintTask task)
                return GetValues(task.Source).Concat(task.Attachments.SelectMany(GetValues));
            return new[] { source is PrintSource printSource ? printSource.Value : source };
        }
    }
}
