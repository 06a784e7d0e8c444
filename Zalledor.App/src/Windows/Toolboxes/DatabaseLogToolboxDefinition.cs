/*
 * Declares the SQL log as a toolbox window definition, exported twice by attribute, once with no
 * arguments and once for widget use.
 */
using System;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI.Forms.CommonDialogs;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Toolboxes
{
	[AllarenAppWindowExport, AllarenAppWindowExport(AllarenAppElementUsage.Widget)]
	class DatabaseLogToolboxDefinition : AllarenAppWindowDefinitionBase
	{
		#region Properties

		public override Guid GroupId => Guid.Empty;
		public override string Caption => Names.DatabaseLogToolboxDefinition_Caption_Logi_Sql;
		/// <summary>
		/// Order matches the SQL console toolbox, so the two tie on this value.
		/// </summary>
		public override float Order => 0F;
		public override AppWindowType WindowType => AppWindowType.Toolbox;
		/// <summary>
		/// Listed only in service mode, unlike the SQL console, which needs developer mode.
		/// </summary>
		public override bool Available => AllarenAppContext.ServiceMode;

		#endregion
		#region Methods

		/// <summary>
		/// Ignores the arguments; each call builds a separate log control.
		/// </summary>
		public override Control CreateContent(AllarenAppWindowCreateArguments arguments) => new DatabaseLogToolbox();

		#endregion
	}
}
