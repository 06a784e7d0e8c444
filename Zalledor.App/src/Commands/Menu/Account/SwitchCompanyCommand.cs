/*
 * Lets the user pick a company from a list and switch the application to it. Execute shows
 * SwitchCompanyViewModel in a dynamic window and returns on any non-true result. Otherwise it
 * calls AllarenApp.SwitchCompany, but only when a company is chosen and it differs from the
 * current one. The view model loads its list from tb_firma on first access to CompanyDataSource.
 * Its constructor reads that list to preselect the first company other than the current one.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;
using Zalledor.Logic.DTO;
using Zalledor.UI;
using FenraNix.UI.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zalledor.App.Commands.Menu.Account
{
    [AllarenAppCommandExport]
    internal class SwitchCompanyCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuKonto;
        public override string Caption => App.Resources.Names.SwitchCompanyCommand;
        public override object Image => null;
        public override float Order => 1;

        public override void Execute()
        {
            var vm = new SwitchCompanyViewModel();
            // The window is disposed before the switch runs, and the selection is read from vm
            // afterwards.
            using (var dialog = AllarenUIManager.CreateDynamicWindow(vm))
                if (dialog.ShowDialog() != true)
                    return;

            // Null means nothing was chosen, and equality with CompanyID means no change; both
            // skip the switch.
            if (vm.SwitchToCompanyId != null && vm.SwitchToCompanyId != AllarenAppContext.CompanyID)
                AllarenApp.SwitchCompany(vm.SwitchToCompanyId.Value);
        }


        [UIWindowLayout(MinWidth = 350, MinHeight = 138)]
        [UIDisplay(typeof(Resources.Models))]
        [UIController]
        [DefaultProperty(nameof(SwitchCompanyViewModel.SwitchToCompanyId))]
        private class SwitchCompanyViewModel
        {
            private IList<RekordDTO> _companyDataSource;

            [UILayout(0)]
            [UIDictionary(nameof(CompanyDataSource), ValueMember = nameof(RekordDTO.ID), DisplayMember = nameof(RekordDTO.Kod))]
            public int? CurrentCompanyId { get; }

            [UILayout(0)]
            [UIDictionary(nameof(CompanyDataSource), ValueMember = nameof(RekordDTO.ID), DisplayMember = nameof(RekordDTO.Kod))]
            public int? SwitchToCompanyId { get; set; }
            [Browsable(false)]
            public IList<RekordDTO> CompanyDataSource
            {
                get
                {
                    // The query runs once per view-model instance. Later reads return the cached
                    // list, even if it is empty.
                    if (_companyDataSource == null)
                    {
                        var tables = string.Empty;
                        // Jeśli pracownik ma uprawnienie do wszystkich firm zapytanie jest szybsze, nie potrzeba tej tabeli
                        if (!UserInfo.HasPermission(ePracownikUprawnienie.WszystkieFirmy))
                            tables = $" JOIN ts_seriepracownikow AS sp ON (sp.fm_index=f.fm_index AND sp.p_idpracownika={AllarenAppContext.UserID})";

                        // The subquery maps each visible firm to its fm_idcentrali. Without
                        // WszystkieFirmy, only firms linked to this user in ts_seriepracownikow
                        // count. The outer filter keeps rows whose fm_flagacentr has bit 1 set, so
                        // a flag of 3 passes and a flag of 2 does not.
                        var sql = "SELECT fm_index AS \"ID\", fm_nazwaskr AS \"Kod\" FROM tb_firma " +
                            "WHERE fm_index IN (SELECT f.fm_idcentrali FROM tb_firma AS f " + tables +
                            ") AND fm_flagacentr&1=1";

                        _companyDataSource = DbManager.Execute<RekordDTO>(sql, AllarenAppContext.UserID);
                    }
                    return _companyDataSource;
                }
            }

            public SwitchCompanyViewModel()
            {
                CurrentCompanyId = AllarenAppContext.CompanyID;
                // Picks the first listed ID that differs from the current company. If there is
                // none, SwitchToCompanyId stays null and Execute does nothing.
                SwitchToCompanyId = CompanyDataSource.FirstOrDefault(x => AllarenAppContext.CompanyID != x.ID)?.ID;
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
                return App.Resources.Names.SwitchCompanyCommand;
            }
        }
    }
}
