/*
 * Presents one license element as a grid row with its enable flag in a 50-wide fixed column, its
 * name and its expiry date. Row colours come from the element's active flag, enable flag and
 * expiry.
 */
using System;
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
public class AllarenLicenseElementVM : FenraNix.UI.Components.TreeRelationModelBase, IGridRowObjectStyleProvider
{
    public AllarenLicenseDataElementModel Model { get; }
    public string ElementId => Model.ElementId;


    [UIListColumn(Order = 0, SizeMode = UIListColumnSizeMode.Fixed, Size = 50)]
    public bool Enable => Model.Enable;

    [UIListColumn(Order = 1)]
    public string Name => Model.Name;

    [UIListColumn(Order = 2)]
    public DateTime? ValidUntil => Model.ValidUntil;


    public AllarenLicenseElementVM(AllarenLicenseDataElementModel model)
    {
        Model = model;
    }


    /// <summary>
    /// Inactive elements get danger-coloured text. The expiry check runs after the enable check, so
    /// an enabled element with a date gets the warning background instead of the success one.
    /// Returning null leaves the row unstyled.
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

        if (Enable)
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
