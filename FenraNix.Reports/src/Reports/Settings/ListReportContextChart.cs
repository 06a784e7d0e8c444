/*
 * Named chart entry in a report context; Name notifies through SetValue, while Layout is a plain
 * auto-property hidden from the UI that raises no notification.
 */
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextChart : ListReportContextElement
    {
        #region Properties

        private string _name;
        public string Name
        {
            get => _name;
            set => this.SetValue(nameof(Name), ref _name, value);
        }

        [UIBrowsable(false)]
        public string Layout { get; set; }

        #endregion
    }
}
