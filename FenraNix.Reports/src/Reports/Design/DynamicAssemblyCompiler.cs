/*
 * Parses each source string into a syntax tree, references every non-dynamic assembly with a file
 * location from the current domain plus the caller's list, compiles everything as one library and
 * loads the emitted bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace FenraNix.Reports.Design
{
    /// <summary>
    /// Compiles C# sources into an in-memory assembly with Roslyn. The assemblies loaded in the
    /// application domain are referenced, plus the given ones; errors throw with their text.
    /// </summary>
    internal static class DynamicAssemblyCompiler
    {
        public static Assembly Compile(string[] sources, string assemblyName, IEnumerable<Assembly> references)
        {
            var trees = sources.Select(x => CSharpSyntaxTree.ParseText(x));
            // Grouping by location removes duplicates, so an assembly that is both loaded and
            // passed in is referenced once.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Concat(references ?? Enumerable.Empty<Assembly>())
                .Where(x => !x.IsDynamic && !string.IsNullOrEmpty(x.Location))
                .GroupBy(x => x.Location)
                .Select(x => MetadataReference.CreateFromFile(x.Key));

            // A null name gets a fresh generated one, so repeated compiles do not collide.
            var compilation = CSharpCompilation.Create(assemblyName ?? "ReportScripts_" + Guid.NewGuid().ToString("N"), trees, assemblies,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            using (var stream = new MemoryStream())
            {
                var result = compilation.Emit(stream);
                // Only error-severity diagnostics go into the message.
                if (!result.Success)
                    throw new InvalidOperationException(string.Join(Environment.NewLine, result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error)));

                return Assembly.Load(stream.ToArray());
            }
        }
    }
}
