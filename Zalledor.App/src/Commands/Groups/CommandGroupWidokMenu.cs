/*
 * Declares an exported command group under Widok with the caption Names.Menu; its id is WidokMenu,
 * not the Menu id.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupWidokMenu : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.WidokMenu;
        public Guid ParentId => AllarenAppCommandGroupIds.Widok;

        /// <summary>
        /// Order 2 is the highest among the Widok siblings.
        /// </summary>
        public float Order => 2;
        public string Caption => Names.Menu;
        public object Image => null;
    }
}
