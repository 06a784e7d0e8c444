/*
 * Stores a named pivot; Name is set through SetValue, while Layout is a plain string property
 * marked not browsable in the UI.
 */
using System;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextPivot : ListReportContextElement
    {
        #region Fields

        private string _name;

        #endregion
        #region Properties

        public string Name
        {
            get => _name;
            set => SetValue(nameof(Name), ref _name, value);
        }
        [UIBrowsable(false)]
        public String Layout { get; set; }

        #endregion
    }
}
