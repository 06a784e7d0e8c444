namespace Zalledor.UI.Security
{
    /// <summary>
    /// The permission screens; none of them is part of this program yet.
    /// </summary>
    public static class PermissionUIManager
    {
        public static void ShowUsersPermissionsDialog() => NotAvailable.Show("Users permissions");
        public static void ShowUserPermissionsDesigner() => NotAvailable.Show("User permissions designer");
    }
}
