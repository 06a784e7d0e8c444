/*
 * Bundles three CodeDom objects, a namespace, a type declaration and a method. They are set once
 * at construction and exposed read-only, and only to code in the same assembly.
 */
using System.CodeDom;

namespace FenraNix.Reports.Design
{
    public class ReportUnitClassGeneratorContext
    {
        internal CodeNamespace RootNamespace { get; }
        internal CodeTypeDeclaration BuilderType { get; }
        internal CodeMemberMethod CreateBuilderMethod { get; }

        public ReportUnitClassGeneratorContext(CodeNamespace rootNamespace, CodeTypeDeclaration builderType, CodeMemberMethod createBuilderMethod)
        {
            RootNamespace = rootNamespace;
            BuilderType = builderType;
            CreateBuilderMethod = createBuilderMethod;
        }
    }
}
