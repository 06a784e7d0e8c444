using Zalledor.App.Windows.Documents.Unmanaged;
using Zalledor.App.Windows.ModuleWindows;
using Zalledor.Settings;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using FenraNix.ComponentModel.Composition;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Documents;

/// <summary>
/// MEF export: consumers importing AllarenAppDocumentManager receive this implementation.
/// </summary>
[Export(typeof(AllarenAppDocumentManager))]
internal class AllarenAppDocumentManagerInstance : AllarenAppDocumentManager
{
    public override IEnumerable<AllarenAppWindowDefinitionInfo> GetAllWindowDefinitionsVisibleInMenu()
    {
        return CollectionHelper.Combine(
            GetMainWindowNativeDefinitions(),
            GetDefinitions(null),
            AllarenAppWindowManager.GetModuleWindowsDefinitions().SelectMany(x => CollectionHelper.Combine(
                GetModuleWindowNativeDefinitions(x),
                GetDefinitions(x))));
    }
    public override IEnumerable<AllarenAppWindowDefinitionInfo> GetMainWindowNativeDefinitions()
    {
        // In DocReader mode the reader-mode document set replaces the full native document list.
        return ToDefinitionsInfos(null, ApplicationInfo.AllarenAppMode == AllarenAppMode.DocReader 
            ? MNativeDocumentManager.GetDocumentsReaderMode() 
            : MNativeDocumentManager.GetDocuments());
    }
    public override IEnumerable<AllarenAppWindowDefinitionInfo> GetModuleWindowNativeDefinitions(System.Guid windowId)
    {
        if (AllarenAppWindowManager.GetModuleWindowsDefinition(windowId) is { } window)
        {
            return GetModuleWindowNativeDefinitions(window);
        }

        // An unknown window id yields an empty sequence instead of failing.
        return Enumerable.Empty<AllarenAppWindowDefinitionInfo>();
    }

    private IEnumerable<AllarenAppWindowDefinitionInfo> GetModuleWindowNativeDefinitions(AllarenAppModuleWindowDefinitionInfo moduleWindow)
    {
        AllarenGuard.ArgumentNotNull(moduleWindow, nameof(moduleWindow));
        return ToDefinitionsInfos(moduleWindow, MNativeDocumentManager.GetModuleWindowDocuments(moduleWindow.Definition.Id));
    }
    public override AllarenAppWindowDefinitionInfo? GetHiddenNativeWindowsDefinition(System.Guid windowProviderId)
    {
        // Several hidden documents may share one provider id, but only the first wrapped match is
        // returned, or null when none match.
        var documents = MNativeDocumentManager.GetHiddenDocuments().Where(x => x.ProviderId == windowProviderId);
        return ToDefinitionsInfos(null, documents).FirstOrDefault();
    }

    public override bool IsVisible(AllarenAppWindowDefinitionInfo definitionInfo) 
        => IsVisible(definitionInfo.Definition, definitionInfo.Address);
    public override bool IsVisible(IAppWindowDefinition definition, System.Uri address)
    {
        // A favorite is judged by the definition it points to, so hiding the root tab also hides
        // its favorites.
        if (definition is FavoriteWindowDefinition f)
            definition = f.RootDefinition;

        if (definition is ReportWindowDefinition || definition is ELMEVEX.App.Windows.Toolboxes.NavMenuToolbarDefinition)
            return true;

        return !AllarenSettings.CzyZakladkaJestUkrytaGlobalnie(address.ToString());
    }

    private static IEnumerable<AllarenAppWindowDefinitionInfo> GetDefinitions(AllarenAppModuleWindowDefinitionInfo? moduleWindow)
    {
        // ToList takes a snapshot of the exports before any item is yielded, and a null module
        // window passes a null key, which selects the main window's exports.
        foreach (var definition in ApplicationComponentManager.GetExports<IAppWindowDefinition>(moduleWindow?.Definition.Id.ToString()).ToList())
            yield return new AllarenAppWindowDefinitionInfo(moduleWindow, definition.Instance, definition.Location);
    }
    private static IEnumerable<AllarenAppWindowDefinitionInfo> ToDefinitionsInfos(AllarenAppModuleWindowDefinitionInfo? moduleWindow, IEnumerable<MNativeDocument> documents)
    {
        // Like GetDefinitions, this is an iterator, so the documents are read only when the result
        // is enumerated.
        foreach (var document in documents)
            yield return new AllarenAppWindowDefinitionInfo(moduleWindow, document, 
                new System.Uri($"guid://{document.ProviderId.ToString()}"));
    }
}
