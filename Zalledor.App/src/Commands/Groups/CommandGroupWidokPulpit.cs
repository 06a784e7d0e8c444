/*
 * Declares an exported command group under Widok with the caption Names.Desktop and no image.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupWidokPulpit : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.WidokPulpit;
        public Guid ParentId => AllarenAppCommandGroupIds.Widok;

        /// <summary>
        /// Order 0 is the lowest among the Widok siblings, before WidokLista (1).
        /// </summary>
        public float Order => 0;
        public string Caption => Names.Desktop;
        public object Image => null;
    }
}
