using System;
using System.Linq.Expressions;

namespace FenraNix.Utils
{
    internal static class PropertyUtils
    {
        /// <summary>
        /// Name of the member an expression reads, e.g. x => x.Value gives "Value"; a converted
        /// member such as x => (decimal)x.Size gives "Size".
        /// </summary>
        public static string Name(this LambdaExpression expression)
        {
            Guard.ArgumentNotNull(expression, nameof(expression));

            var body = expression.Body;
            if (body is UnaryExpression unary && body.NodeType == ExpressionType.Convert)
                body = unary.Operand;

            if (body is MemberExpression member)
                return member.Member.Name;

            throw new ArgumentException("Expression is not a member access.", nameof(expression));
        }
    }
}
