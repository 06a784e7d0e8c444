/*
 * Main menu window that opens the application's modules. Its header shows version info, only once
 * a company is selected, and company data. Each command in the Kadry i płace region first calls
 * SessionData.UpdateData(false), then wraps a module list view in a CrumbBarViewModel and shows it
 * as a modal dialog. The DEBUG region holds panel commands that open declaration and report views,
 * print for fixed cached employees, offer a terminal test menu and open a drag-and-drop example.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.Helpers.Common;
using Allaren.Helpers.Print;
using Allaren.ViewModels.Common.Controllers;
using Allaren.Logic.Start;
using Allaren.ViewModels.Comp;
using Allaren.ViewModels.Declarations;
using Allaren.ViewModels.Payments;
using Allaren.ViewModels.Personel.EmployeeViewModels;
using Allaren.ViewModels.Reports.GUS.Z06;
using Allaren.ViewModels.Settings;
using Allaren.ViewModels.Examples;
using Allaren.ViewModels.Reports;
using Allaren.ViewModels.Reports.Personel.Bailiff;
using Allaren.ViewModels.Reports.Pfron;
using static Allaren.Helpers.Print.PaymentPrintHelper;
using static Allaren.Helpers.Print.WorkTimePrintHelper;

namespace Allaren.ViewModels.App
{
    [UIController]
    [UIWindowLayout(MinWidth = 800, MinHeight = 300)]
    [UIWindow(UIWindowType.Window)]
    class DebugMenuViewModel : BaseViewModel
    {
        public DebugMenuViewModel()
        {
        }

        [UILayout(0, 0)]
        [UILabel(Show = false)]
        [UIText]
        public string Text
        {
            // With no current company the text is empty, and SessionHelper is not asked for
            // version info.
            get
            {
                if (SessionHelper.CurrentCompanyId != null)
                    return SessionHelper.GetVersionInfo();
                else
                    return String.Empty;
            }
        }

        [UILayout(0, 1)]
        [UILabel(Show = false)]
        [UIText]
        public string Company => SessionHelper.GetCompanyData();

        #region Kadry i płace

        [UICommand(UICommandSection.Common, order: 50), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Users)), DisplayName("Kadry")]
        public void PersonelCrumbBarCommand()
        {
            // The update runs before the list view is built, so the view is constructed after it;
            // every crumb-bar command in this region keeps the same order.
            SessionData.UpdateData(false);
            var viewModel = new CrumbBarViewModel(new PersonelDTAListView(new EmployeeModel() { CanRichData = true }, null));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 60), DisplayName("Ewid. czasu pracy")]
        public void PersonelECPCrumbBarCommand()
        {
            SessionData.UpdateData(false);
            var viewModel = new CrumbBarViewModel(new PersonelECPListView(new EmployeeModel() { CanRichData = true }, null));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 69), DisplayName("Kontrakty B2B")]
        public void B2BCrumbBarCommand()
        {
            SessionData.UpdateData(false);
            // Differs from the two commands above only in the list view type and the extra
            // GetB2BOnly flag on the employee model.
            var viewModel = new CrumbBarViewModel(new B2BListView(new EmployeeModel() { CanRichData = true, GetB2BOnly = true }, null));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 78), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Board)), DisplayName("Płace")]
        public void PaymentCrumbBarCommand()
        {
            SessionData.UpdateData(false);
            var viewModel = new CrumbBarViewModel(new PayrollListView(null));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 88), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Documentation)), DisplayName("Zestawienia")]
        public void RaportsCrumbBarCommand()
        {
            SessionData.UpdateData(false);
            var viewModel = new CrumbBarViewModel(new ReportsList());
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 98), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Task)), DisplayName("Deklaracje ZUS")]
        public void ZUSDocCommand()
        {
            SessionData.UpdateData(false);
            var viewModel = new CrumbBarViewModel(new ZusDocListView(null, false));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        [UICommand(UICommandSection.Common, order: 108), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Settings)), DisplayName("Ustawienia")]
        public void SettingsCrumbBarCommand()
        {
            SessionData.UpdateData(false);
            // The settings view opens on the SYSTEM entry of SettingsMenuEnum.
            var viewModel = new CrumbBarViewModel(new SettingsViewModel(SettingsMenuEnum.SYSTEM));
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        #endregion Kadry i płace

        #region DEBUG

        [UICommand(UICommandSection.InPanel, 118), DisplayName("Deklaracje: PFRON")]
        public void DeclarationPfron()
        {
            var pfron = new PfronDoc();
            var pfronController = new PfronDocListView(pfron);
            // Unlike the crumb-bar commands, this skips the session update and shows the view
            // through ShowView instead of ShowViewDialog.
            AllarenUIManager.ShowView(pfronController, null);
        }

        [UICommand(UICommandSection.InPanel, 129), DisplayName("Zestawienia: GUS/Z06")]
        public IUICommandResult RaportGusZ06()
        {
            var viewModel = new GusZ06RegisterView();
            // Instead of showing the window itself, this returns a ShowWindow result through the
            // command's IUICommandResult.
            return UICommand.ShowWindow(viewModel);
        }

        [UICommand(UICommandSection.InPanel, 137), DisplayName("Zestawienia: PFRON")]
        public void RaportPfron()
        {
            var vm = new PfronRegisterView();
            AllarenUIManager.ShowView(vm);
        }

        [UICommand(UICommandSection.InPanel, 145), DisplayName("Zestawienia: Pożyczki")]
        public void RaportLoans()
        {
            var vm = new BailiffLoansRegisterView();
            AllarenUIManager.ShowView(vm);
        }

        [UICommand(UICommandSection.InPanel, 153), DisplayName("Zestawienia: Potrącenia komornicze")]
        public void RaportBailiffs()
        {
            var vm = new BailiffDeductionsRegisterView();
            AllarenUIManager.ShowView(vm);
        }

        [UICommand(UICommandSection.InPanel, 161), DisplayName("Wydruk: Info o emerycie")]
        public void PrintWorkTimeYear()
        {
            // Fetches the cached employee with the fixed id 29, not a user selection, and passes
            // it straight to PrintInformacjaOZarobkachEmerytaRencicsty.
            var Employee = CacheHelper<EmployeeModel>.Get(29);
            PrintInformacjaOZarobkachEmerytaRencicsty(Employee);
        }

        [UICommand(UICommandSection.InPanel, 170), AllarenUIIcon(nameof(AllarenIcons.ToolTaking)), DisplayName("Terminal")]
        public IUICommandResult TestMwTerminalCheckConnection()
        {
            // Returns a menu rather than acting directly; each of the three items creates a new
            // UnaHrTerminalTestMW when chosen and calls the matching PueZusImport method on it.
            var m = new UIMenu();
            m.Items.Add(new UIMenuItem("PueZusImportCheckConnection", () => new UnaHrTerminalTestMW().PueZusImportCheckConnection()));
            m.Items.Add(new UIMenuItem("PueZusImportOpenOnline", () => new UnaHrTerminalTestMW().PueZusImportOpenOnline()));
            m.Items.Add(new UIMenuItem("PueZusImportOpenOffline", () => new UnaHrTerminalTestMW().PueZusImportOpenOffline()));
            return m;
        }

        [UICommand(UICommandSection.InPanel, 183), DisplayName("Wydruk: Ewidencja roczna (czas pracy)")]
        public void PrintEmployeeInfoZus()
        {
            // Uses the cached employee with the fixed id 1, regardless of any selection.
            var Employee = CacheHelper<EmployeeModel>.Get(1);
            // Fills AgreementEntity on the fetched employee from GetLastAgreement(Employee.Id,
            // true) before it is printed.
            Employee.AgreementEntity = Allaren.Helpers.PersonelHelpers.AgreementHelper.GetLastAgreement(Employee.Id, true);

            var employees = new List<Allaren.ViewModels.Personel.EmployeeViewModels.EmployeeItemView>();
            // PrintCzasPracyWRoku takes a list of item views, so the single employee is wrapped in
            // one EmployeeItemView.
            employees.Add(new Allaren.ViewModels.Personel.EmployeeViewModels.EmployeeItemView() { Entity = Employee });
            PrintCzasPracyWRoku(employees);
        }

        [UICommand(UICommandSection.Common, 202), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Technology)), DisplayName("Przykłady")]
        public void ExamplesCrumbBarCommand()
        {
            // Sits in the Common section although it is in the DEBUG region, and unlike the other
            // Common commands it skips both the session update and the crumb bar.
            var viewModel = new DragDropExample();
            AllarenUIManager.ShowViewDialog(viewModel);
        }

        #endregion DEBUG

        public override string ToString()
        {
            return "UnaHr menu";
        }
    }
}
