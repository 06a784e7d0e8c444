using System.Globalization;
using System.Threading;

namespace Zalledor
{
    public static class AllarenCultureManager
    {
        /// <summary>
        /// Makes the culture (e.g. "pl") the current and default one of every thread.
        /// </summary>
        public static void ChangeGlobalCulture(string name)
        {
            var culture = CultureInfo.GetCultureInfo(name);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
