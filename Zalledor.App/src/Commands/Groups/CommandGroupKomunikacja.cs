/*
 * Declares an exported command group under Program with the caption Names.Communication and no
 * image.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupKomunikacja : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Komunikacja;
        public Guid ParentId => AllarenAppCommandGroupIds.Program;

        /// <summary>
        /// Order 2 falls between its siblings Uprawnienia (1) and Czasozliczarka (3).
        /// </summary>
        public float Order => 2;
        public string Caption => Names.Communication;
        public object Image => null;
    }
}
