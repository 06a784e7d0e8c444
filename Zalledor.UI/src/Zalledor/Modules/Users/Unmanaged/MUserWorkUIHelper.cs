using Zalledor.UI;

namespace Zalledor.Modules.Users.Unmanaged
{
    /// <summary>
    /// Stand-in for the screens of the user's work time tracking, which the old native core
    /// showed. They are not part of this program: starting work says so, and as no work is ever
    /// started (<see cref="MUserWorkHelper"/>) there is nothing to stop.
    /// </summary>
    public static class MUserWorkUIHelper
    {
        public static void ShowStartWorkDialog() => NotAvailable.Show("Start work");
        public static void ShowNewWorkMenu() => NotAvailable.Show("Work on a new task");
        public static void Stop(bool ask) => MUserWorkHelper.Stop();
    }
}
