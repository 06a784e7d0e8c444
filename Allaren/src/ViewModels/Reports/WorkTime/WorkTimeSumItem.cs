/*
 * Row view for the monthly work-time summary. It exposes the summed hour figures of a
 * WorkTimeSumModel as two-decimal "h" columns, plus the agreement type, status icon and symbol. It
 * also serves as the grid's per-cell style provider. GetCellStyle is called with a property name
 * and marks two check cells in bold red when their figure disagrees with a reference. NormHoursSum
 * is checked against NominalJobTimeHoursSum, and RealWorkedSum against NormHoursSum. Every other
 * column keeps the default font and color.
 */
using Zalledor.UI;
using System;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;
using Allaren.Helpers.Common;
using Allaren.Helpers.Extensions;
using Allaren.Helpers.PersonelHelpers;

namespace Allaren.ViewModels.Reports.WorkTime
{
    public class WorkTimeSumItem : PersonelItemView<WorkTimeSumModel>, IGridCellObjectStyleProvider
    {
        /// <summary>
        /// Builds a new style object on every call. Properties other than the two checked ones fall
        /// through with the defaults set here.
        /// </summary>
        public IGridCellStyle GetCellStyle(string propertyName)
        {
            var font = UIFont.Default;
            var color = UIColor.Default;

            if (propertyName == nameof(NormHoursSum))
            {
                // Comparing a decimal with a decimal? is lifted, so a null norm counts as
                // different and is highlighted. Example: nominal 168 and norm 160 give bold red;
                // 168 and 168 give the default style.
                if (NominalJobTimeHoursSum != NormHoursSum)
                {
                    font = UIFont.Bold;
                    color = AllarenColors.Red;
                }
            }
            else if (propertyName == nameof(RealWorkedSum))
            {
                // Both sides are nullable here. Two nulls compare equal and keep the default
                // style, while a null against a value is highlighted.
                if (NormHoursSum != RealWorkedSum)
                {
                    font = UIFont.Bold;
                    color = AllarenColors.Red;
                }
            }

            return new GridCellStyle
            {
                Font = font,
                ForeColor = color,
            };
        }

        [UIListColumn(127)]
        [DisplayName("Rok")]
        public int Year { get => Entity.Year; }

        [UIListColumn(131)]
        [DisplayName("Miesiąc")]
        public int Month { get => Entity.Month; }

        [UIListColumn(135)]
        [DisplayName("Rodzaj umowy")]
        public string AgreementType
        {
            // Maps the agreement's Type code to display text through the AgreementHelper.Types
            // dictionary. The trailing ?. gives null when no dictionary entry comes back.
            get => DictHelper<string>.GetDictModel(AgreementHelper.Types, Entity?.AgreementEntity?.Type)?.Display;
        }

        [UIListColumn(139, ColumnType = UIListColumnType.Icon, Size = 100)]
        [DisplayName("Status")]
        public AgreementStateEnum ActivIcon => Entity?.AgreementEntity.GetActiveEnum() ?? AgreementStateEnum.Other;

        [UIListColumn(143, Size = 200)]
        [DisplayName("Umowa")]
        public string AgreementSymbol
        {
            // The agreement is passed to GetSymbol as is. Only Entity is null-checked.
            get => Entity?.AgreementEntity.GetSymbol();
        }

        [UIListColumn(147)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nominalne (pełny etat)")]
        public decimal NominalHoursSum
        {
            get => Entity.NominalHoursSum;
        }

        [UIListColumn(152)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nominalne (wg wymiaru)")]
        public decimal NominalJobTimeHoursSum
        {
            get => Entity.NominalJobTimeHoursSum;
        }

        [UIListColumn(157)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Norma [porównuje do nominału wg wymiaru]")]
        public decimal? NormHoursSum
        {
            get => Entity.NormHoursSum;
        }

        [UIListColumn(162)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Przepracowane (z nadgodzinami)")]
        public decimal? WorkedHoursSum
        {
            get => Entity.WorkedHoursSum;
        }

        [UIListColumn(168)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Suma: przepracowane (bez nadgodzin) + nieobecności [porównuje do normy]")]
        public decimal? RealWorkedSum
        {
            // This value is compared with NormHoursSum in GetCellStyle, and it is itself the
            // reference for nothing else.
            get => Entity.RealWorkedSum;
        }

        [UIListColumn(174)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Urlop")]
        public decimal? LeaveAbsenceHoursSum
        {
            get => Entity.LeaveAbsenceHoursSum;
        }

        [UIListColumn(179)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Chorobowe/zasiłek (godz. wg normy na dzień)")]
        public decimal? SickAbsenceHoursSum
        {
            get => Entity.SickAbsenceHoursSum;
        }

        [UIListColumn(184)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Inne nieobecności")]
        public decimal? OtherAbsenceHoursSum
        {
            get => Entity.OtherAbsenceHoursSum;
        }

        [UIListColumn(189)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nieobecności (wszystkie)")]
        public decimal? AbsenceHoursSum
        {
            get => Entity.AbsenceHoursSum;
        }

        [UIListColumn(194)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nadgodz. bez dodatku")]
        public decimal? Overtime0HoursSum
        {
            get => Entity.Overtime0HoursSum;
        }

        [UIListColumn(199)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nadgodz. 50%")]
        public decimal? Overtime50HoursSum
        {
            get => Entity.Overtime50HoursSum;
        }

        [UIListColumn(204)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nadgodz. 100%")]
        public decimal? Overtime100HoursSum
        {
            get => Entity.Overtime100HoursSum;
        }

        [UIListColumn(209)]
        [UINumeric(DecimalPlaces = 2, Unit = "h")]
        [DisplayName("Nocne")]
        public decimal? NightHoursSum
        {
            get => Entity.NightHoursSum;
        }
    }
}
