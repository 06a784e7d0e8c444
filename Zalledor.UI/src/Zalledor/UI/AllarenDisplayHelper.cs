using System;
using FenraNix.UI.ComponentModel;

namespace Zalledor.UI
{
    /// <summary>
    /// Display names of types and enum values, as the views show them.
    /// </summary>
    public static class AllarenDisplayHelper
    {
        public static string GetDisplayName(Type type) => UIMemberDisplayDescriptorProvider.GetDescriptor(type).DisplayName;
        /// <summary>
        /// An enum value's display name; a value that is no defined member shows as its number.
        /// </summary>
        public static string GetDisplayName(Enum value) => UIMemberDisplayDescriptorProvider.TryGetDescriptorForEnumValue(value)?.DisplayName ?? value.ToString();
    }
}
