/*
 * Declares an exported command group under Program with the caption Names.Different and no image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupRozne : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Rozne;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// Order 6 is the highest among the Program siblings, after Produkcja (4).
        /// </summary>
        public float Order => 6;
        public string Caption => Names.Different;
        public object Image => null;
    }
}
