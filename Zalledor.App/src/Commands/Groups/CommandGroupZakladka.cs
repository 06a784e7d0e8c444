/*
 * Declares an exported command group with parent id Guid.Empty and the caption Names.Fold.
 * ZakladkaPodstawowe, ZakladkaFunkcje and ZakladkaEksport name it as their parent.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupZakladka : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Zakladka;
        public Guid ParentId => Guid.Empty;

        /// <summary>
        /// Order 1000 is far above the other groups with Guid.Empty as parent, which use 0 to 6.
        /// </summary>
        public float Order => 1000;
        public string Caption => Names.Fold;
        public object Image => null;
    }
}
