using System;

namespace Zalledor.App.Commands
{
    /// <summary>
    /// One exported command instance with where it came from; Id is the command type's Guid.
    /// </summary>
    class AllarenAppCommandInfo
    {
        public Guid Id { get; }
        public AllarenAppCommand Command { get; }
        public Uri Location { get; }

        public AllarenAppCommandInfo(AllarenAppCommand command, Uri location)
        {
            Command = command;
            Location = location;
            Id = command.GetType().GUID;
        }
    }
}
