using System;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Attributes
{
    /// <summary>
    /// Exports a window definition for the main window (no usage) or for the given usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenAppWindowExportAttribute : AllarenAppElementExportAttribute
    {
        public AllarenAppWindowExportAttribute() : this(AllarenAppElementUsage.NormalMainWindow) { }
        public AllarenAppWindowExportAttribute(AllarenAppElementUsage usage) : base(usage, typeof(IAppWindowDefinition)) { }
    }
}
