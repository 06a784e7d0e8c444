/*
 * Declares an exported command group under Program with the literal caption "RCP" and the Clock2
 * icon.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupRcp : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Rcp;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// 3.5F falls between Czasozliczarka (3) and Produkcja (4), a fractional value that the
        /// float type of Order permits.
        /// </summary>
        public float Order => 3.5F;
        public string Caption => "RCP";
        public object Image => Zalledor.UI.AllarenIcons.Clock2;
    }
}
