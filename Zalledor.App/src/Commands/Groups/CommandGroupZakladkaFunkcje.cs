/*
 * Declares an exported command group under Zakladka with the caption Names.Functions and no image.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupZakladkaFunkcje : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.ZakladkaFunkcje;
        public Guid ParentId => AllarenAppCommandGroupIds.Zakladka;

        /// <summary>
        /// Order 1 falls between ZakladkaPodstawowe (0) and ZakladkaEksport (2).
        /// </summary>
        public float Order => 1;
        public string Caption => Names.Functions;
        public object Image => null;
    }
}
