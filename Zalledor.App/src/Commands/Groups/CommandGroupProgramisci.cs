/*
 * Declares an exported command group with parent id Guid.Empty, the caption Names.Programmers and
 * no image.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupProgramisci : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Programisci;
        public Guid ParentId => Guid.Empty;

        /// <summary>
        /// Order 1 equals that of CommandGroupDiagnostyka, which also has Guid.Empty as its parent.
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Programmers;
        public object Image => null;
    }
}
