/*
 * Finds an employee's current agreement and that agreement's current employment from the cached
 * tables, and defines the agreement kind codes and a monthly work-time totals entity. Both lookups
 * filter the cached rows, sort by start date and take the last one, so on equal start dates the
 * row later in the cache wins, and the cache is read ordered by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Allaren.DB;
using Allaren.DB.Entities;
using Allaren.Helpers.Common;

namespace Allaren.Helpers.PersonelHelpers
{
    public enum AgreementStateEnum
    {
        Active,
        Inactive,
        Other
    }

    public class AgreementHelper : BaseDictHelper<string>
    {
        private static readonly AgreementHelper s_instance = new AgreementHelper();
        public static List<DictModel<string>> Types => s_instance.DictList;

        public DictModel<string> Employment;
        public DictModel<string> Mandate;
        public DictModel<string> Work;
        public DictModel<string> B2B;

        public AgreementHelper()
        {
            Employment = new DictModel<string>("UOP", "Umowa o pracę", this);
            Mandate = new DictModel<string>("UZ", "Umowa zlecenie", this);
            Work = new DictModel<string>("UOD", "Umowa o dzieło", this);
            B2B = new DictModel<string>("B2B", "Kontrakt B2B", this);
        }

        /// <summary>The employee's agreement that started last (only the active ones if asked).</summary>
        public static Agreement GetLastAgreement(int? employeeId, bool onlyActive)
        {
            // GetActiveEnum decides activity; with onlyActive false every state counts. Example:
            // active agreements starting in January and March give the March one; if only
            // January's is active, onlyActive true gives January's.
            return CacheHelper<Agreement>.GetList()
                .Where(i => i.EmployeeId == employeeId && (!onlyActive || i.GetActiveEnum() == AgreementStateEnum.Active))
                .OrderBy(i => i.StartDate)
                .LastOrDefault();
        }

        /// <summary>
        /// Null when the employee has no active agreement.
        /// </summary>
        public static Agreement GetCurrentEmployeeAgreement(int? employeeId) => GetLastAgreement(employeeId, true);
    }

    public static class EmploymentHelper
    {
        /// <summary>The agreement's employment (working time) that started last, today or before.</summary>
        public static Employment GetCurrentEmployment(Agreement agreement)
        {
            if (agreement == null)
                return null;
            // A null StartDate counts as started, and nulls sort first, so a dated row wins once
            // it has started: rows with null and 1 March give the null row in February and the
            // March row from 1 March.
            return CacheHelper<Employment>.GetList()
                .Where(i => i.AgreementId == agreement.Id && (i.StartDate == null || i.StartDate <= DateTime.Today))
                .OrderBy(i => i.StartDate)
                .LastOrDefault();
        }
    }

    /// <summary>The work-time sums of an agreement in a month (hours).</summary>
    public class WorkTimeSumModel : BaseEntity
    {
        public int? AgreementId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal NominalHoursSum { get; set; }
        public decimal NominalJobTimeHoursSum { get; set; }
        public decimal? NormHoursSum { get; set; }
        public decimal? WorkedHoursSum { get; set; }
        public decimal? RealWorkedSum { get; set; }
        public decimal? LeaveAbsenceHoursSum { get; set; }
        public decimal? SickAbsenceHoursSum { get; set; }
        public decimal? OtherAbsenceHoursSum { get; set; }
        public decimal? AbsenceHoursSum { get; set; }
        public decimal? Overtime0HoursSum { get; set; }
        public decimal? Overtime50HoursSum { get; set; }
        public decimal? Overtime100HoursSum { get; set; }
        public decimal? NightHoursSum { get; set; }

        /// <summary>
        /// Looked up in the agreement cache on each read; null when AgreementId is null or no
        /// cached agreement has it.
        /// </summary>
        public Agreement AgreementEntity => CacheHelper<Agreement>.Get(AgreementId);
    }
}
