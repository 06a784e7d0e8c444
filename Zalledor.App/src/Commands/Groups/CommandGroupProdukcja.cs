/*
 * Declares an exported command group under Program with the caption Names.Production and no image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupProdukcja : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Produkcja;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// Order 4 falls between its siblings Rcp (3.5) and Rozne (6).
        /// </summary>
        public float Order => 4;
        public string Caption => Names.Production;
        public object Image => null;
    }
}
