/*
 * Holds one grid track size as a unit type and a numeric value, with change-notifying setters.
 */
using FenraNix.UI;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Models
{
    public sealed class ReportLayoutLength : ReportModelBase
    {
        #region Fields

        private GridUnitType _unitType;
        private double _value;

        #endregion

        #region Properties

        public GridUnitType UnitType
        {
            get => _unitType;
            set => SetValue(nameof(UnitType), ref _unitType, value);
        }
        public double Value
        {
            get => _value;
            set => SetValue(nameof(Value), ref _value, value);
        }

        #endregion

        #region Initialize

        public ReportLayoutLength() { }

        /// <summary>
        /// Both fields are written directly, so construction raises no change notification.
        /// </summary>
        public ReportLayoutLength(GridUnitType unitType, double value)
        {
            _unitType = unitType;
            _value = value;
        }

        internal ReportLayoutLength Clone()
        {
            return new ReportLayoutLength
            {
                _unitType = _unitType,
                _value = _value
            };
        }

        #endregion
    }
}
