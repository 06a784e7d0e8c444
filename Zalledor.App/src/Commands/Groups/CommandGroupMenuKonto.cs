/*
 * Declares an exported command group under the Menu group with the caption Names.Account and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuKonto : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuKonto;
        public Guid ParentId => AllarenAppCommandGroupIds.Menu;

        /// <summary>
        /// Order 0 is the lowest among the Menu siblings, which use 1 to 4.
        /// </summary>
        public float Order => 0;
        public string Caption => Names.Account;
        public object Image => null;
    }
}
