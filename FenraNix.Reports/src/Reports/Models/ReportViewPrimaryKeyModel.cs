/*
 * Describes the key column of a report view: a trimmed key expression plus a column type name that
 * defaults to int and is resolved to a runtime Type. Such a column is always required for the root
 * view, and validation reports a type name that cannot be resolved.
 */
using System;
using System.ComponentModel;
using FenraNix.UI.Components;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public sealed class ReportViewPrimaryKeyModel : ReportViewColumnModel
    {
        [Browsable(false)]
        public override ReportViewColumnModelType ModelType => ReportViewColumnModelType.PrimaryKey;
        [IgnoreDataMember, Browsable(false)]
        public override Type Type => GetType(ColumnType);

        #region Settings: Value

        private string _primaryKey;
        [UILayout(column: 0, row: 0)]
        [System.ComponentModel.DataAnnotations.Required]
        [UIGroup("GroupSettingsValue")]
        public string PrimaryKey
        {
            get => _primaryKey;
            set => SetValue(nameof(PrimaryKey), ref _primaryKey, value?.Trim());
        }

        #endregion
        #region Settings: Settings

        [IgnoreDataMember, Browsable(false)]
        public override bool IsRequiredForRootView
        {
            // Fixed at true; assigned values are discarded, so the setting cannot be switched off.
            get => true;
            set => _ = value;
        }

        #endregion
        #region Settings: General

        private string _columnType = "int";
        [UILayout(column: 0, columnSpan: 2, row: 3)]
        [UIString(MaximumLength = 128)]
        [System.ComponentModel.DataAnnotations.Required]
        [UIGroup("GroupGeneral")]
        public string ColumnType
        {
            get => _columnType;
            set => SetValue(nameof(ColumnType), ref _columnType, value?.Trim());
        }

        #endregion


        public ReportViewPrimaryKeyModel()
        {
            DisplayName = "ID";
            // New keys start as "ID" of type int.
            ColumnType = "int";
        }


        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // The type error is added only when the base checks recorded no error.
            if (stateBuilder.StateType != DataStateType.Error)
            {
                if (Type == null)
                    stateBuilder.Add(nameof(ColumnType), DataStateType.Error, ExceptionNames.TypeNotFoundException);
            }
        }
    }
}
