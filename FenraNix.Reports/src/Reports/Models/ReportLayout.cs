/*
 * Holds a report layout's root component and a nestable suspension count. CreateSuspendObject
 * increments the count, and disposing the returned object decrements it. IsSuspended stays true
 * until every suspender has been disposed. Clone deep-copies the root component but not the
 * suspension state.
 */
using System;

namespace FenraNix.Reports.Models
{
    public class ReportLayout : ReportModelBase, IReportLayoutSuspender
    {
        #region ReportLayoutSuspender 

        private class Suspender : IDisposable
        {
            private ReportLayout m_owner;

            public Suspender(ReportLayout owner)
            {
                m_owner = owner;
                m_owner.m_suspendCount++;
            }
            /// <summary>
            /// The finalizer runs the same release as Dispose, so a suspender that is never
            /// disposed still decrements the count once it is collected.
            /// </summary>
            ~Suspender() => Dispose(false);

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Clearing the owner reference makes repeated Dispose calls, or a Dispose followed by
            /// the finalizer, decrement the count only once.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (m_owner != null)
                {
                    m_owner.m_suspendCount--;
                    m_owner = null;
                }
            }
        }

        #endregion

        #region Fields

        private ReportLayoutComponent _rootComponent;

        private int m_suspendCount;

        #endregion

        #region Properties

        public ReportLayoutComponent RootComponent
        {
            get => _rootComponent;
            set => SetValue(nameof(RootComponent), ref _rootComponent, value);
        }

        #endregion

        #region Initialize

        public ReportLayout() { }
        public ReportLayout(ReportLayoutComponent rootComponent) => _rootComponent = rootComponent;

        public ReportLayout Clone()
        {
            return new ReportLayout
            {
                RootComponent = RootComponent?.Clone()
            };
        }

        #endregion

        #region IReportLayoutSuspender

        /// <summary>
        /// With two nested suspenders, the count goes 1, 2, 1, 0, so the layout stays suspended
        /// until the outer one is disposed.
        /// </summary>
        bool IReportLayoutSuspender.IsSuspended => m_suspendCount > 0;

        IDisposable IReportLayoutSuspender.CreateSuspendObject() => new Suspender(this);

        #endregion
    }
}
