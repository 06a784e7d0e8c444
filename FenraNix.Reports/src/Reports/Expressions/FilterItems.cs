using System;
using System.Linq.Expressions;

namespace FenraNix.Reports.Expressions
{
    /// <summary>
    /// The type of the unary operator.
    /// </summary>
    public enum UnaryOperatorType
    {
        // Null
        IsNull,
        IsNotNull,
        // Bool
        Not,
        // Math
        Plus,
        Minus,
        BitwiseNot
    }
    /// <summary>
    /// The type of the binary operator.
    /// </summary>
    public enum BinaryOperatorType
    {
        // Math
        Plus,
        Minus,
        Divide,
        Modulo,
        Multiply,
        // Bitwise
        BitwiseAnd,
        BitwiseOr,
        BitwiseXor,

        // Comparision
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Like
    }
    /// <summary>
    /// The type of the operator group operator.
    /// </summary>
    public enum FilterOperatorGroupType
    {
        And,
        Or
    }
}
