/*
 * Holds the license products shown in the registration window and the focused row. The
 * parameterless constructor fills the list from the license manager. It adds a default
 * unregistered entry for each registration product that has no license. The XML constructor shows
 * one license parsed from a string and skips the manager and Refresh. Refresh rebuilds every row
 * while trying to keep the same product focused.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalledor.App.Core.Resources;
using Zalledor.App.Registration.Controllers;
using Zalledor.Licensing;
using Zalledor.UI;
using Zalledor.UI.Dialogs;
using Zalledor.UI.ViewModels;
using JetBrains.Annotations;
using FenraNix.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace Zalledor.App.Registration.ViewModels;

[UIController(typeof(AllarenLicenseRegistrationController))]
[UIWindowLayout(MinHeight = 700, Height = 700, MinWidth = 1000, Width = 1000)]
[UIDisplay(typeof(Models))]
public class AllarenLicenseRegistrationVM: FenraNix.UI.Components.TreeRelationModelBase
{
    [UIList(ViewType = UIListViewType.Details, SelectMode = UIListSelectMode.Single, ShowMenu = false, ShowFind = true, Editable = false, ReadOnly = true, FocusedRowProperty = nameof(SelectedProduct))]
    [UILayout(Row = 0, Column = 0, ColumnSizeMode = SizeMode.AbsoluteMax, ColumnSize = 300)]
    public BindingChildCollection<AllarenLicenseProductVM> Products
    {
        get => _products;
        set => SetValue(nameof(Products), ref _products, value);
    }

    [Browsable(false)]
    public AllarenLicenseProductVM SelectedProduct
    {
        get => _selectedProducts;
        set
        {
            // The change event is raised only when a different instance is assigned.
            if (_selectedProducts == value)
                return;
            _selectedProducts = value;
            CallPropertyChanged(nameof(SelectedProduct));
        }
    }

    public AllarenLicenseRegistrationVM()
    {
        Products = new BindingChildCollection<AllarenLicenseProductVM>(this);
        Refresh();
    }
    /// <summary>
    /// The XML is kept as LicenseXmlSigned next to the parsed license, and SelectedProduct stays
    /// null because no selection is made here.
    /// </summary>
    public AllarenLicenseRegistrationVM(string allarenLicenseXml)
    {
        Products = new BindingChildCollection<AllarenLicenseProductVM>(this);

        var lic = new AllarenLicenseModel()
        {
            License = AllarenLicenseHelper.XmlToLicense(allarenLicenseXml),
            LicenseXmlSigned = allarenLicenseXml
        };

        Products.Add(new AllarenLicenseProductVM(lic));
    }

    [Browsable(false)]
    public void Refresh()
    {
        // Refresh creates new row instances, so the old selection is found again by its ProductId,
        // captured before clearing.
        var selectedProductId = SelectedProduct?.ProductId;
        Products.Clear();

        #region Licenses

        List<AllarenLicenseModel> models = null;
        models = AllarenLicenseManager.AllarenLicenses;

        var registrationProducts = AllarenLicenseHelper.GetLicenseProducts();
        foreach (var product in registrationProducts)
        {
            // A registration product with no license in the list gets a default unregistered
            // license, so it still appears as a row.
            var license = AllarenLicenseHelper.GetLicense(models, product.ProductId);
            if (license is null)
                models.Add(AllarenLicenseHelper.GetDefaultUnregisterLicense(product));
        }

        // Rows are ordered by product name before they are wrapped.
        models = models.OrderBy(x => x.License.Data.ProductName).ToList();
        foreach (var model in models)
            Products.Add(new AllarenLicenseProductVM(model));

        #endregion

        // Falls back to the first row when the earlier product is gone or nothing was selected;
        // with no rows it is null.
        SelectedProduct = Products.FirstOrDefault(x => x.ProductId == selectedProductId) ?? Products.FirstOrDefault();
    }
    /// <summary>
    /// Tries three lookups in order: a row with this exact ProductId, then the first row whose
    /// license lists the id among its AlternativeProducts, then the first row. For example, an id
    /// found only as an alternative of product B selects B's row.
    /// </summary>
    public void SetSelectedProduct(string productId)
    {
        SelectedProduct = Products.FirstOrDefault(x => x.ProductId == productId);
        if (SelectedProduct is null)
            SelectedProduct = Products.FirstOrDefault(x => x.Model.License.Data.AlternativeProducts.Any(y => y.ProductId == productId));

        if (SelectedProduct is null)
            SelectedProduct = Products.FirstOrDefault();
    }

    [UsedImplicitly]
    public override string ToString()
    {
        return Models.AllarenLicenseRegistrationViewModel;
    }

    private BindingChildCollection<AllarenLicenseProductVM> _products;
    private AllarenLicenseProductVM _selectedProducts;
}
