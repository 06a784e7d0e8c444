namespace Zalledor.Modules.Users.Unmanaged
{
    /// <summary>
    /// The user's work time tracking, which the old native core kept. It is not part of this
    /// build, so no work is ever started and there is nothing to stop.
    /// </summary>
    public static class MUserWorkHelper
    {
        public static void Stop()
        {
        }
    }
}
