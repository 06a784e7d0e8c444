/*
 * Base for report-context nodes. ModelChanged starts at the changed node and bubbles through every
 * ListReportContextElement ancestor. Property changes and child-collection changes both go through
 * CallModelChanged. A per-node suspend counter holds back that node's event until it is resumed.
 */
using System;
using System.Collections.Specialized;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.Settings
{
    public abstract class ListReportContextElement : TreeRelationObjectBase
    {
        #region Events

        public event EventHandler ModelChanged;

        #endregion
        #region Methods

        public ListReportContext GetContext()
        {
            // The nearest ListReportContext ancestor is checked first; only when there is none
            // does the node return itself, if it is a context.
            return this.GetParent<ListReportContext>() ?? this as ListReportContext;
        }
        public Data.ReportUnit GetUnit()
        {
            return GetContext()?.Directory?.Unit;
        }

        /// <summary>
        /// Shallow copy; derived types override this to clear caches or deep-copy child objects.
        /// </summary>
        internal virtual ListReportContextElement CloneData()
        {
            return (ListReportContextElement)ShallowClone();
        }
        protected override void OnPropertyChanged<T>(string propertyName, T oldValue, T newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            this.CallModelChanged();
        }
        protected void CallModelChanged()
        {
            // The walk stops at the first parent that is not a ListReportContextElement.
            ListReportContextElement current = this;
            do
            {
                current.OnModelChanged();
                current = current.Parent as ListReportContextElement;
            }
            while (current != null);
        }
        protected virtual void OnModelChanged()
        {
            // A suspended node only records that a change is pending; other nodes in the chain
            // still raise their events.
            if (_suspendModelChanged == 0)
                ModelChanged?.Invoke(this, EventArgs.Empty);
            else
                _modelChangedPending = true;
        }

        internal void CallResetCache()
        {
            this.ResetCache();
        }

        #endregion
        #region SuspendModelChanged
        
        private int _suspendModelChanged;
        private bool _modelChangedPending;
        /// <summary>
        /// Nesting is counted. Example: suspend twice, change, resume once and nothing fires;
        /// resume again and one ModelChanged fires. Passing suppress=true drops the pending event
        /// instead.
        /// </summary>
        internal void SuspendModelChanged() { _suspendModelChanged++; }
        internal void ResumeModelChanged(bool suppress = false)
        {
            if (--_suspendModelChanged == 0 && _modelChangedPending)
            {
                _modelChangedPending = false;
                if (!suppress)
                    OnModelChanged();
            }
        }

        #endregion
        #region NotifyChildCollection

        public class NotifyChildCollection<T> : ChildCollection<T> where T : TreeRelationObjectBase
        {
            protected new ListReportContextElement Owner => (ListReportContextElement)base.Owner;

            public NotifyChildCollection(ListReportContextElement owner) : base(owner)
            {
            }

            /// <summary>
            /// Any add, remove or reset notifies the owner and its ancestors after the base has
            /// handled the change.
            /// </summary>
            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                base.OnCollectionChanged(e);
                this.Owner.CallModelChanged();
            }
        }

        #endregion
    }
}
