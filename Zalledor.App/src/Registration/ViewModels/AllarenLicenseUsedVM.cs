/*
 * Lists license element usage, one row for each distinct product and element pair returned by
 * AllarenLicenseManager.ElementUsed. The focused row is tracked in SelectedLicense.
 */
using System.Linq;
using Zalledor.App.Registration.Controllers;
using Zalledor.Licensing;
using Zalledor.UI.ViewModels;

using Zalledor.App.Core.Resources;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace Zalledor.App.Registration.ViewModels;

[UIController(typeof(AllarenLicenseUsedController))]
public class AllarenLicenseUsedVM : AllarenViewModelWithSettings
{
    [UIList(ViewType = UIListViewType.Details, SelectMode = UIListSelectMode.Single, ShowMenu = false, ShowFind = true, Editable = false, ReadOnly = true, FocusedRowProperty = nameof(SelectedLicense))]
    [UILayout(Row = 0, Column = 0)]
    public BindingChildCollection<AllarenLicenseUsedRowVM> Licenses { get; set; }

    private AllarenLicenseUsedRowVM _selectedLicense;
    public AllarenLicenseUsedRowVM SelectedLicense
    {
        get => _selectedLicense;
        set
        {
            if (_selectedLicense == value)
                return;
            _selectedLicense = value;
            CallPropertyChanged(nameof(SelectedLicense));
        }
    }

    public AllarenLicenseUsedVM()
    {
        Licenses = new BindingChildCollection<AllarenLicenseUsedRowVM>(this);

        var list = AllarenLicenseManager.ElementUsed();
        // Groups on the (ProductId, ElementId) tuple, so three usage records for the same product
        // and element become one row carrying all three.
        var groupList = list.GroupBy(x => (x.ProductId, x.ElementId));
        foreach (var x in groupList)
        {
            // The row name comes from the group's first record; a null ElementName becomes an
            // empty string.
            Licenses.Add(new AllarenLicenseUsedRowVM(x.FirstOrDefault()?.ElementName ?? "", x.ToList()));
        }
    }
    public override string ToString()
    {
        return Names.AllarenLicenseUsedVM_ToString_Wykorzystanie_licencji;
    }
}
