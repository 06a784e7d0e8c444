/*
 * Declares an exported command group under MenuUstawienia with the caption Names.Periodic and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuUstawieniaOkresowe : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuUstawieniaOkresowe;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuUstawienia;

        /// <summary>
        /// Order 1 falls between its siblings MenuUstawieniaGlowne (0) and MenuNarzedzia (2).
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Periodic;
        public object Image => null;
    }
}
