using System;
using System.ComponentModel.Composition;

namespace Zalledor.UI.Dialogs.Interfaces.LegacyMode
{
    /// <summary>
    /// Exports a legacy-mode dialog under the name it is opened by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class LegacyModeExportAttribute : ExportAttribute
    {
        public string Name { get; }

        public LegacyModeExportAttribute(string name)
            : base(name, typeof(ILegacyModeDialog))
        {
            Name = name;
        }
    }
}
