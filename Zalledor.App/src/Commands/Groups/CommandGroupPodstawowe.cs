/*
 * Declares an exported command group under Program with the caption Names.Basic, the same caption
 * that CommandGroupZakladkaPodstawowe uses.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupPodstawowe : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Podstawowe;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// Order 0 is the lowest among the Program siblings, below Uprawnienia (1).
        /// </summary>
        public float Order => 0;
        public string Caption => Names.Basic;
        public object Image => null;
    }
}
