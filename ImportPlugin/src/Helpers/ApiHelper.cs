using System.Collections.Generic;
using Zalledor.Logic;

namespace ImportPlugin.Helpers
{
    /// <summary>
    /// The API controllers and their methods a procedure can call, by URL.
    /// </summary>
    public static class ApiHelper
    {
        public static IEnumerable<string> GetControllersUrls() => ControllerService.GetControllersUrls();

        public static IEnumerable<string> GetControllerActionsUrls(string controllerUrl) => ControllerService.GetActionsUrls(controllerUrl);
    }
}
