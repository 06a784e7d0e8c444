/*
 * Abstract base for the column definitions of a report view. Subclasses supply the column kind,
 * its CLR type and whether the root view needs the column, and GetListModel reaches the owning
 * view by casting the parent model.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using FenraNix.DB;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Models
{
    public abstract class ReportViewColumnModel : InfoModel, IReportViewColumn
    {
        // Objects

        [IgnoreDataMember]
        [UIListColumn(11, Order = 0, ColumnType = UIListColumnType.Icon)]
        public abstract ReportViewColumnModelType ModelType { get; }

        [IgnoreDataMember, Browsable(false)]
        public abstract Type Type { get; }

        public abstract bool IsRequiredForRootView { get; set; }
        [Browsable(false)]
        public virtual bool UsingExternalLibraries
        {
            // The base reports false and ignores writes, so only subclasses that override both
            // accessors can store this flag.
            get => false;
            set { }
        }


        // Constructor

        protected ReportViewColumnModel()
        {

        }


        // Methods

        public ReportViewModel GetListModel()
            => Parent as ReportViewModel;
    }
}
