using System;

namespace ImportPlugin.Models.Properties
{
    /// <summary>
    /// A leaf field of an API method's input or return type, by its dotted path.
    /// </summary>
    public class PropertyModel
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public Type PropertyType { get; set; }
        public bool IsApiRequred { get; set; }
    }
}
