/*
 * Declares an exported command group under Program, with a resource caption and the Timer icon.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.UI;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupCzasozliczarka : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Czasozliczarka;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;
        /// <summary>
        /// Order 3 falls between its siblings Komunikacja (2) and Rcp (3.5).
        /// </summary>
        public float Order => 3;

        public string Caption => Core.Resources.Names.CommandGroupCzasozliczarka_Caption_Czasozliczarka;
        public object Image => AllarenIcons.Timer;
    }
}
