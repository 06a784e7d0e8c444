using System;

namespace FenraNix.Reports.Models
{
    /// <summary>
    /// Suspends change handling of a layout while it is built.
    /// </summary>
    public interface IReportLayoutSuspender
    {
        bool IsSuspended { get; }
        IDisposable CreateSuspendObject();
    }
}
