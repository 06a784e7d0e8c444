/*
 * Connects a report component to a list view. Setting the view copies its context into the base
 * component, and each data-source change is pushed back to the view. The list attribute's menu and
 * select-mode settings come from an optional ListAttribute. When handlers are subscribed,
 * record-enter, add and delete raise events instead of running the base command and return null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FenraNix.Reports.Data;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;

namespace FenraNix.Reports.UI
{
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    internal class ReportComponentForListReportView : ReportComponent
    {
        #region Properties

        private ListReportView _view;
        public ListReportView View
        {
            get => _view;
            set
            {
                // The equality check stops a repeat assignment of the same view from resetting the
                // base context; assigning null clears the context to null.
                if (_view != value)
                {
                    _view = value;
                    base.Context = value?.Context;
                }
            }
        }

        public UIListAttribute ListAttribute { get; set; }

        #endregion
        #region Custom actions

        public event EventHandler<UIItemEventArgs> CustomRecordEnter;
        public event EventHandler CustomAdd;
        public event EventHandler<UIItemEventArgs> CustomDelete;

        protected override IUICommandResult OnRecordEnterCore(IListReportDataSourceRecord item)
        {
            // Any subscriber replaces the base behaviour entirely, and no command result is
            // returned.
            if (CustomRecordEnter != null)
            {
                CustomRecordEnter(this, new UIItemEventArgs(GetItemOrKey(item)));
                return null;
            }

            return base.OnRecordEnterCore(item);
        }
        protected override IUICommandResult OnAddCore()
        {
            if (CustomAdd != null)
            {
                CustomAdd(this, EventArgs.Empty);
                return null;
            }

            return base.OnAddCore();
        }
        protected override IUICommandResult OnDeleteCore(IListReportDataSourceRecord item)
        {
            if (CustomDelete != null)
            {
                CustomDelete(this, new UIItemEventArgs(GetItemOrKey(item)));
                return null;
            }

            return base.OnDeleteCore(item);
        }

        #endregion

        protected override void OnDataSourceChanged(object sender, EventArgs e)
        {
            // This runs after the base handler, and View must already be set, since it is
            // dereferenced directly.
            base.OnDataSourceChanged(sender, e);
            this.View.DataSourceInternal = this.DataSource;
        }

        protected override void ModifyListAttribute(UIListAttribute attribute)
        {
            base.ModifyListAttribute(attribute);

            // With no ListAttribute, the menu is hidden and SelectMode falls back to the enum
            // default, overriding whatever the base call set.
            attribute.ShowMenu = this.ListAttribute?.ShowMenu ?? false;
            attribute.SelectMode = this.ListAttribute?.SelectMode ?? default(UIListSelectMode);
        }
    }
}
