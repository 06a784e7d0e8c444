/*
 * Pairs an element's name, shown in the list's one fixed-width column, with a nested view model
 * that shows its licensed and used counts.
 */
using Zalledor.Licensing;
using System.Collections.Generic;
using Zalledor.UI.ViewModels;

using Zalledor.App.Core.Resources;
using JetBrains.Annotations;
using FenraNix.UI.Annotations;
using FenraNix.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace Zalledor.App.Registration.ViewModels;

/// <summary>
/// One counted element: its name column and, underneath, its licensed versus used counts.
/// </summary>
public class AllarenLicenseUsedRowVM : AllarenViewModelWithSettings
{
    [UIListColumn(Order = 0, Size = 400, SizeMode = UIListColumnSizeMode.Absolute)]
    public string ElementName { get; }
    [UILayout(Row = 0)]
    public AllarenLicenseUsesElementVM Uses { get; }

    public AllarenLicenseUsedRowVM(string elementName, List<AllarenLicenseQuantityUsedModel> elementUsed)
    {
        ElementName = elementName;
        // The nested view model takes the licensed count from the first record's product and
        // element ids, so every record here should share them.
        Uses = new AllarenLicenseUsesElementVM(elementUsed);
    }
}
