using System;
using Zalledor.App.Commands;

namespace Zalledor.App.Attributes
{
    /// <summary>
    /// Exports an app command for the main window (no usage) or for the given usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenAppCommandExportAttribute : AllarenAppElementExportAttribute
    {
        public AllarenAppCommandExportAttribute() : this(AllarenAppElementUsage.NormalMainWindow) { }
        public AllarenAppCommandExportAttribute(AllarenAppElementUsage usage) : base(usage, typeof(AllarenAppCommand)) { }
    }
}
