/*
 * Declares an exported command group under MenuUstawienia with the caption Names.Prints and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuUstawieniaWydruki : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuUstawieniaWydruki;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuUstawienia;

        /// <summary>
        /// Order 3 is the highest among the MenuUstawienia siblings, above MenuNarzedzia (2).
        /// </summary>
        public float Order => 3;
        public string Caption => Names.Prints;
        public object Image => null;
    }
}
