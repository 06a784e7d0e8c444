/*
 * Describes a command group found through its export attribute: id, parent id, order, caption and
 * image.
 */
using System;

namespace Zalledor.App.Commands
{
    public interface IAllarenAppCommandGroup
    {
        Guid Id { get; }
        Guid ParentId { get; }
        float Order { get; }
        string Caption { get; }
        object Image { get; }
    }
}
