/*
 * Declares an exported command group under Program with the caption Names.Permissions and the
 * UserPermissionsGiven icon.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupUprawnienia : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Uprawnienia;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// Order 1 falls between its siblings Podstawowe (0) and Komunikacja (2).
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Permissions;
        public object Image => Zalledor.UI.AllarenIcons.UserPermissionsGiven;
    }
}
