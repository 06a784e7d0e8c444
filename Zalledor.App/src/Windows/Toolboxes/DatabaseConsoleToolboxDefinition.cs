/*
 * Declares the SQL console as a toolbox window definition, exported twice by attribute, once with
 * no arguments and once for widget use.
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
	class DatabaseConsoleToolboxDefinition : AllarenAppWindowDefinitionBase
	{
		#region Properties

		public override Guid GroupId => Guid.Empty;
		public override string Caption => Names.DatabaseConsoleToolboxDefinition_Caption_Konsola_Sql;
		/// <summary>
		/// Ties with the SQL log toolbox, which also uses order 0.
		/// </summary>
		public override float Order => 0F;
		public override AppWindowType WindowType => AppWindowType.Toolbox;
		/// <summary>
		/// Listed only in developer mode; the console runs SQL against the database directly.
		/// </summary>
		public override bool Available => AllarenAppContext.DeveloperMode;

		#endregion
		#region Methods

		/// <summary>
		/// Ignores the arguments; each call builds a separate console control.
		/// </summary>
		public override Control CreateContent(AllarenAppWindowCreateArguments arguments) => new DatabaseConsoleToolbox();

		#endregion
	}
}
