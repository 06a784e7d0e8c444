/*
 * Pairs a grid context with optional chart templates for a report view. DataClone copies both.
 */
using System.Runtime.Serialization;
using FenraNix.Reports.Settings;

namespace FenraNix.Reports.Models
{
    public sealed class ReportViewTemplate
    {
        public ListReportContext GridContext { get; set; }
        /// <summary>
        /// The chart templates are left out of data-contract serialization, so a deserialized
        /// template has null Charts.
        /// </summary>
        [IgnoreDataMember]
        public ChartTemplate[] Charts { get; set; }

        internal ReportViewTemplate DataClone()
        {
            var instance = new ReportViewTemplate();

            // The grid context is cloned through CloneData, and the result is cast back to
            // ListReportContext.
            instance.GridContext = (ListReportContext)GridContext.CloneData();

            // A null chart array stays null in the clone. Otherwise each chart is copied into a
            // new ChartTemplate, so editing the clone leaves the original unchanged.
            if (Charts != null)
            {
                instance.Charts = new ChartTemplate[Charts.Length];

                for (var i = 0; i < Charts.Length; i++)
                    instance.Charts[i] = new ChartTemplate { Name = Charts[i].Name, Layout = Charts[i].Layout };
            }

            return instance;
        }
    }
}
