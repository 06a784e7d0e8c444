using System;
using System.Reflection;

namespace FenraNix.UI
{
    /// <summary>
    /// Image hooks the platform plugs in, since the core treats images as plain objects.
    /// </summary>
    public static class UIPlatformUtils
    {
        public static Func<Type, bool> IsImageType { get; set; } = x => false;
        public static Func<Assembly, string, object> GetImageFromEmbeddedResource { get; set; } = (assembly, name) => null;
    }
}
