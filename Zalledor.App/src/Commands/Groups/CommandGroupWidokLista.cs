/*
 * Declares an exported command group under Widok with the caption Names.List and no image.
 */
using System;
using System.Collections.Generic;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupWidokLista : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.WidokLista;
        public Guid ParentId => AllarenAppCommandGroupIds.Widok;

        /// <summary>
        /// Order 1 falls between its siblings WidokPulpit (0) and WidokMenu (2).
        /// </summary>
        public float Order => 1;
        public string Caption => Names.List;
        public object Image => null;
    }
}
