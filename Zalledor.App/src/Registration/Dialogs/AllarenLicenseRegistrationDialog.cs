/*
 * Legacy-mode entry point that shows one license stored as an attachment. The main parameter
 * identifies the record, the attachment content is Base64-decoded into UTF-8 license XML, and that
 * text builds a one-row view model. The dialog uses the simple controller, and Execute returns
 * true once it closes.
 */
using Zalledor.Logic.Controllers.Media;
using FenraNix.Utils;
using System.Text;
using Zalledor.App.Registration.Controllers;
using Zalledor.App.Registration.ViewModels;
using Zalledor.Data.DB;
using Zalledor.Logic;
using Zalledor.UI;
using Zalledor.UI.Dialogs.Interfaces.LegacyMode;
using FenraNix.Text;

namespace Zalledor.App.Registration.Dialogs;

[LegacyModeExport("AllarenLicenseRegistrationD")]
public class AllarenLicenseRegistrationDialog : ILegacyModeDialog
{
    public bool Execute(LegacyModeParams prms)
    {
        var licensElement = new RecordInfo(prms.MainParam);

        var ctl = ControllerService.GetController<ICZalaczniki>();
        var pliki = ctl.Zawartosc(licensElement.ID);
        var sb = Base64Encoder.Decode(pliki, Base64CharacterSet.Standard);
        var asd = Encoding.UTF8.GetString(sb);

        var f = new AllarenLicenseRegistrationVM(asd);

        AllarenUIManager.ShowViewDialog(f, new AllarenLicenseRegistrationSimpleController());

        return true;
    }
}
