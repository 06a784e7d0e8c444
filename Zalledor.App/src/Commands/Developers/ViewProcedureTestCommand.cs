using System;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.Modules.ViewProcedures;
using Zalledor.UI;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    class ViewProcedureTestCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => "Kolektor";
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        /// <summary>
        /// Opens the view-procedure dialog for the "mAllaren" procedure with no extra argument.
        /// </summary>
        public override void Execute() => ViewProcedureHelper.ShowDialog("mAllaren", null);
    }
}
