/*
 * Declares an exported command group with parent id Guid.Empty, the caption Names.Diagnostics and
 * no image.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupDiagnostyka : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Diagnostyka;
        public Guid ParentId => Guid.Empty;

        /// <summary>
        /// CommandGroupProgramisci also has Guid.Empty as its parent and uses the same Order 1.
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Diagnostics;
        public object Image => null;
    }
}
