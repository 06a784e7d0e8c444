/*
 * Resolves PropertyInfo objects and names from lambdas such as x => x.Address.City, from the call
 * stack or by name, and reads or writes property values through reflection or compiled accessors.
 * The lambda-based members go through GetMemberExpression, which accepts a member access
 * optionally wrapped in a cast; GetChainInner extends this to a whole path of properties, which
 * ChainNameInner joins into a dotted string and SafeGetValue and SafeSetValue walk with null
 * checks. Name-based reads and writes share Get, which searches the class hierarchy level by level
 * and then the interfaces. The generic Property<T> and Property<T, R> classes forward to the same
 * internal helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace VPhone.Framework.Reflection
{
    public class Property
    {
        // Try

        public static PropertyInfo TryGetLast(bool ignoreCurrent = true)
        {
            var frames = new System.Diagnostics.StackTrace();

            // Frame 0 is this method and frame 1 its caller, so starting at 2 leaves the caller's
            // own accessor out. The nearest frame whose method is a property accessor wins; null
            // when none is on the stack.
            for (var i = ignoreCurrent ? 2 : 1; i < frames.FrameCount; i++)
            {
                var prop = GetMethodProperty(frames.GetFrame(i).GetMethod());
                if (prop != null)
                    return prop;
            }
            return null;
        }

        // Get

        public static PropertyInfo GetCurrent()
        {
            // GetCallingMethod returns the caller of GetCurrent here, so calling this from inside
            // a getter or setter yields that property; from any other method the result is null.
            return GetMethodProperty(Method.GetCallingMethod());
        }
        public static string GetCurrentName()
        {
            // The caller must be a property accessor, otherwise Name is read from a null result.
            return GetMethodProperty(Method.GetCallingMethod()).Name;
        }

        /// <summary>
        /// DeclaredOnly makes each level answer only for its own declarations, so the most-derived
        /// declaration of a name wins over one it hides further up. Interfaces come last;
        /// GetInterfaces includes inherited ones, and this finds the interface's declaration of a
        /// property that a class implements only explicitly, which is not found under the plain
        /// name on the class. Null when nothing matches.
        /// </summary>
        public static PropertyInfo Get(Type type, string name, bool isStatis, bool nonPublic)
        {
            var flags = BindingFlags.Public | BindingFlags.DeclaredOnly | (isStatis ? BindingFlags.Static : BindingFlags.Instance);
            if (nonPublic)
                flags |= BindingFlags.NonPublic;

            for (var t = type; t != null; t = t.BaseType)
            {
                var prop = t.GetProperty(name, flags);
                if (prop != null)
                    return prop;
            }

            foreach (var i in type.GetInterfaces())
            {
                var prop = i.GetProperty(name, flags);
                if (prop != null)
                    return prop;
            }

            return null;
        }

        // Name

        public static PropertyInfo Get<R>(Expression<Func<R>> expression)
        {
            return GetInner(expression);
        }
        public static PropertyInfo Get<T, R>(Expression<Func<T, R>> expression)
        {
            return GetInner(expression);
        }
        /// <summary>
        /// The member argument only lets T be inferred; its value is never read.
        /// </summary>
        public static PropertyInfo Get<T, R>(T member, Expression<Func<T, R>> expression)
        {
            return GetInner(expression);
        }
        /// <summary>
        /// Throws InvalidCastException when the accessed member is a field rather than a property.
        /// </summary>
        internal static PropertyInfo GetInner(LambdaExpression expression)
        {
            return (PropertyInfo)GetMemberExpression(expression).Member;
        }

        // Chain

        private static IEnumerable<PropertyInfo> GetChain<R>(Expression<Func<R>> expression)
        {
            return GetChainInner(expression);
        }
        private static IEnumerable<PropertyInfo> GetChain<T, R>(Expression<Func<T, R>> expression)
        {
            return GetChainInner(expression);
        }
        private static IEnumerable<PropertyInfo> GetChain<T, R>(T member, Expression<Func<T, R>> expression)
        {
            return GetChainInner(expression);
        }
        /// <summary>
        /// The last property of the path is pushed first and each step moves one member access
        /// toward the lambda parameter, so for x =&gt; x.Address.City the stack holds City with
        /// Address on top; popping or enumerating yields Address then City, the order in which
        /// values are read. Casts inside the path, as in ((Home)x.Address).City, are stepped
        /// through, and a static property has no target expression, so the loop ends at once.
        /// </summary>
        internal static Stack<PropertyInfo> GetChainInner(LambdaExpression expression)
        {
            var chain = new Stack<PropertyInfo>();

            var my = GetMemberExpression(expression);
            chain.Push((PropertyInfo)my.Member);

            while (my.Expression != null)
            {
                switch (my.Expression.NodeType)
                {
                    case ExpressionType.Convert:
                    case ExpressionType.ConvertChecked:
                        var uny = my.Expression as UnaryExpression;
                        if (uny != null)
                            my = uny.Operand as MemberExpression;
                        break;
                    default:
                        my = my.Expression as MemberExpression;
                        break;
                }
                // Stops at the lambda parameter, a constant, or a non-property member such as a
                // captured variable's field.
                if (my == null || !(my.Member is PropertyInfo))
                    break;

                chain.Push((PropertyInfo)my.Member);
            }

            return chain;
        }

        // Name

        public static string Name<T>(Expression<Func<T>> expression)
        {
            return NameInner(expression);
        }
        public static string Name<T, R>(Expression<Func<T, R>> expression)
        {
            return NameInner(expression);
        }
        public static string Name<T, R>(T member, Expression<Func<T, R>> expression)
        {
            return NameInner(expression);
        }
        /// <summary>
        /// Unlike GetInner this also works for fields, since only Member.Name is read.
        /// </summary>
        internal static string NameInner(LambdaExpression expression)
        {
            return GetMemberExpression(expression).Member.Name;
        }

        // Chain Name

        public static string ChainName<T>(Expression<Func<T>> expression)
        {
            return ChainNameInner(expression);
        }
        public static string ChainName<T, R>(Expression<Func<T, R>> expression)
        {
            return ChainNameInner(expression);
        }
        public static string ChainName<T, R>(T member, Expression<Func<T, R>> expression)
        {
            return ChainNameInner(expression);
        }
        /// <summary>
        /// Example: x =&gt; x.Address.City gives "Address.City"; a single access x =&gt; x.Name
        /// gives "Name".
        /// </summary>
        internal static string ChainNameInner(LambdaExpression expression)
        {
            var names = new StringBuilder(32);
            foreach (var p in GetChainInner(expression))
            {
                if (names.Length > 0)
                    names.Append('.');

                names.Append(p.Name);
            }

            return names.ToString();
        }

        // Safe

        public static R SafeGetValue<T, R>(T member, Expression<Func<T, R>> expression, R defaultValue = default)
        {
            if (member == null)
                return defaultValue;

            object obj = member;
            foreach (var p in GetChainInner(expression))
            {
                obj = p.GetValue(obj, null);
                if (obj == null)
                    return defaultValue;
            }

            return (R)obj;
        }
        /// <summary>
        /// Every property but the last is read to reach the owner of the final one, which is then
        /// set; if member or any owner on the way is null, nothing is set and no error is raised.
        /// Example: x =&gt; x.Address.City reads Address from member, then sets City on it.
        /// </summary>
        public static void SafeSetValue<T, R>(T member, Expression<Func<T, R>> expression, R value)
        {
            if (member == null)
                return;

            object obj = member;

            var chain = GetChainInner(expression);
            while (chain.Count > 1)
            {
                obj = chain.Pop().GetValue(obj, null);
                if (obj == null)
                    return;
            }

            chain.Pop().SetValue(obj, value, null);
        }

        // Value

        public static object GetValue(Type type, string propertyName, bool nonPublic)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNull(propertyName, "propertyName");

            return GetValueInner(null, type, propertyName, nonPublic);
        }
        public static object GetValue(object obj, string propertyName, bool nonPublic)
        {
            AllarenGuard.ArgumentNotNull(obj, "obj");
            AllarenGuard.ArgumentNotNull(propertyName, "propertyName");

            return GetValueInner(obj, obj.GetType(), propertyName, nonPublic);
        }
        private static object GetValueInner(object obj, Type type, string propertyName, bool nonPublic)
        {
            // obj == null selects a static property. A missing property and a property whose value
            // is null both give null.
            var p = Get(type, propertyName, obj == null, nonPublic);
            if (p != null)
                return p.GetValue(obj, null);

            return null;
        }

        // Value

        public static object GetDefaultValue(Type type, string propertyName, bool nonPublic)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNull(propertyName, "propertyName");

            return GetDefaultValueInner(null, type, propertyName, nonPublic);
        }
        public static object GetDefaultValue(object obj, string propertyName, bool nonPublic)
        {
            AllarenGuard.ArgumentNotNull(obj, "obj");
            AllarenGuard.ArgumentNotNull(propertyName, "propertyName");

            return GetDefaultValueInner(obj, obj.GetType(), propertyName, nonPublic);
        }
        /// <summary>
        /// Returns the default of the property's type instead of reading it: null for reference
        /// types and a new zeroed instance for value types, e.g. 0 for int. Null also when the
        /// property is not found.
        /// </summary>
        private static object GetDefaultValueInner(object obj, Type type, string propertyName, bool nonPublic)
        {
            var p = Get(type, propertyName, obj == null, nonPublic);
            if (p != null)
            {
                if (!p.PropertyType.IsValueType)
                    return null;

                return Activator.CreateInstance(p.PropertyType);
            }

            return null;
        }

        // Set

        public static bool SetValue(Type type, string propertyName, bool nonPublic, object value)
        {
            AllarenGuard.ArgumentNotNull(type, "type");
            AllarenGuard.ArgumentNotNullOrEmpty(propertyName, "propertyName");

            return SetValueInner(null, type, propertyName, nonPublic, value);
        }
        public static bool SetValue(object obj, string propertyName, bool nonPublic, object value)
        {
            AllarenGuard.ArgumentNotNull(obj, "obj");
            AllarenGuard.ArgumentNotNullOrEmpty(propertyName, "propertyName");

            return SetValueInner(obj, obj.GetType(), propertyName, nonPublic, value);
        }
        /// <summary>
        /// Returns false only when no property of that name exists; errors raised while setting
        /// propagate.
        /// </summary>
        private static bool SetValueInner(object obj, Type type, string propertyName, bool nonPublic, object value)
        {
            var p = Get(type, propertyName, obj == null, nonPublic);
            if (p != null)
            {
                p.SetValue(obj, value, null);
                return true;
            }

            return false;
        }

        // Build

        public static Func<object, object> BuildGetAccessor(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanRead)
                return null;

            var m = propertyInfo.GetMethod;
            // GetBaseDefinition returns the method itself once the first declaration is reached,
            // which ends the loop; calling that declaration still dispatches virtually, so
            // overrides on derived instances run.
            while (true)
            {
                var b = m.GetBaseDefinition();
                if (b == null || b == m)
                    break;

                m = b;
            }

            var o = Expression.Parameter(typeof(object), "o");
            return Expression.Lambda<Func<object, object>>(
                Expression.Convert(
                    Expression.Call(
                        m.IsStatic ? null : Expression.Convert(o, m.DeclaringType),
                        m),
                    typeof(object)),
                o).Compile();
        }
        /// <summary>
        /// Like the object version but without boxing: no conversion is inserted, so the property
        /// type must fit T as it is, or Expression.Lambda rejects the body when the accessor is
        /// built.
        /// </summary>
        public static Func<object, T> BuildGetAccessor<T>(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanRead)
                return null;

            var m = propertyInfo.GetMethod;
            while (true)
            {
                var b = m.GetBaseDefinition();
                if (b == null || b == m)
                    break;

                m = b;
            }

            var o = Expression.Parameter(typeof(object), "o");
            return Expression.Lambda<Func<object, T>>(
                Expression.Call(
                    m.IsStatic ? null : Expression.Convert(o, m.DeclaringType),
                    m),
                o).Compile();
        }

        /// <summary>
        /// Null for a read-only property. The value is cast from object to the setter's parameter
        /// type only when the delegate runs, so a value of another type fails at that point, not
        /// when the accessor is built.
        /// </summary>
        public static Action<object, object> BuildSetAccessor(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanWrite)
                return null;

            var m = propertyInfo.SetMethod;
            while (true)
            {
                var b = m.GetBaseDefinition();
                if (b == null || b == m)
                    break;

                m = b;
            }

            var o = Expression.Parameter(typeof(object), "o");
            var v = Expression.Parameter(typeof(object), "v");
            return Expression.Lambda<Action<object, object>>(
                Expression.Call(
                    m.IsStatic ? null : Expression.Convert(o, m.DeclaringType),
                    m,
                    Expression.Convert(v, m.GetParameters()[0].ParameterType)),
                o, v).Compile();
        }
        /// <summary>
        /// Here v reaches the setter without a cast, so T must fit the property type as it is.
        /// </summary>
        public static Action<object, T> BuildSetAccessor<T>(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.CanWrite)
                return null;

            var m = propertyInfo.SetMethod;
            while (true)
            {
                var b = m.GetBaseDefinition();
                if (b == null || b == m)
                    break;

                m = b;
            }

            var o = Expression.Parameter(typeof(object), "o");
            var v = Expression.Parameter(typeof(T), "v");
            return Expression.Lambda<Action<object, T>>(
                 Expression.Call(
                    m.IsStatic ? null : Expression.Convert(o, m.DeclaringType),
                    m,
                    v),
                o, v).Compile();
        }

        // Helper

        public static PropertyInfo GetMethodProperty(MethodBase propertyMethod)
        {
            // Accessor methods carry IsSpecialName; so do operators and event accessors, which
            // match no property and give null, while ordinary methods return null without a
            // search. Properties of every visibility, static and instance, are compared against
            // each getter and setter of the declaring type.
            AllarenGuard.ArgumentNotNull(propertyMethod, "propertyMethod");

            if (propertyMethod.IsSpecialName)
                return propertyMethod.DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy).FirstOrDefault(p => (MethodBase)p.GetMethod == propertyMethod || (MethodBase)p.SetMethod == propertyMethod);
            return null;
        }
        /// <summary>
        /// A Convert around the member access appears when the lambda's return type differs from
        /// the member's, e.g. x =&gt; x.Age typed Func&lt;T, object&gt; with int Age, and is
        /// stripped here. Any other body, such as a method call or a constant, throws
        /// ArgumentException.
        /// </summary>
        internal static MemberExpression GetMemberExpression(LambdaExpression expression)
        {
            MemberExpression my = null;
            switch (expression.Body.NodeType)
            {
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    var uny = expression.Body as UnaryExpression;
                    if (uny != null)
                        my = uny.Operand as MemberExpression;
                    break;
                default:
                    my = expression.Body as MemberExpression;
                    break;
            }

            if (my == null)
                throw new ArgumentException("Expression is not member expression.", "expression");

            return my;
        }
    }
    /// <summary>
    /// Fixing T on the class leaves only R to be inferred, e.g. Property&lt;Customer&gt;.Name(x
    /// =&gt; x.Email) returns "Email" without an instance.
    /// </summary>
    public class Property<T>
    {
        public static PropertyInfo Get<R>(Expression<Func<T, R>> expression)
        {
            return Property.GetInner(expression);
        }
        public static string Name<R>(Expression<Func<T, R>> expression)
        {
            return Property.NameInner(expression);
        }
        public static string ChainName<R>(Expression<Func<T, R>> expression)
        {
            return Property.ChainNameInner(expression);
        }
    }
    /// <summary>
    /// Both types are fixed, so the lambda must return exactly R.
    /// </summary>
    public class Property<T, R>
    {
        public static PropertyInfo Get(Expression<Func<T, R>> expression)
        {
            return Property.GetInner(expression);
        }
        public static string Name(Expression<Func<T, R>> expression)
        {
            return Property.NameInner(expression);
        }
        public static string ChainName(Expression<Func<T, R>> expression)
        {
            return Property.ChainNameInner(expression);
        }
    }
}
