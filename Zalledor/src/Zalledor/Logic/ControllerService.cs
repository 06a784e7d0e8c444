using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Zalledor.Internal.Enums;
using Zalledor.Logic.Attributes;
using Zalledor.Logic.Controllers;

namespace Zalledor.Logic
{
    /// <summary>
    /// The in-process API: the controllers the program and its plug-ins export as IController,
    /// got by interface or called by URL ("{controller url}/{method name}").
    /// </summary>
    public static class ControllerService
    {
        private static IEnumerable<IController> Controllers => ApplicationComponentManager.GetExports<IController>().Select(x => x.Instance);

        /// <summary>
        /// The exported controller that implements T; null when none does.
        /// </summary>
        public static T GetController<T>() where T : class => Controllers.OfType<T>().FirstOrDefault();

        public static string GetControllerUrl(Type controllerType) => controllerType.GetCustomAttribute<ControllerUrlAttribute>()?.Url;

        public static IEnumerable<string> GetControllersUrls() => Controllers.Select(x => GetControllerUrl(x.GetType())).Where(x => x != null);

        /// <summary>
        /// The actions of the controller at that URL: its public instance methods.
        /// </summary>
        public static IEnumerable<MethodInfo> GetActions(string controllerUrl)
        {
            var controller = Controllers.FirstOrDefault(x => string.Equals(GetControllerUrl(x.GetType()), controllerUrl, StringComparison.OrdinalIgnoreCase));
            return controller == null
                ? Enumerable.Empty<MethodInfo>()
                : controller.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(x => !x.IsSpecialName);
        }

        public static IEnumerable<string> GetActionsUrls(string controllerUrl) => GetActions(controllerUrl).Select(x => controllerUrl + "/" + x.Name);

        /// <summary>
        /// The method an action URL names; null when there is none.
        /// </summary>
        public static MethodInfo GetAction(string actionUrl)
        {
            var split = actionUrl.LastIndexOf('/');
            return split < 0 ? null : GetActions(actionUrl.Substring(0, split)).FirstOrDefault(x => x.Name == actionUrl.Substring(split + 1));
        }

        /// <summary>
        /// Calls the action at that URL with the arguments and returns what it returns.
        /// </summary>
        public static object Call(string actionUrl, params object[] args)
        {
            var method = GetAction(actionUrl) ?? throw new ArgumentException($"Brak metody API: {actionUrl}");
            var controller = Controllers.First(x => x.GetType() == method.DeclaringType);
            try
            {
                return method.Invoke(controller, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// A named pipe that serves calls of the API actions (see <see cref="Call"/>); each
        /// argument is converted to the action's parameter type.
        /// </summary>
        public static Pipes.NamedPipeServer CreateApiPipe(string pipeName) => new Pipes.NamedPipeServer(pipeName, CallWithJsonArguments);

        /// <summary>
        /// The API pipe of a client that acts as that employee and application type.
        /// </summary>
        public static Pipes.NamedPipeServer CreateApiPipe(string pipeName, int userId, TypAplikacjiMobilnej applicationType) =>
            new Pipes.NamedPipeServer(pipeName, CallWithJsonArguments) { UserId = userId, ApplicationType = applicationType };

        private static object CallWithJsonArguments(string actionUrl, JArray args)
        {
            var method = GetAction(actionUrl) ?? throw new ArgumentException($"Brak metody API: {actionUrl}");
            var parameters = method.GetParameters();
            return Call(actionUrl, parameters.Select((x, i) => i < args.Count ? args[i].ToObject(x.ParameterType) : null).ToArray());
        }
    }
}
