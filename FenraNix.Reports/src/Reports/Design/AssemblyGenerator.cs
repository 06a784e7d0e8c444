/*
 * Renders a CodeDom compile unit as C# text through CSharpCodeProvider, writing into a
 * StringWriter whose text is read before disposal.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;

namespace FenraNix.Reports.Design
{
    /// <summary>
    /// Writes a CodeDom compile unit as C# source.
    /// </summary>
    internal class AssemblyGenerator
    {
        public string GenerateCode(CodeCompileUnit compileUnit)
        {
            using (var provider = new CSharpCodeProvider())
            using (var writer = new StringWriter())
            {
                // C bracing puts each brace on its own line.
                provider.GenerateCodeFromCompileUnit(compileUnit, writer, new CodeGeneratorOptions { BracingStyle = "C" });
                return writer.ToString();
            }
        }
    }
}
