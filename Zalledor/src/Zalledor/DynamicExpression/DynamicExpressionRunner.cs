using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;

namespace Zalledor.DynamicExpression
{
    /// <summary>
    /// Runs a dynamic expression: its code is the body of a C# method that returns the
    /// descriptor's return type and may call the descriptor's functions and read its variables by
    /// name. An expression that is off gives the descriptor's default value.
    /// </summary>
    public static class DynamicExpressionRunner
    {
        public static object Run(IDynamicExpressionDescriptor descriptor)
        {
            var content = descriptor.ExpressionContent;
            if (content?.Enable != true || string.IsNullOrWhiteSpace(content.Code))
                return descriptor.ReturnDefaultValue;

            var functions = descriptor.Functions ?? new DynamicExpressionFunction[0];
            var variables = (descriptor.EnvironmentVariables ?? new DynamicExpressionVariable[0]).Concat(descriptor.RunVariables ?? new DynamicExpressionVariable[0]).ToArray();

            using (var provider = new CSharpCodeProvider())
            {
                string TypeName(Type type) => provider.GetTypeOutput(new CodeTypeReference(type));

                var code = new StringBuilder();
                code.AppendLine("using System; using System.Linq; using System.Collections.Generic;");
                code.AppendLine("public static class DynamicExpressionHost {");
                code.AppendLine("public static Delegate[] F; public static object[] V;");
                for (int i = 0; i < functions.Length; i++)
                {
                    var invoke = functions[i].Value.GetType().GetMethod("Invoke");
                    var parameters = invoke.GetParameters();
                    code.Append($"static {TypeName(invoke.ReturnType)} {functions[i].Name}(")
                        .Append(string.Join(", ", parameters.Select((p, j) => TypeName(p.ParameterType) + " a" + j)))
                        .Append($") {{ {(invoke.ReturnType == typeof(void) ? "" : "return (" + TypeName(invoke.ReturnType) + ")")}F[{i}].DynamicInvoke(new object[] {{ ")
                        .Append(string.Join(", ", parameters.Select((p, j) => "a" + j)))
                        .AppendLine(" }); }");
                }
                for (int i = 0; i < variables.Length; i++)
                    code.AppendLine($"static object {variables[i].Name} {{ get {{ return V[{i}]; }} }}");
                code.AppendLine($"public static {TypeName(descriptor.ReturnType)} Run() {{");
                code.AppendLine(content.Code);
                code.AppendLine("} }");

                var options = new CompilerParameters { GenerateInMemory = true };
                options.ReferencedAssemblies.Add("System.dll");
                options.ReferencedAssemblies.Add("System.Core.dll");
                foreach (var type in descriptor.References ?? new Type[0])
                    options.ReferencedAssemblies.Add(type.Assembly.Location);

                var result = provider.CompileAssemblyFromSource(options, code.ToString());
                if (result.Errors.HasErrors)
                    throw new InvalidOperationException("Błąd wyrażenia: " + string.Join(Environment.NewLine, result.Errors.Cast<CompilerError>().Where(x => !x.IsWarning).Select(x => x.ErrorText)));

                var host = result.CompiledAssembly.GetType("DynamicExpressionHost");
                host.GetField("F").SetValue(null, functions.Select(x => x.Value).ToArray());
                host.GetField("V").SetValue(null, variables.Select(x => x.Value).ToArray());
                try
                {
                    return host.GetMethod("Run").Invoke(null, null);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
        }
    }
}
