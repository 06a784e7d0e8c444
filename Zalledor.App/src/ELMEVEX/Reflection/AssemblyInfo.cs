using System;
using System.Reflection;

namespace ELMEVEX.Reflection
{
    /// <summary>
    /// The name, version and title/product attributes of an assembly.
    /// </summary>
    public class AssemblyInfo
    {
        public Assembly Assembly { get; }

        public string Name => Assembly.GetName().Name;
        public string Title => Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        public string Product => Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        public Version Version => Assembly.GetName().Version;

        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        }
    }
}
