/*
 * Declares an exported command group under MenuWymianaDanych with the caption Names.Import and no
 * image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuImport : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuImport;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuWymianaDanych;

        /// <summary>
        /// Order 1 follows its sibling MenuExport (0F). The F suffix only marks the literal as a
        /// float, which is the property's type.
        /// </summary>
        public float Order => 1F;
        public string Caption => Names.Import;
        public object Image => null;
    }
}
