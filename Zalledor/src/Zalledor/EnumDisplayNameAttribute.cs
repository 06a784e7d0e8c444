using System;

namespace Zalledor
{
    /// <summary>
    /// The name an enum member is shown under: a display name, as the views read one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public EnumDisplayNameAttribute(string displayName) : base(displayName) { }
    }
}
