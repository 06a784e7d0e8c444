/*
 * Describes a view column that refers to another view: the user names a source view and enters a
 * foreign key expression. Validation checks that the named view exists and is of Source type.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public class ReportViewForeignKeyModel : ReportViewColumnModel
    {
        [IgnoreDataMember]
        public override ReportViewColumnModelType ModelType => ReportViewColumnModelType.ForeignKey;
        /// <summary>
        /// When ForeignKey is an identifier, the literal "true" gives bool, and any other
        /// identifier gives the key type of the view named by ForeignViewName, or null if that view
        /// or its key is missing. A non-identifier ForeignKey gives bool.
        /// </summary>
        [IgnoreDataMember, Browsable(false)]
        public override Type Type => ForeignKey.IsIdentifier() ? ForeignKey == "true" ? typeof(bool) : GetView(ForeignViewName)?.Key?.Type : typeof(bool);

        #region Settings: Value

        private string _foreignViewName;
        [UILayout(column: 0, row: 2)]
        [System.ComponentModel.DataAnnotations.Required]
        [UIGroup("GroupSettingsValue")]
        public string ForeignViewName
        {
            get => _foreignViewName;
            // Stored in identifier form, so GetView lookups use the normalized name.
            set => SetValue(nameof(ForeignViewName), ref _foreignViewName, value.ToIdentifier());
        }

        private string _foreignKey;
        [UILayout(column: 0, row: 0)]
        [UIString(UIStringType.MultiLine)]
        [System.ComponentModel.DataAnnotations.Required]
        [UIGroup("GroupSettingsValue")]
        public virtual string ForeignKey
        {
            get => _foreignKey;
            set => SetValue(nameof(ForeignKey), ref _foreignKey, value?.Trim());
        }

        #endregion
        #region Settings: Settings

        private bool _isRequiredForRootView;
        [UILayout(row: 0)]
        [UIGroup("GroupSettingsSettings")]
        public override bool IsRequiredForRootView
        {
            get => _isRequiredForRootView;
            set => SetValue("IsRequiredForRootList", ref _isRequiredForRootView, value);
        }

        #endregion


        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // A blank name is left to the Required check; only a filled-in name is looked up.
            if (!string.IsNullOrWhiteSpace(ForeignViewName))
            {
                var foreignView = GetView(ForeignViewName);
                if (foreignView == null || foreignView.Type != ReportViewType.Source)
                    stateBuilder.Add(nameof(ForeignViewName), DataStateType.Error, "Foreign view not found or is not source type!");
            }
        }
    }
}
