/*
 * Declares an exported command group under MenuUstawienia with the caption Names.Tools and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuNarzedzia : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuNarzedzia;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuUstawienia;

        /// <summary>
        /// Order 2 falls between its siblings MenuUstawieniaOkresowe (1) and MenuUstawieniaWydruki
        /// (3).
        /// </summary>
        public float Order => 2;
        public string Caption => Names.Tools;
        public object Image => null;
    }
}
