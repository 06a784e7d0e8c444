/*
 * Supplies images for the values of one enum type. Each image is fetched once from the value's
 * display descriptor and then cached under the value's integer.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Drawing
{
    internal class EnumImageProvider : IImageProvider
    {
        readonly Type m_enumType;
        Dictionary<int, object> m_images;

        public EnumImageProvider(Type enumType)
        {
            Guard.ArgumentIsEnumType(enumType, nameof(enumType));
            m_enumType = enumType;
        }

        /// <summary>
        /// Null, or a value not defined in the enum, gives null. The dictionary is created on the
        /// first load. Whatever the descriptor returns is stored, null included, so a later call
        /// finds it in the cache.
        /// </summary>
        public object GetImage(object value)
        {
            if (value == null || !Enum.IsDefined(m_enumType, value))
                return null;

            // From cache
            if (m_images != null && m_images.TryGetValue((int)value, out var bimg))
                return bimg;

            // Load and cache
            if (m_images == null)
                m_images = new Dictionary<int, object>();
            m_images[(int)value] = bimg = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(value).GetImage();

            return bimg;
        }
    }
}
