/*
 * View models for the usage detail of one licensed element. LicenseCount is the licensed quantity
 * looked up from the manager, and UsedNames lists one row for each usage record. UsedCount is the
 * number of those rows.
 */
using Zalledor.UI.ViewModels;
using Zalledor.Licensing;
using System.Collections.Generic;
using System.Linq;

using Zalledor.App.Core.Resources;
using JetBrains.Annotations;
using FenraNix.UI.Annotations;
using FenraNix.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.Utils;
using System.ComponentModel;

namespace Zalledor.App.Registration.ViewModels;

public class AllarenLicenseUsesElementVM : AllarenViewModelWithSettings
{
    [UILayout(Row = 0)]
    [DisplayName("Liczba licencji")]
    public int LicenseCount { get; }
    [UILayout(Row = 0)]
    [DisplayName("Użyto")]
    public int UsedCount => UsedNames.Count;

    [UILayout(Row = 0, Column = 0)]
    [UIList(ViewType = UIListViewType.List, SelectMode = UIListSelectMode.Single, ShowMenu = false, ShowFind = true, Editable = false, ReadOnly = true, FocusedRowProperty = nameof(SelectedUsedName))]
    public BindingChildCollection<AllarenLicenseUsingElementRowVM> UsedNames { get; set; }

    private AllarenLicenseUsingElementRowVM _selectedUsedName;
    public AllarenLicenseUsingElementRowVM SelectedUsedName
    {
        get => _selectedUsedName;
        set
        {
            if (_selectedUsedName == value)
                return;
            _selectedUsedName = value;
            CallPropertyChanged(nameof(SelectedUsedName));
        }
    }

    public AllarenLicenseUsesElementVM(List<AllarenLicenseQuantityUsedModel> elementsUsed)
    {
        UsedNames = new BindingChildCollection<AllarenLicenseUsingElementRowVM>(this);
        // The product and element ids come only from the first record; an empty list passes null
        // for both and adds no rows.
        LicenseCount = AllarenLicenseManager.ElementQuantity(elementsUsed.FirstOrDefault()?.ProductId, elementsUsed.FirstOrDefault()?.ElementId);
        foreach (var x in elementsUsed)
            UsedNames.Add(new AllarenLicenseUsingElementRowVM(x));
    }
}

/// <summary>
/// Row for a single usage record, showing its UsesName as the only list column.
/// </summary>
public class AllarenLicenseUsingElementRowVM : AllarenViewModelWithSettings
{
    public AllarenLicenseQuantityUsedModel ElementUsed { get; }

    [UIListColumn(Order = 0)]
    public string Name => ElementUsed.UsesName;

    public AllarenLicenseUsingElementRowVM(AllarenLicenseQuantityUsedModel elementUsed)
    {
        ElementUsed = elementUsed;
    }
}
