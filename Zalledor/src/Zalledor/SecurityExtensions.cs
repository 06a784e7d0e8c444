/*
 * Lets a permission enum value check itself by passing it to UserInfo.HasPermission.
 */
using Zalledor.Internal.Enums;

namespace Zalledor
{
    public static class SecurityExtensions
    {
        public static bool HasPermission(this ePracownikUprawnienie permission) => UserInfo.HasPermission(permission);
        public static bool HasPermission(this eUPRAWNIENIA permission) => UserInfo.HasPermission(permission);
    }
}
