using System;
using System.Threading.Tasks;

namespace Zalledor.Services.LoginServices
{
    /// <summary>
    /// Stand-in for the client of the vendor's login service (the service the employees' API
    /// logins are copied to). The service is not here: a synchronization fails and changes nothing.
    /// </summary>
    public static class AllarenApiLoginSynchManager
    {
        /// <summary>
        /// The counts of the logins added to and removed from the service.
        /// </summary>
        public static Task<(int Added, int Removed)> SynchronizeAsync()
            => Task.FromException<(int, int)>(new InvalidOperationException("The login service is not available."));
    }
}
