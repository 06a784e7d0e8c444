/*
 * Pairs a resolved method with the argument values for calling it.
 */
using System.Reflection;

namespace VPhone.Framework.Reflection
{
    public class MethodCallInfo
    {
        public MethodInfo Method { get; set; }
        public object[] Arguments { get; set; }
    }
}
