/*
 * Holds one layout length as a grid unit type and a numeric value, shown as two list columns in
 * the same layout row. Both setters go through SetValue from the tree relation base class.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.UI.ViewModels
{
    class ReportLayoutLengthViewModel : TreeRelationModelBase
    {
        GridUnitType _unitType;
        double _value;

        [UILayout(0, 0)]
        [UIListColumn(169)]
        public GridUnitType UnitType
        {
            get => _unitType;
            set => SetValue(ref _unitType, value);
        }
        [UILayout(0, 1)]
        [UIListColumn(177)]
        public double Value
        {
            get => _value;
            set => SetValue(ref _value, value);
        }
    }
}
