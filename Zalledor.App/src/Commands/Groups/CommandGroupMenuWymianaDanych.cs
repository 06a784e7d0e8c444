/*
 * Declares an exported command group under Menu whose caption comes from Core.Resources.Names
 * rather than ResourcesClasses.Names. MenuExport and MenuImport name it as their parent.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuWymianaDanych : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuWymianaDanych;
        public Guid ParentId => AllarenAppCommandGroupIds.Menu;

        /// <summary>
        /// Order 2 falls between MenuDzialania (1) and MenuUstawienia (3).
        /// </summary>
        public float Order => 2;
        public string Caption => Core.Resources.Names.CommandGroupMenuWymianaDanych_Caption_Wymiana_danych;
        public object Image => null;
    }
}
