/*
 * Collects script snippets from report models, compiles them into one in-memory assembly and
 * creates instances of their types on request. Call RegisterScript for each model before
 * CompileScripts. GetScriptObject only works after CompileScripts has stored the assembly it
 * searches. CheckCompile builds a single script on its own, so it is compiled in isolation without
 * touching the stored assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using FenraNix.Reports.Models;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    public class ReportUnitGeneratorContext
    {
        /// <summary>
        /// Keyed by owning model, so each model contributes at most one script.
        /// </summary>
        private readonly Dictionary<BaseModel, ScriptData> m_scripts = new Dictionary<BaseModel, ScriptData>();
        private Assembly m_script;

        public ReportUnitModel UnitModel { get; }
        public ICollection<ScriptData> RegisterScripts => m_scripts.Values;
        public Func<IEnumerable<Assembly>> DefaultReferencesResolver { get; set; }

        public ReportUnitGeneratorContext(ReportUnitModel owner)
        {
            UnitModel = owner;
        }

        public void RegisterScript(ScriptData data)
        {
            // A second registration for the same owner throws rather than replacing the first.
            if (m_scripts.ContainsKey(data.Owner))
                throw new Exception();

            m_scripts[data.Owner] = data;
        }
        public object GetScriptObject(BaseModel owner)
        {
            if (!m_scripts.TryGetValue(owner, out var scriptData))
                return null;

            return TryCreateInstance(m_script, scriptData.TypeName);
        }

        public void CompileScripts()
        {
            // Scripts sharing a GroupName are concatenated into one source text, and each group
            // becomes a separate source passed to the compiler.
            var groups = from d in m_scripts.Values
                         group d by d.GroupName;

            var scripts = new List<string>();
            foreach (var group in groups)
            {
                // Every source starts with these two namespaces. The set merges in each script's
                // References, so a repeated namespace appears only once.
                var usings = new HashSet<string>
                            {
                                "System",
                                "System.Drawing"
                            };
                var source = new StringBuilder();
                foreach (var script in group)
                {
                    usings.AddRange(script.References);
                    source.AppendLine(script.Source);
                }

                source.Insert(0, string.Join("\n", usings.Select(x => $"using {x};")));
                scripts.Add(source.ToString());
            }

            m_script = DynamicAssemblyCompiler.Compile(scripts.ToArray(), null, DefaultReferencesResolver?.Invoke());
        }
        public void CheckCompile(ScriptData data)
        {
            var usings = new HashSet<string>
                            {
                                "System",
                                "System.Drawing"
                            };

            usings.AddRange(data.References);
            var source = new StringBuilder();
            source.AppendMany("\n", usings, x => $"using {x};");
            source.AppendLine()
                .AppendLine(data.Source);

            DynamicAssemblyCompiler.Compile(new[] { source.ToString() }, null, DefaultReferencesResolver?.Invoke());
        }

        #region Helpers

        /// <summary>
        /// Picks the first concrete type with a public parameterless constructor whose short or
        /// full name matches typeName, and returns null if none matches.
        /// </summary>
        private static object TryCreateInstance(Assembly assembly, string typeName)
        {
            var type = assembly
                .GetTypes()
                .Where(i => !i.IsInterface &&
                            !i.IsAbstract &&
                            i.GetConstructor(Type.EmptyTypes) != null && (i.Name == typeName || i.FullName == typeName))
                .FirstOrDefault();
            if (type == null)
                return null;

            return Activator.CreateInstance(type);
        }

        #endregion
    }
}
