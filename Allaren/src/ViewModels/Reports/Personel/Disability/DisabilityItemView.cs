/*
 * Row view for the employee disability report. Most columns read the disability record and its
 * code entities null-safely. The work-time column looks up the employee's current agreement and
 * then its current employment on first read, and caches the result in _workTime.
 */
using Zalledor.UI;
using System;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Filters;
using Allaren.ViewModels.Common.Components;
using Allaren.Helpers.Extensions;
using Allaren.HrDB;
using Allaren.Helpers.PersonelHelpers;

namespace Allaren.ViewModels.Reports.Personel.Disability
{
    public class DisabilityItemView : PersonelItemView<EmployeeDisability>
    {
        /// <summary>
        /// Cache for EmploymentWorkTime. Null means not yet computed.
        /// </summary>
        private string _workTime;

        [UIListColumn(12)]
        [DisplayName("PESEL")]
        public string Pesel { get => Entity?.EmployeeModelEntity?.Pesel; }

        [UIListColumn(16)]
        [DisplayName("Wymiar zatrudnienia")]
        public string EmploymentWorkTime
        {
            get
            {
                // After the first read this is never null, so the helper lookups run at most once
                // per row object.
                if (_workTime != null)
                    return _workTime;

                var agreement = AgreementHelper.GetCurrentEmployeeAgreement(Entity?.EmployeeModelEntity?.Id);
                var employment = EmploymentHelper.GetCurrentEmployment(agreement);

                // "?" is stored when no current employment or job time is found. A failed lookup
                // is therefore cached too and not retried.
                return _workTime ?? (_workTime = employment?.JobTime ?? "?");
            }
        }


        [UIListColumn(29)]
        [DisplayName("Od dnia")]
        [UIDateTime(UIDateTimeType.Date)]
        public DateTime? DisabilityStart { get => Entity?.StartDate; }

        [UIListColumn(34)]
        [DisplayName("Do dnia")]
        [UIDateTime(UIDateTimeType.Date)]
        public DateTime? DisabilityEnd { get => Entity?.EndDate; }

        [UIListColumn(39, Hidden = true)]
        [DisplayName("Stopień - kod")]
        public string DisabilityCode { get => Entity?.DisabilityCodeEntity?.Code; }

        [UIListColumn(43)]
        [DisplayName("Stopień")]
        public string Disability { get => Entity?.DisabilityCodeEntity?.ShortName; }

        [UIListColumn(47, Hidden = true)]
        [DisplayName("Stopień - opis")]
        public string DisabilityDesc { get => Entity?.DisabilityCodeEntity?.Description; }

        [UIListColumn(51)]
        [DisplayName("Czy ma specjalne schorzenia")]
        public bool? IsDisabilitySpecial { get => Entity?.SpecialDisease; }

        [UIListColumn(55, Hidden = true)]
        [DisplayName("Specjalne schorzenie")]
        public string DisabilitySpecialDesc { get => Entity?.DisabilitySpecialCodeEntity?.Description; }

        [UIListColumn(59, Hidden = true)]
        [DisplayName("Specjalne schorzenie - kod")]
        public string DisabilitySpecialCode { get => Entity?.DisabilitySpecialCodeEntity?.Code; }

        [UIListColumn(63)]
        [DisplayName("Ilość godzin roboczych na dzień")]
        public decimal? HoursPerDay { get => Entity.HoursPerDay; }

        [UIListColumn(67)]
        [DisplayName("Ilość dni dodatkowego urlopu")]
        public decimal? DisabilityLeaveDays { get => Entity.DisabilityLeaveDays; }
    }
}
