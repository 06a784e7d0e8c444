/*
 * Drives the license registration window. It imports license files into the database, writes a
 * license request file for the selected product and opens the license-usage dialog. FromFile loads
 * licenses through a manager object and validates the whole batch before saving any of them. After
 * saving, it reloads the application's license state and refreshes the view model. The OK, Apply
 * and Cancel buttons are all switched off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalledor.App.Core.Resources;
using Zalledor.App.Registration.Controllers;
using Zalledor.App.Registration.ViewModels;
using Zalledor.Licensing;
using Zalledor.UI;
using Zalledor.UI.Controllers;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FenraNix.Text;
using FenraNix.Utils;

namespace Zalledor.App.Registration.Controllers;

[UIDisplay(typeof(Models))]
public class AllarenLicenseRegistrationController : AllarenController<AllarenLicenseRegistrationVM>
{
    [UICommand]
    public void FromFile(AllarenLicenseRegistrationVM model)
    {
        string plik = null;
        // SelectFile fills plik by reference; when it returns false the command ends and nothing
        // is loaded.
        if (!AllarenUIFileManager.SelectFile(ref plik, $"{ResourcesClasses.Names.License} *.zip|*.zip|{ResourcesClasses.Names.License} *.vlic|*.vlic|{ResourcesClasses.Names.AllFiles} (*.*)|*.*||"))
            return;

        var man = new AllarenLicenseManagerLogic();
        List<AllarenLicenseModel> licenses = man.LoadFromFile(plik);
        // Validation covers every loaded license before any save, so one invalid license stops the
        // whole file from being stored.
        var errors = man.ValidateLicense(licenses);
        if (errors.Count > 0)
        {
            // The manager is reloaded from the database before the message is shown, and the
            // errors are joined with a blank line between each.
            man.ReloadFromDb();

            AllarenUIManager.ShowMessage(null, DataStateType.Error, "Licencja nie może być wczytana.\n\nPrzyczyna:\n" + String.Join("\n\n", errors));
            return;
        }

        foreach (var license in licenses)
        {
            man.SaveToDb(license);
        }

        // The licenses are saved one by one, then the global license state is reloaded before the
        // view model rebuilds its rows.
        ApplicationInfo.License.LoadFromDatabase();

        model.Refresh();
        // Focus moves to the product of the first imported license; when no row has that
        // ProductId, SelectedProduct becomes null.
        model.SelectedProduct = model.Products.FirstOrDefault(x => x.ProductId == licenses.FirstOrDefault()?.License?.Data?.ProductId);

        AllarenUIManager.ShowMessage (null, DataStateType.Information, Models.AllarenLicenseRegistrationVM_RestartAllaren);
    }
    [UICommand]
    public void SaveLicenseRequest(AllarenLicenseRegistrationVM model)
    {
        var x = AllarenLicenseHelper.LicenseRequest(model.SelectedProduct.Model);
        // A null request result ends the command before any dialog opens.
        if (x is null)
            return;

        var request = AllarenLicenseHelper.LicenseToXml(x.License);

        var name = x.License.Data.ProductName.ToIdentifier();
        var sfd = new SaveFileDialog
        {
            Filter = "(*.vlic)|*.vlic",
            Title = "Zapisz licencje",
            FileName = "ProsbaOLicencje" + name,
        };

        if (sfd.ShowDialog() == DialogResult.OK && sfd.FileName != "")
        {
            // The request is written as UTF-8 without a byte-order mark.
            File.WriteAllText(sfd.FileName, request, new UTF8Encoding(false));
        }
    }
    [DisplayName("Wykorzystanie licencji")]
    [UICommand]
    public void LicenseUsed(AllarenLicenseRegistrationVM model)
    {
        var f = new AllarenLicenseUsedVM();
        AllarenUIManager.ShowViewDialog(f);
        // The usage view model is disposed once the modal dialog returns.
        f.Dispose();
    }

    protected override bool HasOkButton => false;
    protected override bool HasApplyButton => false;
    protected override bool HasCancelButton => false;
}
