using System;
using System.Reflection;

namespace Zalledor.Settings
{
    /// <summary>
    /// Where a setting is stored: a module (an assembly's name, "" for the program), a context, a
    /// name and its owner.
    /// </summary>
    public class SettingLocation
    {
        public string Module { get; }
        public string Context { get; }
        public string Name { get; }
        public SettingOwnerType OwnerType { get; }
        /// <summary>
        /// The owner's id; null takes the current one of the owner type.
        /// </summary>
        public string OwnerId { get; }

        public SettingLocation(string module, string context, string name, SettingOwnerType ownerType, string ownerId)
        {
            Module = module ?? string.Empty;
            Context = context ?? string.Empty;
            Name = name ?? string.Empty;
            OwnerType = ownerType;
            OwnerId = ownerId;
        }
        /// <summary>
        /// A setting of a plug-in assembly, in its "Plugin" context.
        /// </summary>
        public SettingLocation(Assembly assembly, string name, SettingOwnerType ownerType)
            : this(assembly.GetName().Name, "Plugin", name, ownerType, null)
        {
        }
        /// <summary>
        /// A setting of a type: the context is the type's full name.
        /// </summary>
        public SettingLocation(Type type, string name, SettingOwnerType ownerType)
            : this(type.Assembly.GetName().Name, type.FullName, name, ownerType, null)
        {
        }

        /// <summary>
        /// The location of another name in the same context.
        /// </summary>
        public SettingLocation GetChild(string name) => new SettingLocation(Module, Context, name, OwnerType, OwnerId);

        /// <summary>
        /// The owner id stored: the given one, else the current one of the owner type.
        /// </summary>
        internal string ResolveOwnerId()
        {
            if (OwnerId != null)
                return OwnerId;

            switch (OwnerType)
            {
                case SettingOwnerType.Corporate:
                    return AllarenAppContext.CompanyID.ToString();
                case SettingOwnerType.User:
                case SettingOwnerType.Def:
                case SettingOwnerType.ViewDynamic:
                case SettingOwnerType.ApplicationLocation:
                    return AllarenAppContext.UserID.ToString();
                case SettingOwnerType.Server:
                case SettingOwnerType.ZalledorAPP:
                    return Environment.MachineName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The stored context: module and context.
        /// </summary>
        internal string StoredContext => Module.Length == 0 ? Context : Module + "/" + Context;

        public override string ToString() => $"{OwnerType}:{OwnerId}/{StoredContext}/{Name}";
    }
}
