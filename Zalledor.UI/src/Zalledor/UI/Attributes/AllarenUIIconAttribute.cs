using System;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.Attributes
{
    /// <summary>
    /// An icon of <see cref="AllarenIcons"/>, by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class AllarenUIIconAttribute : UIIconAttribute
    {
        public AllarenUIIconAttribute(string name)
            : base(typeof(AllarenIcons), name)
        {
        }
    }
}
