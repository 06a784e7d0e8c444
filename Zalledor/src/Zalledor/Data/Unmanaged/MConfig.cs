using System;

namespace Zalledor.Data.Unmanaged
{
    /// <summary>
    /// The station's configuration the old native core kept (the managed part callers use).
    /// </summary>
    public static class MConfig
    {
        /// <summary>
        /// The station code the logged-in sessions (tu_zalogowani) are kept under.
        /// </summary>
        public static string GetKodStanowiska() => Environment.MachineName;
    }
}
