/*
 * Represents one application window by an Id that is derived from its instance id and a contract
 * name, and equality and hashing use only that Id. The contract name is chosen in one of two ways.
 * For a NavMenuToolbarDefinition it is one of two fixed export strings, picked by whether the
 * address contains "Analizy". For any other definition it is the address text with a fixed GUID
 * text swapped for the IAppWindowDefinition contract name.
 */
using System;
using System.Linq;
using Zalledor;
using ELMEVEX.App.Windows.Toolboxes;

namespace ELMEVEX.App.Windows
{
    public class AppWindowIdentity
    {
        public IAppWindowDefinition Definition { get; }

        public Guid Id { get; }
        public Uri Address { get; }
        public Guid InstanceId { get; }

        public string CustomCaption { get; }

        /// <summary>
        /// Delegates with a null CustomCaption.
        /// </summary>
        public AppWindowIdentity(IAppWindowDefinition definition, Uri address, Guid instanceId) : this(definition, address, instanceId, null)
        {
        }

        public AppWindowIdentity(IAppWindowDefinition definition, Uri address, Guid instanceId, string customCaption)
        {
            // Both arguments must be non-null, because the address text is read below and
            // Definition is exposed unchecked.
            AllarenGuard.ArgumentNotNull(address, nameof(address));
            AllarenGuard.ArgumentNotNull(definition, nameof(definition));

            // For example, a NavMenuToolbarDefinition whose address contains "Analizy" gets the
            // MenuAnalizy export string whatever the rest of the address is. Any other
            // NavMenuToolbarDefinition address gets the plain toolbar string.
            String contractName = (definition is NavMenuToolbarDefinition) ?
                ((address.ToString().Contains("Analizy")) ?
                    "export:ELMEVEX.App.Windows.IAppWindowDefinition,ELMEVEX.App/MenuAnalizy/ELMEVEX.App.Windows.Toolboxes.NavMenuToolbarDefinition,ELMEVEX.App" :
                    "export:ELMEVEX.App.Windows.IAppWindowDefinition,ELMEVEX.App/ELMEVEX.App.Windows.Toolboxes.NavMenuToolbarDefinition,ELMEVEX.App")
                :
                address.ToString().Replace("096BDD93-1561-40F8-8EB8-EA281136CA14", "ELMEVEX.App.Windows.IAppWindowDefinition,ELMEVEX.App");

                Definition = definition;
                // The Id depends only on instanceId and contractName. Two identities sharing both
                // therefore compare equal even if their definitions, addresses or captions differ.
                Id = AllarenDataHelper.CreateGuid(instanceId, contractName);
                Address = address;
                InstanceId = instanceId;

                CustomCaption = customCaption;
        }

        /// <summary>
        /// Compares Ids only. It is reached from Equals(object) after the null and type checks.
        /// </summary>
        protected bool Equals(AppWindowIdentity other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a subclass never equals a base
            // instance here.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((AppWindowIdentity)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same Id that Equals compares, keeping dictionary lookups keyed on
            // identities consistent.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Two null references compare equal. Unlike Equals(object), this operator does not compare
        /// runtime types.
        /// </summary>
        public static bool operator ==(AppWindowIdentity left, AppWindowIdentity right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (ReferenceEquals(left, null))
                return false;
            if (ReferenceEquals(right, null))
                return false;

            return left.Id.Equals(right.Id);
        }

        public static bool operator !=(AppWindowIdentity left, AppWindowIdentity right)
        {
            return !(left == right);
        }
    }
}
