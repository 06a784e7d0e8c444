/*
 * Wraps the nullable toSSDateEx conversion so callers always get a plain DateTime.
 */
using System;

namespace Zalledor.Managed.Extensions
{
    internal partial class DatyManagedExtension
    {
        public static unsafe DateTime toSSDate(ATL.COleDateTime* s)
        {
            DateTime? date = toSSDateEx(s);
            if (!date.HasValue)
            {
                // No value maps to default(DateTime), which equals DateTime.MinValue, so callers
                // cannot tell it from a real minimum date.
                return default(DateTime);
            }
            return date.Value;
        }
    }
}
