/*
 * Declares an exported command group with parent id Guid.Empty and the caption Names.View.
 * WidokPulpit, WidokLista and WidokMenu name it as their parent.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using System;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupWidok : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Widok;
        public Guid ParentId => Guid.Empty;

        public float Order => 5;
        public string Caption => Names.View;
        public object Image => null;
    }
}
