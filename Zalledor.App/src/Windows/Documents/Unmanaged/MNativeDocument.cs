using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.UI;
using FenraNix.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Documents.Unmanaged
{
    // Managed side of the old native core's screens. The native core is not part of this build,
    // so it lists no screens and a native screen cannot be opened.

    /// <summary>
    /// A screen of the native core, known by the id of its provider.
    /// </summary>
    public class MNativeDocument : IAppWindowDefinition
    {
        public Guid ProviderId { get; set; }
        public AppWindowType WindowType { get; set; }
        public Guid GroupId { get; set; }
        public float Order { get; set; }
        public string Caption { get; set; }
        public object Image { get; set; }
        public string VariantId { get; set; }

        public object CreateContent(AppDesktopWindow window)
        {
            AllarenUIManager.ShowMessage(null, UIMessageType.Warning, "Native screens are not available in this version.");
            return null;
        }
    }

    /// <summary>
    /// Lists the native core's screens; with no native core every list is empty.
    /// </summary>
    public static class MNativeDocumentManager
    {
        public static IEnumerable<MNativeDocument> GetDocuments() => Enumerable.Empty<MNativeDocument>();
        public static IEnumerable<MNativeDocument> GetDocumentsReaderMode() => Enumerable.Empty<MNativeDocument>();
        public static IEnumerable<MNativeDocument> GetModuleWindowDocuments(Guid windowId) => Enumerable.Empty<MNativeDocument>();
        public static IEnumerable<MNativeDocument> GetHiddenDocuments() => Enumerable.Empty<MNativeDocument>();
    }
}
