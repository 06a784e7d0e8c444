using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace FenraNix.Utils
{
    public static class MethodUtils
    {
        /// <summary>
        /// The instance or static method of that name, public or non-public only; null when there
        /// is none.
        /// </summary>
        public static MethodInfo Get(Type type, string methodName, bool nonPublic, bool instance)
        {
            Guard.ArgumentNotNull(type, nameof(type));
            return type.GetMethod(methodName, TypeUtils.GetFlags(nonPublic, !instance));
        }

        /// <summary>
        /// Compiles a call to method that takes the target (for an instance method) and every
        /// argument as object and returns the method's own return type: bool M(int) on T becomes
        /// Func&lt;object, object, bool&gt;, a void method an Action.
        /// </summary>
        public static Delegate BuildDelegate(MethodInfo method)
        {
            Guard.ArgumentNotNull(method, nameof(method));

            var target = method.IsStatic ? null : Expression.Parameter(typeof(object), "target");
            var parameters = method.GetParameters();
            var arguments = parameters.Select((p, i) => Expression.Parameter(typeof(object), "arg" + i)).ToArray();

            var call = Expression.Call(
                target == null ? null : Expression.Convert(target, method.DeclaringType),
                method,
                parameters.Select((p, i) => (Expression)Expression.Convert(arguments[i], p.ParameterType)));

            var lambdaParameters = target == null ? arguments : new[] { target }.Concat(arguments).ToArray();
            return Expression.Lambda(call, lambdaParameters).Compile();
        }
    }
}
