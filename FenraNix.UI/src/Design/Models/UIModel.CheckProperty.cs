using System;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Design.Descriptors;

namespace FenraNix.UI.Design.Models
{
    public partial class UIModel
    {
        /// <summary>
        /// The member of that name, also when the view does not show it; throws when the view model
        /// has no such member.
        /// </summary>
        public UIProperty CheckProperty(string name)
        {
            var property = FindProperty(name);
            if (property != null)
                return property;

            var descriptors = TypeDescriptorProvider.Default.CreateFromObject(Instance).Properties;
            for (var i = 0; i < descriptors.Count; i++)
                if (descriptors[i].Name == name)
                    return new UIProperty(new UIModelPropertyDescriptor(descriptors[i], i));

            throw new ArgumentException($"Property '{name}' not found in '{Type.FullName}'.", nameof(name));
        }
    }
}
