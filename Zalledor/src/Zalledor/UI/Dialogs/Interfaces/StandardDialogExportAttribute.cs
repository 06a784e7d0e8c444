using System;
using System.ComponentModel.Composition;
using Zalledor.Internal.Enums;

namespace Zalledor.UI.Dialogs.Interfaces
{
    /// <summary>
    /// Exports a standard dialog for a data type and a way of calling it; a dialog may carry
    /// several (new and edit, launch and result).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class StandardDialogExportAttribute : ExportAttribute
    {
        public eDataType DataType { get; }
        public eCallType CallType { get; }

        public StandardDialogExportAttribute(eDataType dataType, eCallType callType)
            : base(typeof(IStandardDialog))
        {
            DataType = dataType;
            CallType = callType;
        }
    }
}
