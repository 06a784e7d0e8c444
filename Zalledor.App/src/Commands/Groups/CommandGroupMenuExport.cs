/*
 * Declares an exported command group under MenuWymianaDanych with the caption Names.Export and no
 * image; CommandGroupZakladkaEksport uses the same caption.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMenuExport : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.MenuExport;
        public Guid ParentId => AllarenAppCommandGroupIds.MenuWymianaDanych;

        /// <summary>
        /// Order 0 is below its sibling MenuImport (1).
        /// </summary>
        public float Order => 0F;
        public string Caption => Names.Export;
        public object Image => null;
    }
}
