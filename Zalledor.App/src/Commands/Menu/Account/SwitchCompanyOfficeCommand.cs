/*
 * Lets the user pick a company office, or all offices, and switch to it. After a true dialog
 * result, Execute calls AllarenApp.SwitchCompanyOffice whenever the chosen value differs from
 * CompanyOfficeID, including when the choice is null. The view model builds its option list
 * lazily: a null entry captioned as all offices comes first, followed by the query rows. The
 * constructor uses this list to preselect the first option that differs from the current office.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Attributes;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zalledor.App.Commands.Menu.Account
{
    [AllarenAppCommandExport]
    internal class SwitchCompanyOfficeCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuKonto;
        public override string Caption => Names.SwitchCompanyOffice;
        public override object Image => null;
        public override float Order => 2;

        public override void Execute()
        {
            var vm = new SwitchCompanyOfficeViewModel();
            using (var dialog = AllarenUIManager.CreateDynamicWindow(vm))
                if (dialog.ShowDialog() != true)
                    return;

            // Null is a valid target here because it is the all-offices entry. For example, with a
            // current office of 5 and a choice of null, SwitchCompanyOffice(null) is called.
            if (vm.SwitchToCompanyOfficeId != AllarenAppContext.CompanyOfficeID)
                AllarenApp.SwitchCompanyOffice(vm.SwitchToCompanyOfficeId);
        }


        [UIWindowLayout(MinWidth = 350, MinHeight = 138)]
        [UIDisplay(typeof(Resources.Models))]
        [UIController]
        [DefaultProperty(nameof(SwitchCompanyOfficeViewModel.SwitchToCompanyOfficeId))]
        private class SwitchCompanyOfficeViewModel
        {
            private List<ValueWithCaption> _companyDataSource;

            [UILayout(0)]
            [UIDictionary(nameof(CompanyOfficeDataSource), ValueMember = nameof(ValueWithCaption.Value), DisplayMember = nameof(ValueWithCaption.Caption))]
            public int? CurrentCompanyOfficeId { get; }

            [UILayout(0)]
            [UIDictionary(nameof(CompanyOfficeDataSource), ValueMember = nameof(ValueWithCaption.Value), DisplayMember = nameof(ValueWithCaption.Caption))]
            public int? SwitchToCompanyOfficeId { get; set; }
            [Browsable(false)]
            public IList<ValueWithCaption> CompanyOfficeDataSource
            {
                get
                {
                    // Built once per instance and then cached. The null-valued all-offices entry
                    // is always first, even when the query returns no rows.
                    if (_companyDataSource == null)
                    {
                        var tables = string.Empty;
                        // Jeśli pracownik ma uprawnienie do wszystkich firm zapytanie jest szybsze, nie potrzeba tej tabeli
                        if (!UserInfo.HasPermission(ePracownikUprawnienie.WszystkieFirmy))
                            tables = $" JOIN ts_seriepracownikow AS sp ON (sp.fm_index=f.fm_index AND sp.p_idpracownika={AllarenAppContext.UserID})";

                        // Keeps firms whose fm_flagacentr lacks bit 1, so a flag of 2 passes and a
                        // flag of 3 does not, which is the opposite of the company list. Without
                        // WszystkieFirmy it also restricts to firms linked to this user. Rows are
                        // ordered by short name, descending.
                        var sql = "SELECT fm_index AS \"ID\", fm_nazwaskr AS \"Kod\" FROM tb_firma "
                            + " WHERE fm_index IN (SELECT f.fm_index FROM tb_firma AS f " + tables + ") AND fm_flagacentr&1<>1" // Wszystkie firmy
                            + " ORDER BY fm_nazwaskr DESC";

                        var queryResult = DbManager.Execute(sql, AllarenAppContext.UserID);
                        _companyDataSource = new List<ValueWithCaption>();
                        _companyDataSource.Add(new ValueWithCaption(null, Zalledor.App.Core.Resources.Models.SwitchCompanyOfficeViewModel_CompanyOfficeDataSource_Wszystkie_oddzialy));
                        // Column 0 is read as the int value and column 1 as the caption, matching
                        // the SELECT order.
                        for (int i = 0; i < queryResult.RowCount; i++)
                            _companyDataSource.Add(new ValueWithCaption(queryResult.GetValue<int>(i, 0), queryResult.GetValue<string>(i, 1)));

                    }
                    return _companyDataSource;
                }
            }

            public SwitchCompanyOfficeViewModel()
            {
                CurrentCompanyOfficeId = AllarenAppContext.CompanyOfficeID;
                // If the current office is set, for example 5, the leading null entry already
                // differs from it and is preselected. If the current office is null, the first
                // query row is chosen, or null when there are no rows.
                SwitchToCompanyOfficeId = (int?)CompanyOfficeDataSource.FirstOrDefault(x => AllarenAppContext.CompanyOfficeID != (int?)x.Value)?.Value;
            }

            public void Switch()
            {
            }
            [UIDisplay(typeof(Zalledor.UI.Core.Resources.Names))]
            public void Cancel()
            {
            }
            public override string ToString()
            {
                return Names.SwitchCompanyOffice;
            }
        }
    }
}
