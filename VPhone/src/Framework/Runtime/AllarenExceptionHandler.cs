/*
 * Forwards both calls unchanged to the exception handler of the same name in the Zalledor core, so
 * code under VPhone.Framework.Runtime reaches it without naming that namespace.
 */
using System;

namespace VPhone.Framework.Runtime
{
    /// <summary>
    /// The program's unhandled-exception handling: that of the Zalledor core.
    /// </summary>
    public static class AllarenExceptionHandler
    {
        public static void InitializeExceptionHandlers(bool handleUIThreadExceptions, Action<Exception> showException) => Zalledor.AllarenExceptionHandler.InitializeExceptionHandlers(handleUIThreadExceptions, showException);

        public static void OnFatalAppException(string context, Exception exception, bool show) => Zalledor.AllarenExceptionHandler.OnFatalAppException(context, exception, show);
    }
}
