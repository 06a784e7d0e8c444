/*
 * Declares an exported command group under Zakladka with the caption Names.Export, the same
 * caption as MenuExport.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupZakladkaEksport : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.ZakladkaEksport;
        public Guid ParentId => AllarenAppCommandGroupIds.Zakladka;

        /// <summary>
        /// Order 2 is the highest among the Zakladka siblings, after ZakladkaFunkcje (1).
        /// </summary>
        public float Order => 2;
        public string Caption => Names.Export;
        public object Image => null;
    }
}
