using System;
using Zalledor.Internal.Enums;

namespace Zalledor.UI.Attributes
{
    /// <summary>
    /// The field holds the ID of a record of that kind, picked from its list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AllarenUIRecordAttribute : Attribute
    {
        public eDataType DataType { get; }

        public AllarenUIRecordAttribute(eDataType dataType) => DataType = dataType;
    }
}
