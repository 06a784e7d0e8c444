/*
 * Declares an exported command group under Zakladka with the caption Names.Basic, the same caption
 * that CommandGroupPodstawowe uses.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupZakladkaPodstawowe : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.ZakladkaPodstawowe;
        public Guid ParentId => AllarenAppCommandGroupIds.Zakladka;

        /// <summary>
        /// Order 0 is the lowest among the Zakladka siblings, below ZakladkaFunkcje (1).
        /// </summary>
        public float Order => 0;
        public string Caption => Names.Basic;
        public object Image => null;
    }
}
