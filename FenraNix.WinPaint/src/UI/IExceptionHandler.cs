/*
 * Contract for reporting an exception raised in a given context.
 */
using System;

namespace FenraNix.UI
{
    internal interface IExceptionHandler
    {
        void HandleException(object context, Exception exception);
    }
}
