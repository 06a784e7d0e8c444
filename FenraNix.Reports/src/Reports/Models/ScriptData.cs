/*
 * Bundles a script's owner, group, type name, namespace references and source, and joins the
 * references and source into one text.
 */
using System.Text;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    public class ScriptData
    {
        public BaseModel Owner { get; }
        public string GroupName { get; }
        public string TypeName { get; }
        public string[] References { get; }
        public string Source { get; }

        public ScriptData(BaseModel owner, string groupName, string typeName, string[] references, string source)
        {
            Owner = owner;
            GroupName = groupName;
            TypeName = typeName;
            References = references;
            Source = source;
        }

        public string GetFullSource()
        {
            var sb = new StringBuilder();

            // Writes one using line per reference, then a blank line and Source. With System and
            // System.Linq that is two using lines, an empty line and the source; an empty array
            // gives only the blank line and Source.
            foreach (var reference in References)
                sb.AppendFormatLine("using {0};", reference);

            sb.AppendLine();
            sb.Append(Source);

            return sb.ToString();
        }
    }
}
