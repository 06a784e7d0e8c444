using System;

namespace Zalledor
{
    /// <summary>
    /// The name an enum member is shown under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public string DisplayName { get; }

        public EnumDisplayNameAttribute(string displayName) => DisplayName = displayName;
    }
}
