/*
 * Wraps one license model for the registration list and detail panel, exposing its data fields
 * read-only. Active or enabled elements are split into two child lists: those with a quantity and
 * those without. Status and kind are computed once in the constructor and cached. Those cached
 * values drive the text colours, the readability of two dates and the grid row style. A changed
 * license therefore needs a new instance before these values show the change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using FenraNix.ComponentModel;
using Zalledor.App.Core.Resources;
using Zalledor.Licensing;
using JetBrains.Annotations;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;
using FenraNix.UI;
using Zalledor.UI;
using FenraNix.Utils;

namespace Zalledor.App.Registration.ViewModels;

[UIDisplay(typeof(Models))]
public class AllarenLicenseProductVM: FenraNix.UI.Components.TreeRelationModelBase, IGridRowObjectStyleProvider
{
    [Browsable(false)]
    public virtual AllarenLicenseModel Model { get; }
    [UsedImplicitly]
    [UIGroup]
    [UILayout(Row = 0)]
    public string InfoGroup => "";
    [UsedImplicitly]
    [UIGroup]
    [UILayout(Row = 1)]
    public string LicensElementGroup => Models.AllarenLicenseProductVM_LicensElementGroup;
    [UIGroup(nameof(InfoGroup))]
    [UIListColumn(Order = 0)]
    [DisplayName("Produkt")]
    public string Product => $"{Model.License.Data.ProductName} - {AllarenDisplayHelper.GetDisplayName(_licenseKind)}";
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 0, Column = 0)]
    [DisplayName("Status licencji")]
    [UIControlBinding("ForeColor", nameof(LicenseStatusColor))]
    public string LicenseStatus => AllarenDisplayHelper.GetDisplayName(_licenseStatus);
    [Browsable(false)]
    public Color LicenseStatusColor => _licenseStatus != AllarenLicenseStatus.Registered ? Color.Red : Color.Green;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 0, Column = 1)]
    [DisplayName("Rodzaj")]
    [UIControlBinding("ForeColor", nameof(LicenseKindColor))]
    public AllarenLicenseKind LicenseKind => _licenseKind;
    /// <summary>
    /// A paid license shows red, and every other kind shows green.
    /// </summary>
    public Color LicenseKindColor => _licenseKind != AllarenLicenseKind.Paid ? Color.Green : Color.Red;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 0, Column = 2)]
    public string LicenseNumber => Model.License.Data.LicenseNumber;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 1, ColumnSpan = 2)]
    public string LicenseKey => Model.License.Data.LicenseKey;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 1, Column = 2)]
    public int ClientRecordHash => Model.License.Data.ClientRecordHash;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 2, ColumnSpan = 2)]
    public string ProductName => Model.License.Data.ProductName;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 2, Column = 2)]
    public string ProductId => Model.License.Data.ProductId;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 3, ColumnSpan = 2)]
    public string ClientName => Model.License.Data.ClientName;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 3, Column = 2)]
    public string ClientNip => Model.License.Data.ClientNip;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 4, ColumnSpan = 2)]
    public string RegisteredTo => Model.License.Data.RegisteredTo;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 4, Column = 2)]
    public DateTime Created => Model.License.Data.Created;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 5, Column = 0)]
    [UIDateTime(UIDateTimeType.ShortDate)]
    public DateTime ValidUntil => Model.License.Data.ValidUntil;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 5, Column = 1)]
    [UIDateTime(UIDateTimeType.ShortDate)]
    public DateTime UpdateUntil => Model.License.Data.UpdateUntil;
    /// <summary>
    /// The update date, and the subscription date below, can be read only for kinds other than
    /// paid.
    /// </summary>
    public bool UpdateUntilCanRead => _licenseKind != AllarenLicenseKind.Paid;
    [UIGroup(nameof(InfoGroup))]
    [UILayout(Row = 5, Column = 2)]
    [UIDateTime(UIDateTimeType.ShortDate)]
    public DateTime SubscriptionUntil => Model.License.Data.SubscriptionUntil;
    public bool SubscriptionUntilCanRead => _licenseKind != AllarenLicenseKind.Paid;
    [UIGroup(nameof(LicensElementGroup))]
    [UILayout(Row = 0, Column = 0)]
    [UIList(SelectMode = UIListSelectMode.Single, ShowMenu = false, Editable = false, ReadOnly = true)]
    public BindingChildCollection<AllarenLicenseElementQuantityVM> ElementsQuantity
    {
        get; set;
    }
    [UIGroup(nameof(LicensElementGroup))]
    [UILayout(Row = 0, Column = 1)]
    [UIList(SelectMode = UIListSelectMode.Single, ShowMenu = false, Editable = false, ReadOnly = true)]
    public BindingChildCollection<AllarenLicenseElementVM> Elements
    {
        get; set;
    }

    public AllarenLicenseProductVM(AllarenLicenseModel model)
    {
        // Model must be set first, because ProductId, used for the quantity rows below, reads it.
        Model = model;

        Elements = new BindingChildCollection<AllarenLicenseElementVM>(this);
        ElementsQuantity = new BindingChildCollection<AllarenLicenseElementQuantityVM>(this);

        // Elements that are neither active nor enabled appear in no list. The rest go here when
        // Quantity has no value and to ElementsQuantity when it has one, so each shown element
        // lands in exactly one list.
        foreach (var allarenLicenseElement in Model.License.Data.Elements.Where(x => (x.Active || x.Enable) && !x.Quantity.HasValue))
            Elements.Add(new AllarenLicenseElementVM(allarenLicenseElement));

        foreach (var allarenLicenseElement in Model.License.Data.Elements.Where(x => (x.Active || x.Enable) && x.Quantity.HasValue))
            ElementsQuantity.Add(new AllarenLicenseElementQuantityVM(ProductId, allarenLicenseElement));

        // Status and kind are cached in fields; the colour, readability and row-style members read
        // these fields rather than the model.
        _licenseStatus = AllarenLicenseHelper.LicenseStatus(model);
        _licenseKind = AllarenLicenseHelper.LicenseKind(model);
    }

    public override string ToString()
    {
        // Returns the same resource text for every product, whatever its data.
        return Models.AllarenLicenseProductVM_Licencja;
    }

    IGridRowStyle IGridRowObjectStyleProvider.GetRowStyle()
    {
        // Rows whose license is not registered get red text; returning null leaves the grid's
        // default style.
        if (_licenseStatus != AllarenLicenseStatus.Registered)
            return new GridRowStyle()
            {
                ForeColor = AllarenColors.Red
            };

        return null;
    }

    private AllarenLicenseStatus _licenseStatus;
    private AllarenLicenseKind _licenseKind;
}
