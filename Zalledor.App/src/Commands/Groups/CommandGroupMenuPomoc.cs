/*
 * Declares an exported command group under the Menu group with the caption Names.Help and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuPomoc : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuPomoc;
        public Guid ParentId => AllarenAppCommandGroupIds.Menu;

        /// <summary>
        /// Order 4 is the highest among the Menu siblings, after MenuUstawienia (3).
        /// </summary>
        public float Order => 4;
        public string Caption => Names.Help;
        public object Image => null;
    }
}
