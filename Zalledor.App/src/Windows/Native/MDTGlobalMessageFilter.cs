namespace Zalledor.App.Windows.Native
{
    /// <summary>
    /// Stand-in for the old native core's message hook: that core is not part of this program,
    /// so it has no messages to process.
    /// </summary>
    public static class MDTGlobalMessageFilter
    {
        public static void ProcessMessagePump()
        {
        }
    }
}
