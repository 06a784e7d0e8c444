/*
 * Gives row-level logic access to the current row's values by column name, along with the view and
 * the report unit. Subclasses supply the data. A lazily created cache lives as long as the
 * context.
 */
namespace FenraNix.Reports.Logic
{
    public abstract class ReportViewValueContext
    {
        #region Fields 

        private System.Collections.Generic.Dictionary<string, object> _cahce;

        #endregion

        #region Properties

        public System.Collections.Generic.IDictionary<string, object> Cache => _cahce ?? (_cahce = new System.Collections.Generic.Dictionary<string, object>());

        public abstract int CurrentRowIndex { get; }

        public abstract Data.ReportViewInstance View { get; }

        public abstract Data.ReportUnit ListUnit { get; }

        public abstract object this[string columnName] { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The value is converted with default(T) as the fallback.
        /// </summary>
        public T GetValue<T>(string columnName) => FenraNix.Utils.DataHelper.TryChangeTypeDefault(this[columnName], default(T));

        #endregion
    }
}
