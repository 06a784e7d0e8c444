/*
 * Presents one license element as a grid row with its name, licensed quantity, quantity used and
 * expiry date. The used count is fetched from the license manager on first read and cached. Row
 * colours come from the element's active flag, quantity and expiry.
 */
using System;
using System.ComponentModel;
using Zalledor.App.Core.Resources;
using Zalledor.Licensing;
using Zalledor.UI;
using ELMEVEX.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;

namespace Zalledor.App.Registration.ViewModels;

[UIDisplay(typeof(Models))]
public class AllarenLicenseElementQuantityVM : FenraNix.UI.Components.TreeRelationModelBase, IGridRowObjectStyleProvider
{
    /// <summary>
    /// Null until the used count is first read; if the lookup returns null the field stays null, so
    /// the lookup runs again on the next read.
    /// </summary>
    private int? _quantityUsed;

    public AllarenLicenseDataElementModel Model { get; }
    public string ProductId { get; }
    public string ElementId => Model.ElementId;


    [UIListColumn(Order = 1)]
    public string Name => Model.Name;

    [UIListColumn(Order = 2)]
    public int? Quantity => Model.Quantity;

    [UIListColumn(Order = 3)]
    [DisplayName("Użyto")]
    public int? QuantityUsed => _quantityUsed ??= AllarenLicenseManager.ElementQuantityUsed(ProductId, Model.ElementId);

    [UIListColumn(Order = 4)]
    public DateTime? ValidUntil => Model.ValidUntil;


    public AllarenLicenseElementQuantityVM(string productId, AllarenLicenseDataElementModel model)
    {
        Model = model;
        ProductId = productId;
    }


    /// <summary>
    /// Inactive elements get danger-coloured text. The expiry check runs last and overwrites the
    /// background, so an element with quantity 5 and a date shows the warning colour. A null
    /// quantity fails the &gt; 0 test. Returning null means no rule applied.
    /// </summary>
    IGridRowStyle IGridRowObjectStyleProvider.GetRowStyle()
    {
        var style = new GridRowStyle();
        var modified = false;

        if (!Model.Active)
        {
            modified = true;
            style.ForeColor = AllarenColors.Danger;
        }

        if (Quantity > 0)
        {
            modified = true;
            style.BackColor = AllarenColors.Success.Lighter(0.7);
        }

        if (ValidUntil.HasValue)
        {
            modified = true;
            style.BackColor = AllarenColors.Warning.Lighter(0.7);
        }

        return modified ? style : null;
    }
}
