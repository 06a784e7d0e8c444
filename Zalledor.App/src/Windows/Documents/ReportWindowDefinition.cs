/*
 * Window definition for a report built from a ReportIdentity. It is always grouped under
 * MojeZakladki and supports duplication; ListReportManager creates its content for the window's
 * instance id.
 */
using System;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Reports;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Documents
{
	public class ReportWindowDefinition : AllarenAppDocumentDefinitionBase
	{
		readonly ReportIdentity m_identity;

		public override Guid GroupId => AllarenAppWindowGroupIds.MojeZakladki;
		public override string Caption => m_identity.Caption;

		public override bool SupportDuplication => true;

		public ReportWindowDefinition(ReportIdentity identity)
		{
			AllarenGuard.ArgumentNotNull(identity, nameof(identity));
			m_identity = identity;
		}

		public override object CreateObjectContent(AllarenAppWindowCreateArguments arguments)
		{
			// Permission is checked against the identity's manager info and view name before any
			// page is built. Failure throws with the NoPermissions text.
			if (!ListReportManager.HasPermission(m_identity.ManagerInfo, m_identity.ViewName))
				throw new Exception(Names.NoPermissions);

			return ListReportManager.CreateReportPage(m_identity, arguments.InstanceId);
		}
	}
}
