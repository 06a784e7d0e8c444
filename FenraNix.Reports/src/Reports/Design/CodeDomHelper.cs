/*
 * Builds System.CodeDom trees for generated code: variable and method declarations, assignments,
 * member references, calls, enum literals, and statements that rebuild a live object graph.
 * CreateObject is the entry for object graphs. Primitives, enums and null become a single
 * expression. Other objects go through CreateObjectCore, which reads public members by reflection
 * and emits a temporary declaration plus one assignment per non-default member, recursing into
 * member values. Temporaries are tracked in a list shared by one CreateObject call, and a released
 * temporary of the same type is reused. Lambda-based overloads turn member lambdas into member
 * chains through GetMemberChain and translate small value lambdas through ToCodeExpression.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom;
using System.Reflection;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    public static class CodeDomHelper
    {
        public static CodeCommentStatement Comment()
        {
            return Comment(string.Empty);
        }
        public static CodeCommentStatement Comment(string comment)
        {
            return new CodeCommentStatement(comment);
        }

        public static CodeExpression TypeOf(Type type)
        {
            return new CodeTypeOfExpression(type);
        }
        /// <summary>
        /// Declares the variable with its own type TVariable and no initializer; the name is taken
        /// from the CodeVariable.
        /// </summary>
        public static CodeVariableDeclarationStatement DeclareVariable<TVariable>(CodeVariable<TVariable> variable)
        {
            var type = new CodeTypeReference(typeof(TVariable));
            return new CodeVariableDeclarationStatement(type, variable.Name);
        }
        /// <summary>
        /// The constraint makes the initializer's type assignable to TVariable, while the
        /// declaration keeps TVariable as its type. The lambda body must be a form that
        /// ToCodeExpression accepts, or the call throws.
        /// </summary>
        public static CodeVariableDeclarationStatement DeclareVariable<TVariable, TValue>(CodeVariable<TVariable> variable, Expression<Func<TValue>> initExpression) where TValue : TVariable
        {
            var type = new CodeTypeReference(typeof(TVariable));
            return new CodeVariableDeclarationStatement(type, variable.Name, ToCodeExpression(initExpression));
        }
        public static CodeVariableDeclarationStatement DeclareVariable<T>(string name, Expression<Func<T>> initExpression)
        {
            return DeclareVariable<T>(name, ToCodeExpression(initExpression));
        }
        public static CodeVariableDeclarationStatement DeclareVariable<T>(string name, CodeExpression initExpression = null)
        {
            var type = new CodeTypeReference(typeof(T));
            return new CodeVariableDeclarationStatement(type, name, initExpression);
        }
        /// <summary>
        /// Non-generic form for types known only at run time; CreateObjectCore uses it to declare
        /// its temporaries.
        /// </summary>
        public static CodeVariableDeclarationStatement DeclareVariable(Type type, string name, CodeExpression initExpression = null)
        {
            var typeReference = new CodeTypeReference(type);
            return new CodeVariableDeclarationStatement(typeReference, name, initExpression);
        }

        /// <summary>
        /// Item1 holds statements that must run before Item2 is evaluated. For a primitive the list
        /// is empty. Example: a Foo whose int property X is 5 yields "Foo tmp0 = new Foo(); tmp0.X
        /// = 5;" with expression tmp0.
        /// </summary>
        public static Tuple<IList<CodeStatement>, CodeExpression> CreateObject(object obj)
        {
            if (IsPrimitive(obj))
                return new Tuple<IList<CodeStatement>, CodeExpression>(new CodeStatement[0], Primitive(obj));

            var statements = new List<CodeStatement>();
            // A fresh variable list per call makes temporary names start again at tmp0. The
            // claimed temporary is discarded because nothing after this point reuses it.
            var expression = CreateObjectCore(obj, statements, new List<TemporaryVariable>(), out _);
            return new Tuple<IList<CodeStatement>, CodeExpression>(statements, expression);
        }

        /// <summary>
        /// InUse is true while the variable holds an object whose expression has not yet been
        /// consumed by its parent. Once released, it may be reassigned to a new instance of exactly
        /// the same Type.
        /// </summary>
        private class TemporaryVariable
        {
            public Type Type;
            public string Name;
            public bool InUse;
        }

        /// <summary>
        /// Appends statements and returns the expression for obj. currentVariable is the temporary
        /// it claimed, or null when the result is inline. Callers release that temporary after
        /// using the returned expression, which is valid because the value has by then been stored
        /// in its parent.
        /// </summary>
        private static CodeExpression CreateObjectCore(object obj, List<CodeStatement> statements, List<TemporaryVariable> variables, out TemporaryVariable currentVariable)
        {
            currentVariable = null;

            if (IsPrimitive(obj))
                return Primitive(obj);
            // IsPrimitive excludes DateTime, so it is handled here as a constructor call with year
            // through millisecond. The Kind and any ticks below a millisecond are not part of the
            // expression.
            if (obj is DateTime d)
                return new CodeObjectCreateExpression(new CodeTypeReference(typeof(DateTime)), new[] { new CodePrimitiveExpression(d.Year), new CodePrimitiveExpression(d.Month), new CodePrimitiveExpression(d.Day), new CodePrimitiveExpression(d.Hour), new CodePrimitiveExpression(d.Minute), new CodePrimitiveExpression(d.Second), new CodePrimitiveExpression(d.Millisecond) });

            var type = obj.GetType();
            // The object is recreated with a parameterless constructor followed by member
            // assignments, so a type that fails this check cannot be rebuilt.
            if (!type.HasDefaultConstructor())
                throw new ArgumentException("Default constructor not found.");

            // Public readable instance properties without index parameters and public writable
            // instance fields are taken, except those marked IgnoreDataMember.
            var members = type.GetRuntimeProperties().Where(x => (x.GetMethod?.IsPublic ?? false) && !x.GetMethod.IsStatic && x.GetIndexParameters().Length == 0).Cast<MemberInfo>()
                .Concat(type.GetRuntimeFields().Where(x => x.IsPublic && !x.IsStatic && !x.IsInitOnly && !x.IsLiteral))
                .Where(x => x.GetCustomAttribute<IgnoreDataMemberAttribute>() == null)
                .ToList();
            // With no members to copy, a bare "new T()" is returned inline and no temporary is
            // claimed.
            if (members.Count == 0)
                return Create(type);

            // Reusing a released temporary emits a plain assignment, not a second declaration of
            // the same name. Example: two sibling Point properties both use tmp1, with "tmp1 = new
            // Point();" emitted for the second.
            currentVariable = variables.FirstOrDefault(x => x.Type == type && !x.InUse);
            if (currentVariable != null)
            {
                currentVariable.InUse = true;
                statements.Add(Assign(VariableTarget(currentVariable.Name), Create(type)));
            }
            else
            {
                // Temporaries are never removed from the list, so naming by count keeps every name
                // unique: tmp0, tmp1 and so on.
                currentVariable = new TemporaryVariable
                {
                    Type = type,
                    InUse = true,
                    Name = $"tmp{variables.Count}"
                };
                variables.Add(currentVariable);
                statements.Add(DeclareVariable(currentVariable.Type, currentVariable.Name, Create(type)));
            }

            foreach (var member in members)
            {
                switch (member)
                {
                    case PropertyInfo property:
                        {
                            // A property with no public setter is still visited when its type is a
                            // reference type other than string, because such a property can be
                            // filled in place.
                            if ((property.SetMethod?.IsPublic ?? false) || (!property.PropertyType.IsValueType && property.PropertyType != typeof(string)))
                            {
                                var value = property.GetValue(obj, null);
                                // Nulls and value-type defaults are skipped, compared against
                                // Activator.CreateInstance. Example: an int property holding 0
                                // emits nothing.
                                if (value != null && (!property.PropertyType.IsValueType || !Equals(value, Activator.CreateInstance(property.PropertyType))))
                                {
                                    var target = MemberTarget(VariableTarget(currentVariable.Name), property);

                                    // Without a public setter, the property can only be filled in
                                    // place; a non-collection value emits nothing.
                                    if (!(property.SetMethod?.IsPublic ?? false))
                                    {
                                        // Both the runtime value and the declared property type
                                        // must be collections, either non-generic ICollection or
                                        // ICollection<>, so that the generated Add call exists on
                                        // the target.
                                        if (value is System.Collections.IEnumerable e && (e is System.Collections.ICollection || e.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))) && (typeof(System.Collections.ICollection).IsAssignableFrom(property.PropertyType) || property.PropertyType.ContainsGenericDefinition(typeof(ICollection<>))))
                                        {
                                            foreach (var o in e)
                                            {
                                                // Each item is converted on its own and its
                                                // temporary is released right after the Add, so the
                                                // next item of the same type can reuse it.
                                                var itemExpr = CreateObjectCore(o, statements, variables, out var tmp);
                                                statements.Add(Statement(Invoke(target, "Add", itemExpr)));
                                                if (tmp != null)
                                                    tmp.InUse = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A public setter gets a direct assignment of the
                                        // converted value.
                                        var expr = CreateObjectCore(value, statements, variables, out var tmp);
                                        statements.Add(Assign(target, expr));
                                        if (tmp != null)
                                            tmp.InUse = false;
                                    }
                                }
                            }
                            break;
                        }
                    case FieldInfo field:
                        {
                            // Readonly and const fields were filtered out, so every field reaching
                            // here can be assigned; the skip rule for null and default values
                            // matches the property case.
                            var value = field.GetValue(obj);
                            if (value != null && (!field.FieldType.IsValueType || !Equals(value, Activator.CreateInstance(field.FieldType))))
                            {
                                var target = MemberTarget(VariableTarget(currentVariable.Name), member);
                                var expr = CreateObjectCore(value, statements, variables, out var tmp);
                                statements.Add(Assign(target, expr));
                                if (tmp != null)
                                    tmp.InUse = false;
                            }
                            break;
                        }
                }
            }

            // The claimed temporary is returned still marked in use; the caller releases it.
            return VariableTarget(currentVariable.Name);
        }

        /// <summary>
        /// Copies the signature of the delegate's Invoke method: its return type and each
        /// parameter's type and name. Example: Func&lt;int, string&gt; yields a method returning
        /// string with one int parameter.
        /// </summary>
        public static CodeMemberMethod DeclareMethodFromDelegateType(string name, MemberAttributes attributes, Type delegateType, IEnumerable<CodeStatement> statements)
        {
            var delegateMethod = delegateType.GetMethod("Invoke");
            var method = DeclareMethod(name, attributes, delegateMethod.ReturnType, statements);

            foreach (var parameter in delegateMethod.GetParameters())
                method.Parameters.Add(new CodeParameterDeclarationExpression(parameter.ParameterType, parameter.Name));

            return method;
        }
        public static CodeMemberMethod DeclareMethodFromDelegateType(string name, MemberAttributes attributes, Type delegateType, params CodeStatement[] statements)
        {
            return DeclareMethodFromDelegateType(name, attributes, delegateType, (IEnumerable<CodeStatement>)statements);
        }
        /// <summary>
        /// The cast selects the IEnumerable overload, so this forwards instead of calling itself.
        /// </summary>
        public static CodeMemberMethod DeclareMethod(string name, MemberAttributes attributes, Type returnType, params CodeStatement[] statements)
        {
            return DeclareMethod(name, attributes, returnType, (IEnumerable<CodeStatement>)statements);
        }
        /// <summary>
        /// Statements are added in the order they are enumerated.
        /// </summary>
        public static CodeMemberMethod DeclareMethod(string name, MemberAttributes attributes, Type returnType, IEnumerable<CodeStatement> statements)
        {
            var result = new CodeMemberMethod
            {
                Name = name,
                Attributes = attributes,
                ReturnType = new CodeTypeReference(returnType),
            };
            foreach (var statement in statements)
                result.Statements.Add(statement);

            return result;
        }

        /// <summary>
        /// A defined value becomes Type.Member. An undefined value is split into named flags,
        /// largest first. If no flag matches, or some bits match no flag, it becomes a cast of
        /// the raw number.
        /// </summary>
        public static CodeExpression EnumValue(Enum value)
        {
            if (Enum.IsDefined(value.GetType(), value))
                return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(value.GetType()), value.ToString());

            // Example with A=1, B=2, C=4: the undefined value 3 skips C, takes B, leaving 1, then
            // takes A, leaving 0, and yields B | A. The value 9 takes A, and the leftover 8 makes
            // the result a cast.
            var val = Convert.ToInt64(value);
            var constValues = new List<object>();

            // Descending order lets a multi-bit member claim its bits before the single flags
            // inside it.
            foreach (var v in Enum.GetValues(value.GetType()).Cast<object>().OrderByDescending(x => x))
            {
                var cv = Convert.ToInt64(v);
                // A zero-valued member would match any value, so it is skipped. Bits left over when
                // the loop ends make the result a cast of the raw number.
                if (cv != 0 && (val & cv) == cv)
                {
                    constValues.Add(v);
                    val &= ~cv;

                    if (val == 0)
                        break;
                }
            }

            // The cast wraps the value as a long literal with the enum type.
            if (constValues.Count == 0 || val != 0)
                return new CodeCastExpression(new CodeTypeReference(value.GetType()), Primitive(Convert.ToInt64(value)));

            // The largest matched flag comes first and each further flag is OR-ed on the right.
            CodeExpression result = new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(value.GetType()), constValues[0].ToString());
            for (var i = 1; i < constValues.Count; i++)
                result = new CodeBinaryOperatorExpression(result, CodeBinaryOperatorType.BitwiseOr, new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(value.GetType()), constValues[i].ToString()));

            return result;
        }

        public static CodeExpression ThisTarget()
        {
            return new CodeThisReferenceExpression();
        }
        /// <summary>
        /// Example: x =&gt; x.A.B becomes this.A.B.
        /// </summary>
        public static CodeExpression ThisTarget<TTarget, TMember>(Expression<Func<TTarget, TMember>> member)
        {
            return Target(new CodeThisReferenceExpression(), member);
        }
        public static CodeExpression VariableTarget(string variableName)
        {
            return new CodeVariableReferenceExpression(variableName);
        }
        /// <summary>
        /// Only properties and fields can be referenced; any other member kind throws
        /// ArgumentException.
        /// </summary>
        public static CodeExpression MemberTarget(CodeExpression targetRoot, MemberInfo memberInfo)
        {
            if (memberInfo is PropertyInfo)
                return new CodePropertyReferenceExpression(targetRoot, memberInfo.Name);
            if (memberInfo is FieldInfo)
                return new CodeFieldReferenceExpression(targetRoot, memberInfo.Name);
            throw new ArgumentException();
        }

        public static CodeExpression Target<TTarget>(CodeVariable<TTarget> variable)
        {
            return new CodeVariableReferenceExpression(variable.Name);
        }
        public static CodeExpression Target<TTarget, TMember>(CodeVariable<TTarget> variable, Expression<Func<TTarget, TMember>> member)
        {
            return Target(new CodeVariableReferenceExpression(variable.Name), member);
        }

        /// <summary>
        /// Members from GetMemberChain are applied in order, and each one wraps the expression
        /// built so far.
        /// </summary>
        private static CodeExpression Target<TTarget, TMember>(CodeExpression targetRoot, Expression<Func<TTarget, TMember>> member)
        {
            var chain = member.GetMemberChain();
            foreach (var info in chain)
                targetRoot = MemberTarget(targetRoot, info);

            return targetRoot;
        }

        /// <summary>
        /// Null counts as primitive, and Primitive turns it into a null literal.
        /// </summary>
        public static bool IsPrimitive(object obj)
        {
            return obj == null || IsPrimitive(obj.GetType());
        }
        /// <summary>
        /// Enums count as primitive, as does every TypeCode except Object and DateTime, so strings,
        /// numbers, bool and char are included.
        /// </summary>
        public static bool IsPrimitive(Type primitiveType)
        {
            var typeCode = Type.GetTypeCode(primitiveType);
            return primitiveType.IsEnum || (typeCode != TypeCode.Object && typeCode != TypeCode.DateTime);
        }
        /// <summary>
        /// Enums are routed to EnumValue. Values whose TypeCode is Object or DBNull throw
        /// ArgumentException.
        /// </summary>
        public static CodeExpression Primitive(object primitive)
        {
            if (primitive == null)
                return new CodePrimitiveExpression(null);
            if (primitive.GetType().IsEnum)
                return EnumValue((Enum)primitive);

            switch (Type.GetTypeCode(primitive.GetType()))
            {
                case TypeCode.Object:
                case TypeCode.DBNull: throw new ArgumentException();
                default: return new CodePrimitiveExpression(primitive);
            }
        }

        public static CodeAssignStatement Assign<TVariable, TValue>(CodeVariable<TVariable> target, Expression<Func<TValue>> expression) where TValue : TVariable
        {
            return new CodeAssignStatement(Target(target), ToCodeExpression(expression));
        }
        public static CodeAssignStatement Assign<TVariable>(CodeVariable<TVariable> target, CodeExpression expression)
        {
            return new CodeAssignStatement(Target(target), expression);
        }
        /// <summary>
        /// The lambda body must be a static call, a constructor or a constant. A value-typed body
        /// compiles to a conversion node, and ToCodeExpression does not accept it.
        /// </summary>
        public static CodeAssignStatement Assign(CodeExpression target, Expression<Func<object>> expression)
        {
            return new CodeAssignStatement(target, ToCodeExpression(expression));
        }
        public static CodeAssignStatement Assign(CodeExpression target, CodeExpression expression)
        {
            return new CodeAssignStatement(target, expression);
        }

        public static CodeExpression Create(Type type, params CodeExpression[] arguments)
        {
            return new CodeObjectCreateExpression(new CodeTypeReference(type), arguments);
        }

        /// <summary>
        /// methodName is called with default(TTarget), so it must produce the name without touching
        /// the instance, for example with nameof. For reference types, dereferencing that argument
        /// throws.
        /// </summary>
        public static CodeMethodInvokeExpression Invoke<TTarget>(CodeVariable<TTarget> variable, Func<TTarget, string> methodName, params CodeExpression[] arguments)
        {
            return Invoke(Target(variable), methodName(default(TTarget)), arguments);
        }
        public static CodeMethodInvokeExpression Invoke<TTarget, TMember>(CodeVariable<TTarget> variable, Expression<Func<TTarget, TMember>> member, Func<TMember, string> methodName, params CodeExpression[] arguments)
        {
            return Invoke(Target(variable, member), methodName(default(TMember)), arguments);
        }
        public static CodeMethodInvokeExpression Invoke(CodeExpression target, string methodName, params CodeExpression[] arguments)
        {
            return new CodeMethodInvokeExpression(target, methodName, arguments);
        }
        /// <summary>
        /// Builds a static call on targetType.
        /// </summary>
        public static CodeMethodInvokeExpression Invoke(Type targetType, string methodName, params CodeExpression[] arguments)
        {
            return new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(new CodeTypeReferenceExpression(targetType), methodName), arguments);
        }

        public static CodeExpressionStatement Statement(CodeExpression expression)
        {
            return new CodeExpressionStatement(expression);
        }

        private static CodeExpression ToCodeExpression(LambdaExpression expression)
        {
            return ToCodeExpression(expression.Body);
        }
        /// <summary>
        /// Only static calls, constructor calls and constants are translated, with arguments
        /// converted recursively. An instance call throws ArgumentException; any other node throws
        /// NotSupportedException. Example: () =&gt; Math.Max(1, 2) becomes Math.Max(1, 2).
        /// </summary>
        private static CodeExpression ToCodeExpression(Expression expression)
        {
            if (expression is MethodCallExpression call)
            {
                if (call.Object != null)
                    throw new ArgumentException();

                return new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(new CodeTypeReferenceExpression(call.Method.DeclaringType), call.Method.Name), call.Arguments.Select(ToCodeExpression).ToArray());
            }
            if (expression is NewExpression @new)
                return new CodeObjectCreateExpression(new CodeTypeReference(@new.Constructor.DeclaringType), @new.Arguments.Select(ToCodeExpression).ToArray());
            // A captured local reaches here as member access on a closure, not as a constant, so
            // it is rejected.
            if (expression is ConstantExpression constant)
                return new CodePrimitiveExpression(constant.Value);

            throw new NotSupportedException();
        }
    }
}
