/*
 * One row of a step's field map. It holds an API field taken from a PropertyModel, whether that
 * field is required, its type name and the file column it is read from. A color shows the mapping
 * state, and an active preprocessor locks the column name and shows an icon.
 */
using Zalledor.UI;
using ImportPlugin.Models.Properties;
using System;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    public class StepFieldMapRow
    {
        #region Properties

        [UIListColumn(0), DisplayName("Pole w API")]
        public string ApiFieldName { get; private set; }
        public UIColor ApiFieldNameColor => GetColor();


        [UIListColumn(1), DisplayName("Wymagane")]
        public bool IsReqired { get; private set; }
        public UIColor IsReqiredColor => GetColor();


        [UIListColumn(2), DisplayName("Typ")]
        public string TypeName { get; private set; }
        public UIColor TypeNameColor => GetColor();


        [UIListColumn(3), DisplayName("Nazwa w pliku")]
        public string FieldColumnName { get; set; }
        public UIColor FieldColumnNameColor => GetColor();
        /// <summary>
        /// The icon appears only while a preprocessor is active, marking values that come from
        /// preprocessing.
        /// </summary>
        public object FieldColumnNameIcon => IsPreprocessorActive ? AllarenIcons.Procedure : null;
        /// <summary>
        /// While a preprocessor is active, the file column name cannot be edited.
        /// </summary>
        public bool FieldColumnNameCanWrite => !IsPreprocessorActive;

        [UIListColumn(4, Hidden = true), DisplayName("Przetwarzanie wstępne")]
        public bool IsPreprocessorActive { get; set; }
        public UIColor IsPreprocessorActiveColor => GetColor();

        #endregion
        #region Methods
        /// <summary>
        /// Preprocessing takes priority over a mapping: blue when a preprocessor is active, green
        /// when a column name is set, otherwise the default color. Every column shares this color.
        /// </summary>
        private UIColor GetColor()
        {
            if (IsPreprocessorActive)
                return UIColors.Blue;
            else if (!String.IsNullOrEmpty(FieldColumnName))
                return UIColors.Green;
            else
                return UIColors.Default;
        }
        /// <summary>
        /// Fills only the read-only API side and leaves FieldColumnName and IsPreprocessorActive
        /// unchanged.
        /// </summary>
        public void FromPropertyModel(PropertyModel propertyModel)
        {
            ApiFieldName = propertyModel.Path;
            IsReqired = propertyModel.IsApiRequred;
            TypeName = propertyModel.PropertyType.Name;
        }

        public StepFieldMapRow() { }
        public StepFieldMapRow(PropertyModel propertyModel, bool hasActivePreprocessor = false)
        {
            FromPropertyModel(propertyModel);
            // Set after the API fields, so a new row starts without a column name and shows blue
            // when preprocessing is active, otherwise the default color.
            IsPreprocessorActive = hasActivePreprocessor;
        }

        #endregion
    }
}
