using System;

namespace Zalledor.DynamicExpression
{
    /// <summary>
    /// A user's C# expression as stored in settings: the code and whether it is in use.
    /// </summary>
    public class DynamicExpressionContent
    {
        public bool Enable { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// A function the expression may call by name.
    /// </summary>
    public class DynamicExpressionFunction
    {
        public string Name { get; set; }
        public Delegate Value { get; set; }
    }

    /// <summary>
    /// A value the expression may read by name.
    /// </summary>
    public class DynamicExpressionVariable
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Describes an expression to its editor and its runner: what it returns, what it may call.
    /// </summary>
    public interface IDynamicExpressionDescriptor
    {
        DynamicExpressionContent ExpressionContent { get; }
        DynamicExpressionVariable[] EnvironmentVariables { get; }
        DynamicExpressionVariable[] RunVariables { get; }
        Type[] References { get; }
        DynamicExpressionFunction[] Functions { get; }
        Type ReturnType { get; }
        string ReturnDescription { get; }
        object ReturnDefaultValue { get; }
        string SettingLocation { get; }
    }
}
