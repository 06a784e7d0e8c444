/*
 * Plain settable holder for a type, optional payroll definition and main agreement ids, and a year
 * and month.
 */
using Allaren.DB.Entities;
using System;

namespace Allaren.ViewModels.Settings.OpeningViewModels
{
    public class OpeningInfo
    {
        public string Type { get; set; }
        public int? PayrollDefId { get; set; }
        public int? MainAgreementId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
