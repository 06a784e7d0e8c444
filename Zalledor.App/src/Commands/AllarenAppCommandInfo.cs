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
            // Mono gives a type without a GuidAttribute an empty GUID where the .NET Framework
            // derives one from the type: there the type's name gives it, or every such command
            // would share one Id.
            if (Id == Guid.Empty)
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    Id = new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(command.GetType().AssemblyQualifiedName)));
        }
    }
}
