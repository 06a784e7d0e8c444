/*
 * Declares an exported command group under the Menu group with the caption Names.Actions and no
 * image.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuDzialania : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuDzialania;
        public Guid ParentId => AllarenAppCommandGroupIds.Menu;

        /// <summary>
        /// Order 1 falls between its siblings MenuKonto (0) and MenuWymianaDanych (2).
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Actions;
        public object Image => null;
    }
}
