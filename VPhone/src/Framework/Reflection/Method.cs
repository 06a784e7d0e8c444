/*
 * Resolves MethodInfo objects either from lambdas that name a method group, such as x => x.Save,
 * or by name through reflection, and calls methods by reflection or through compiled delegates.
 * The lambda-based Get and GetCallInfo overloads all pass their expression to GetInner, which digs
 * the MethodInfo out of the delegate-creating node; GetCallInfo also packs its argument values
 * into a MethodCallInfo. Name-based lookups build BindingFlags and, when non-public members are
 * wanted, walk up the base types. Each Invoke path unwraps TargetInvocationException so the
 * target's own exception reaches the caller, and the stack-frame helpers report the current or
 * calling method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VPhone.Framework.Reflection
{
    public class Method
    {
        /// <summary>
        /// The expression is never compiled or run; only its shape is read, so x =&gt; x.Send names
        /// the method Send on T whose parameter type matches TA1. The arguments are boxed in
        /// declaration order into a new array, so Arguments[0] is arg1.
        /// </summary>
        public static MethodCallInfo GetCallInfo<T, TA1>(Expression<Func<T, Action<TA1>>> expression, TA1 arg1)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2>(Expression<Func<T, Action<TA1, TA2>>> expression, TA1 arg1, TA2 arg2)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3>(Expression<Func<T, Action<TA1, TA2, TA3>>> expression, TA1 arg1, TA2 arg2, TA3 arg3)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4>(Expression<Func<T, Action<TA1, TA2, TA3, TA4>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4, TA5>(Expression<Func<T, Action<TA1, TA2, TA3, TA4, TA5>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4, TA5 arg5)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4, arg5 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4, TA5, TA6>(Expression<Func<T, Action<TA1, TA2, TA3, TA4, TA5, TA6>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4, TA5 arg5, TA6 arg6)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4, arg5, arg6 };
            return call;
        }
        /// <summary>
        /// The Func overloads behave like the Action ones; TR only helps pick the overload and is
        /// not stored.
        /// </summary>
        public static MethodCallInfo GetCallInfo<T, TA1, TR>(Expression<Func<T, Func<TA1, TR>>> expression, TA1 arg1)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TR>(Expression<Func<T, Func<TA1, TA2, TR>>> expression, TA1 arg1, TA2 arg2)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TR>>> expression, TA1 arg1, TA2 arg2, TA3 arg3)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TA4, TR>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4, TA5, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TA4, TA5, TR>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4, TA5 arg5)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4, arg5 };
            return call;
        }
        public static MethodCallInfo GetCallInfo<T, TA1, TA2, TA3, TA4, TA5, TA6, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TA4, TA5, TA6, TR>>> expression, TA1 arg1, TA2 arg2, TA3 arg3, TA4 arg4, TA5 arg5, TA6 arg6)
        {
            var call = new MethodCallInfo();
            call.Method = GetInner(expression);
            call.Arguments = new object[] { arg1, arg2, arg3, arg4, arg5, arg6 };
            return call;
        }
        /// <summary>
        /// The delegate type picks among overloads of the same name, e.g. Get&lt;Foo, int,
        /// string&gt;(x =&gt; x.Parse) selects the Parse that takes an int and returns a string.
        /// </summary>
        public static MethodInfo Get<T>(Expression<Func<T, Action>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1>(Expression<Func<T, Action<TA1>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2>(Expression<Func<T, Action<TA1, TA2>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2, TA3>(Expression<Func<T, Action<TA1, TA2, TA3>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2, TA3, TA4>(Expression<Func<T, Action<TA1, TA2, TA3, TA4>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TR>(Expression<Func<T, Func<TR>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TR>(Expression<Func<T, Func<TA1, TR>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2, TR>(Expression<Func<T, Func<TA1, TA2, TR>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2, TA3, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TR>>> expression)
        {
            return GetInner(expression);
        }
        public static MethodInfo Get<T, TA1, TA2, TA3, TA4, TR>(Expression<Func<T, Func<TA1, TA2, TA3, TA4, TR>>> expression)
        {
            return GetInner(expression);
        }
        /// <summary>
        /// A method group turned into a delegate shows up as a lambda whose body is a cast
        /// (UnaryExpression) around a call that creates the delegate. When that call has three
        /// arguments, the MethodInfo is its constant third argument; otherwise it is the constant
        /// the call is made on. Any other body, such as x =&gt; () =&gt; x.Save(), fails one of the
        /// casts with InvalidCastException.
        /// </summary>
        private static MethodInfo GetInner(Expression expression)
        {
            expression = ((LambdaExpression)expression).Body;
            var methodCallExpression = (MethodCallExpression)((UnaryExpression)expression).Operand;
            if (methodCallExpression.Arguments.Count == 3)
                return (MethodInfo)((ConstantExpression)methodCallExpression.Arguments[2]).Value;
            return (MethodInfo)((ConstantExpression)methodCallExpression.Object).Value;
        }

        /// <summary>
        /// With nonPublic false one GetMethod call suffices, since a public lookup already includes
        /// inherited public methods. Non-public lookup walks up the base types because private
        /// methods of a base are not returned through the derived type; the walk stops before
        /// object and returns the first level with a match. Type.GetMethod(string, BindingFlags)
        /// throws AmbiguousMatchException when the name is overloaded at the level searched.
        /// </summary>
        public static MethodInfo Get(Type type, string methodName, bool isStatic, bool nonPublic)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNullOrEmpty(methodName, "methodName");

            // isStatic selects static or instance methods, never both.
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            if (nonPublic)
                flags |= BindingFlags.NonPublic;

            if (!nonPublic)
                return type.GetMethod(methodName, flags);

            while (type != null && type != typeof(object))
            {
                var method = type.GetMethod(methodName, flags);
                if (method != null)
                    return method;

                type = type.BaseType;
            }
            return null;
        }
        /// <summary>
        /// The return type is compared with ==, so a method returning string does not match a
        /// returnType of object. On the public path the binder matches argumentsTypes and the
        /// result is null if the return type differs; on the non-public walk each level is matched
        /// by name and return type, and a level whose method has another return type is passed over
        /// for its base type.
        /// </summary>
        public static MethodInfo Get(Type type, string methodName, bool isStatic, bool nonPublic, Type returnType, params Type[] argumentsTypes)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNullOrEmpty(methodName, "methodName");

            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            if (nonPublic)
                flags |= BindingFlags.NonPublic;

            if (!nonPublic)
            {
                var method = type.GetMethod(methodName, flags, null, argumentsTypes, null);
                if (method != null && method.ReturnType == returnType)
                    return method;
            }
            else
            {
                while (type != null && type != typeof(object))
                {
                    var method = type.GetMethod(methodName, flags);
                    if (method != null && method.ReturnType == returnType)
                        return method;

                    type = type.BaseType;
                }
            }

            return null;
        }
        /// <summary>
        /// Frame 0 is GetCurrentMethod itself, so frame 1 is the method that called it.
        /// </summary>
        public static MethodBase GetCurrentMethod()
        {
            return new System.Diagnostics.StackTrace().GetFrame(1).GetMethod();
        }
        public static MethodBase GetCallingMethod()
        {
            return GetCallingMethod(1);
        }
        /// <summary>
        /// Frame 0 is this overload and frame 1 its caller, so 2 + skip steps past the method
        /// asking. Trace: when A calls GetCallingMethod(), the frames are this overload, the
        /// parameterless one, A and A's caller; it passes skip 1, so 2 + 1 = 3 lands on A's caller,
        /// the same frame A gets from GetCallingMethod(0).
        /// </summary>
        public static MethodBase GetCallingMethod(int skip)
        {
            AllarenGuard.ArgumentNonNegative(skip, "skip");
            return new System.Diagnostics.StackTrace().GetFrame(2 + skip).GetMethod();
        }
        /// <summary>
        /// Compiles a loosely typed delegate: every parameter is typed object and cast back to the
        /// real parameter type inside the body, and an instance method gets its target as the first
        /// parameter, __o. Example: instance int Add(int a, int b) on Calc yields Func&lt;object,
        /// object, object, int&gt; running ((Calc)__o).Add((int)a, (int)b); the return value is not
        /// converted to object. Expression.Lambda without a delegate type picks a Func or Action
        /// type, so callers hold the result as Delegate.
        /// </summary>
        public static Delegate BuildDelegate(MethodInfo method)
        {
            // Following GetBaseDefinition until it returns the method itself reaches the first
            // declaration of a virtual method; the target is cast to that declaring type, so any
            // derived instance is accepted and the call still dispatches virtually.
            MethodInfo baseDefinition = method.GetBaseDefinition();
            while (baseDefinition != null && baseDefinition != method)
            {
                method = baseDefinition;
                baseDefinition = baseDefinition.GetBaseDefinition();
            }

            var parameters = method.GetParameters();
            var parametersExpressions = new List<ParameterExpression>();
            var paramsExpressions = new Expression[parameters.Length];
            foreach (var parameter in parameters)
            {
                var parameterExpression = Expression.Parameter(typeof(object), parameter.Name);
                // parametersExpressions.Count is the index of the parameter being handled, since
                // each pass adds one entry; parameters already typed object need no Convert.
                paramsExpressions[parametersExpressions.Count] = (parameter.ParameterType != parameterExpression.Type ? Expression.Convert(parameterExpression, parameter.ParameterType) : parameterExpression);
                parametersExpressions.Add(parameterExpression);
            }

            Expression bodyExpression = null;
            if (method.IsStatic)
            {
                bodyExpression = Expression.Call(method, paramsExpressions);
            }
            else
            {
                var instanceExpression = Expression.Parameter(typeof(object), "__o");
                bodyExpression = Expression.Call(Expression.Convert(instanceExpression, method.DeclaringType), method, paramsExpressions);
                // Inserted at the front so the target precedes the method's own parameters in the
                // delegate signature.
                parametersExpressions.Insert(0, instanceExpression);
            }
            return Expression.Lambda(bodyExpression, parametersExpressions).Compile();
        }
        /// <summary>
        /// Unwrapping lets callers catch the exception the target threw instead of the reflection
        /// wrapper; a wrapper without an inner exception is rethrown as is.
        /// </summary>
        public static object Invoke(MethodInfo method, object obj, object[] parameters)
        {
            AllarenGuard.ArgumentNotNull(method, "method");

            try
            {
                return method.Invoke(obj, parameters);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                    throw e.InnerException;

                throw;
            }
        }
        public static object Invoke(Type type, string methodName, bool nonPublic, object[] args)
        {
            return InvokeInner(null, type, methodName, nonPublic, null, args);
        }
        public static object Invoke(Type type, string methodName, bool nonPublic, Type[] genericTypes, object[] args)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNullOrEmpty(methodName, "methodName");

            return InvokeInner(null, type, methodName, nonPublic, genericTypes, args);
        }

        public static object Invoke(object obj, string methodName, bool nonPublic, object[] args)
        {
            return InvokeInner(obj, null, methodName, nonPublic, null, args);
        }
        public static object Invoke(object obj, string methodName, bool nonPublic, Type[] genericTypes, object[] args)
        {
            AllarenGuard.ArgumentNotNull(obj, "obj");
            AllarenGuard.ArgumentNotNullOrEmpty(methodName, "methodName");

            return InvokeInner(obj, null, methodName, nonPublic, genericTypes, args);
        }

        private static object InvokeInner(object obj, Type objType, string methodName, bool nonPublic, Type[] genericTypes, object[] args)
        {
            // A non-null obj means an instance call on obj's runtime type, replacing objType;
            // otherwise objType names the type whose static method is called. nonPublic selects
            // non-public members only, so with true a public method of that name is not found.
            var flags = (obj != null ? BindingFlags.Instance : BindingFlags.Static) | (nonPublic ? BindingFlags.NonPublic : BindingFlags.Public);
            if (obj != null)
                objType = obj.GetType();

            var method = objType.GetMethod(methodName, flags);
            if (method == null)
            {
                // Base types are searched one at a time because private methods declared on a base
                // are not returned through the derived type. The first match wins; with no match
                // anywhere an ArgumentException without a message is thrown.
                for (var type = objType.BaseType; type != null; type = type.BaseType)
                {
                    method = type.GetMethod(methodName, flags);
                    if (method != null)
                        break;
                }
                if (method == null)
                    throw new ArgumentException();
            }

            // The lookup finds the generic definition by name; genericTypes then closes it, e.g.
            // Convert<T> with { typeof(int) } becomes Convert<int>, so the array must hold one
            // type per type parameter.
            if (genericTypes != null)
                method = method.MakeGenericMethod(genericTypes);

            try
            {
                return method.Invoke(obj, args);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                    throw e.InnerException;

                throw;
            }
        }
    }
}
