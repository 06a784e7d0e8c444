/*
 * Declares an exported command group under MenuUstawienia with the caption Names.Main and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuUstawieniaGlowne : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuUstawienia;

        /// <summary>
        /// Order 0 is the lowest among the MenuUstawienia siblings, below Okresowe (1), Narzedzia
        /// (2) and Wydruki (3).
        /// </summary>
        public float Order => 0;
        public string Caption => Names.Main;
        public object Image => null;
    }
}
