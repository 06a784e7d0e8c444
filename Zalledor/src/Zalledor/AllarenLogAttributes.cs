using System;

namespace Zalledor
{
    /// <summary>
    /// The kind of a log entry type.
    /// </summary>
    public enum AllarenLogType
    {
        Log,
        Exception
    }

    /// <summary>
    /// The module code an enum of log entry types is filed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class AllarenLogModuleAttribute : Attribute
    {
        public string Code { get; }

        public AllarenLogModuleAttribute(string code) => Code = code;
    }

    /// <summary>
    /// The enum of arguments the entries of an enum of log entry types carry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class AllarenLogArgumentsAttribute : Attribute
    {
        public Type ArgumentsType { get; }

        public AllarenLogArgumentsAttribute(Type argumentsType) => ArgumentsType = argumentsType;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AllarenLogTypeAttribute : Attribute
    {
        public AllarenLogType Type { get; }

        public AllarenLogTypeAttribute(AllarenLogType type) => Type = type;
    }

    /// <summary>
    /// The key a log argument is stored under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AllarenLogArgumentCodeAttribute : Attribute
    {
        public string Code { get; }

        public AllarenLogArgumentCodeAttribute(string code) => Code = code;
    }
}
