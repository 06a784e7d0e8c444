using System.IO;
using System.Reflection;
using System.Text;

namespace Allaren.Sketchbook.Utils
{
    internal static class AssemblyResourcesHelper
    {
        /// <summary>
        /// Reads an embedded resource as UTF-8 text; a name the assembly does not hold gives null.
        /// </summary>
        internal static string GetResourceAsString(Assembly assembly, string resourceName)
        {
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return null;

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
