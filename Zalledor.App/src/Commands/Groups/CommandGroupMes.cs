/*
 * Declares an exported command group with parent id Guid.Empty, Order 6 and the literal caption
 * "MES" instead of a resource string.
 */
using System;
using Zalledor.App.Attributes;

namespace Zalledor.App.Commands.Groups
{
    [AllarenAppCommandGroupExport]
    class CommandGroupMes : IAllarenAppCommandGroup
    {
        public Guid Id => AllarenAppCommandGroupIds.Mes;
        public Guid ParentId => Guid.Empty;

        public float Order => 6;
        public string Caption => "MES";
        public object Image => null;
    }
}
