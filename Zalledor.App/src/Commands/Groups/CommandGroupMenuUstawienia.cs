/*
 * Declares an exported command group under Menu with the caption Names.Settings. The Glowne,
 * Okresowe, Narzedzia and Wydruki groups name it as their parent.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuUstawienia : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuUstawienia;
        public Guid ParentId => AllarenAppCommandGroupIds.Menu;

        /// <summary>
        /// Order 3 falls between MenuWymianaDanych (2) and MenuPomoc (4).
        /// </summary>
        public float Order => 3;
        public string Caption => Names.Settings;
        public object Image => null;
    }
}
