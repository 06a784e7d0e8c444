/*
 * Defines an attribute that attaches description text to a class, optionally paired with the
 * interface type the text refers to.
 */
using System;

namespace Zalledor.Data.Scripts.Attributes
{
    /// <summary>
    /// AllowMultiple lets one class carry several descriptions, such as one per implemented
    /// interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenExtensionImplementationDescriptionAttribute : Attribute
    {
        public AllarenExtensionImplementationDescriptionAttribute(Type implementedInterface, string description)
        {
            ImplementedInterface = implementedInterface;
            Description = description;
        }

        /// <summary>
        /// Leaves ImplementedInterface null.
        /// </summary>
        public AllarenExtensionImplementationDescriptionAttribute(string description)
        {
            Description = description;
        }

        public Type ImplementedInterface { get; private set; }
        public string Description { get; private set; }
    }
}
