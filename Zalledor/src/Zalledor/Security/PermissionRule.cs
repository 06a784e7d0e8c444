using System;
using System.Security;
using Zalledor.Internal.Enums;

namespace Zalledor.Security
{
    /// <summary>
    /// A permission the current user must have. Rules joined with | are all required; a program
    /// (eUPRAWNIENIA) or employee (ePracownikUprawnienie) permission converts to its rule.
    /// </summary>
    public partial class PermissionRule
    {
        private readonly Func<bool> m_has;

        public string Description { get; }

        protected PermissionRule(Func<bool> has, string description)
        {
            m_has = has;
            Description = description;
        }

        public static PermissionRule Create(Func<bool> has, string description) => new PermissionRule(has, description);
        /// <summary>
        /// The right to open a record. Records carry no permissions of their own in this
        /// database, so every record is open to the user.
        /// </summary>
        public static PermissionRule Create(Data.DT.RecordTID tid) => new PermissionRule(() => true, tid.ToString());

        public bool Has() => m_has();

        /// <summary>
        /// Throws SecurityException when the user lacks the permission.
        /// </summary>
        public void Demand()
        {
            if (!Has())
                throw new SecurityException("Brak uprawnienia: " + Description);
        }

        public override string ToString() => Description;

        public static PermissionRule operator |(PermissionRule first, PermissionRule second) =>
            new PermissionRule(() => first.Has() && second.Has(), first.Description + ", " + second.Description);

        public static implicit operator PermissionRule(eUPRAWNIENIA permission) =>
            new PermissionRule(() => UserInfo.HasPermission(permission), permission.ToString());
        public static implicit operator PermissionRule(ePracownikUprawnienie permission) =>
            new PermissionRule(() => UserInfo.HasPermission(permission), permission.ToString());
    }

    public static class AllarenPermissionRules
    {
        /// <summary>
        /// The program runs in service mode.
        /// </summary>
        public static PermissionRule ServiceMode { get; } = PermissionRule.Create(() => AllarenAppContext.ServiceMode, "ServiceMode");
    }
}
