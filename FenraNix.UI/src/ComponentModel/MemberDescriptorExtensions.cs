/*
 * Tells whether a member descriptor has an attribute of type T; null attributes count as having
 * none.
 */
using System;
using System.Linq;

namespace FenraNix.UI.ComponentModel
{
    public static class MemberDescriptorExtensions
    {
        public static bool HasAttribute<T>(this IMemberDescriptor descriptor) where T : Attribute
        {
            return descriptor.Attributes?.OfType<T>().Any() == true;
        }
    }
}
