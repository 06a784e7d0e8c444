/*
 * Declares an exported command group with parent id Guid.Empty and the caption Names.Program.
 * Podstawowe, Uprawnienia, Komunikacja, Czasozliczarka, Rcp, Produkcja and Rozne name it as their
 * parent.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupProgram : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Program;
        public Guid ParentId => Guid.Empty;

        public float Order => 0;
        public string Caption => Names.Program;
        public object Image => null;
    }
}
