/*
 * Turns lambda expressions into member-name text by walking their bodies. Property and field
 * chains become dotted paths, a method call gives the method name, and unary nodes are looked
 * through.
 */
using System;
using System.Linq.Expressions;

namespace Elderix.Utilities.Reflection
{
    /// <summary>
    /// Names of members taken from expressions (x => x.Name gives "Name").
    /// </summary>
    public static class StaticReflection
    {
        public static string GetMemberName(LambdaExpression expression, bool withTypeName = false)
        {
            var name = GetMemberName(expression.Body);
            // Prefixes the first parameter's type name; for example, (Order o) => o.Customer.Name
            // gives "Order.Customer.Name".
            return withTypeName ? expression.Parameters[0].Type.Name + "." + name : name;
        }

        private static string GetMemberName(Expression expression)
        {
            switch (expression)
            {
                case MemberExpression member:
                    // A parent is added only when it is itself a member access, so the lambda
                    // parameter is dropped: x => x.Customer.Name gives "Customer.Name".
                    return member.Expression is MemberExpression parent ? GetMemberName(parent) + "." + member.Member.Name : member.Member.Name;
                case MethodCallExpression call:
                    return call.Method.Name;
                case UnaryExpression unary:
                    // Unary nodes, such as the Convert that boxes x => x.Id to object, are skipped
                    // to reach the member underneath.
                    return GetMemberName(unary.Operand);
                default:
                    throw new ArgumentException("Not a member expression: " + expression, nameof(expression));
            }
        }
    }
}
