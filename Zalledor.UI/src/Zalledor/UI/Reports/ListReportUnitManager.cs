using System;
using System.Linq;
using FenraNix.DB;
using FenraNix.Reports;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Utils;
using Zalledor.Data.DB;

namespace Zalledor.UI.Reports
{
    /// <summary>
    /// Holds a report unit (the views the lists of the app are made of).
    /// </summary>
    public abstract class ListReportUnitManager
    {
        public abstract ReportUnit Unit { get; }

        public bool HasView(string viewName) => !string.IsNullOrEmpty(viewName) && Unit.ViewDefinitionProvider[viewName] != null;

        /// <summary>
        /// The view of the table of the records of the type, named as the database unit names
        /// its views (ReportManager.CreateUnitModelFromDatabase: "schema_table" outside the public
        /// schema, with a capital first letter: "tb_klient" gives "Tb_klient").
        /// </summary>
        public string GetSourceViewNameFromDataType(Zalledor.Internal.Enums.eDataType dataType)
        {
            var name = TableInfoDeclaration.GetInfo(dataType).DatabaseName.ToIdentifier();
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }
    }

    /// <summary>
    /// A unit made from a model, which the designer edits.
    /// </summary>
    public abstract class ListReportUnitManagerWithDesigner : ListReportUnitManager
    {
        private ReportUnit m_unit;

        public ReportUnitModel Model { get; private set; }
        public override ReportUnit Unit
        {
            get
            {
                if (m_unit == null)
                {
                    Model = CreateModel();
                    m_unit = ReportManager.CreateUnitFromModel(Model, CreateSourceProvider());
                }
                return m_unit;
            }
        }

        protected abstract ReportUnitModel CreateModel();
        protected abstract IReportDataSourceProvider CreateSourceProvider();
        /// <summary>
        /// The database the designer reads its tables and queries from (none: no synchronizing).
        /// </summary>
        protected virtual IDbLinkProvider LinkProvider => null;

        /// <summary>
        /// Opens the unit designer on the unit's model; what the designer commits becomes the unit
        /// the app's lists use.
        /// </summary>
        public void ShowDesigner()
        {
            if (Unit == null)
                return;
            Model.SourceProvider = m_unit.SourceProvider;
            Model.LinkProvider = LinkProvider;
            Model.CommitAction = x => m_unit = ReportManager.CreateUnitFromModel(x, m_unit.SourceProvider);
            AllarenUIManager.ShowView(Model);
        }
    }

    /// <summary>
    /// The unit of the company database: a view per table of the database.
    /// </summary>
    public class CompanyReportUnitManager : ListReportUnitManagerWithDesigner
    {
        private readonly IDbLinkProvider m_provider;

        public CompanyReportUnitManager()
        {
        }
        public CompanyReportUnitManager(IDbLinkProvider provider)
        {
            m_provider = provider;
        }

        private IDbLinkProvider Provider => m_provider ?? DbManager.LinkProvider;
        protected override IDbLinkProvider LinkProvider => Provider;

        protected override ReportUnitModel CreateModel()
        {
            using (var link = Provider.CreateLink())
                return ReportManager.CreateUnitModelFromDatabase(link);
        }
        protected override IReportDataSourceProvider CreateSourceProvider()
            => m_provider != null ? new DbReportDataSourceProvider(m_provider) : new DbReportDataSourceProvider(DbManager.LinkProvider, DbManager.CursorManager);
    }

    /// <summary>
    /// The unit manager a list belongs to.
    /// </summary>
    public class ListReportUnitManagerInfo
    {
        public ListReportUnitManager Manager { get; }

        public ListReportUnitManagerInfo(ListReportUnitManager manager)
        {
            Manager = manager ?? throw new ArgumentNullException(nameof(manager));
        }
    }
}
