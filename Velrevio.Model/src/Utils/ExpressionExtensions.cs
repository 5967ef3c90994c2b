namespace Velrevio.Model.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;
    using Velrevio.Common.Utils;

    /// <summary>
    /// Collects extensions for Expression<Func<,>> among others.
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Collects all arguments for an expression.
        /// </summary>
        /// <typeparam name="T">The type T of the Func<T, U>.</typeparam>
        /// <typeparam name="U">The type U of the Func<T, U>.</typeparam>
        /// <param name="expression">The expression</param>
        /// <returns>A list of key value pairs of expression and value.</returns>
        public static KeyValuePair<string, object>[] GetExpressionArgs<T, U>(this Expression<Func<T, U>> expression)
        {
            // Only a body that is a direct method call is accepted, for example x => x.Method(a,
            // b.C); any other body throws InvalidCastException.
            var methodCallExpression = (MethodCallExpression)expression.Body;
            var arguments = new List<KeyValuePair<string, object>>();

            foreach (var argument in methodCallExpression.Arguments)
            {
                // Each argument must be a member access, optionally wrapped in a conversion;
                // constants or nested calls throw.
                var memberExpression = ResolveMemberExpression(argument);

                var val = GetValue(memberExpression);
                // The key is the argument's expression text, for example "value(...).id", not a
                // clean parameter name.
                arguments.Add(new KeyValuePair<string, object>(argument.ToString(), val));
            }

            return arguments.ToArray();
        }

        /// <summary>
        /// Resolvs a given expression to a MemberExpression.
        /// </summary>
        /// <param name="expression">The expression to resolve.</param>
        /// <returns>The resolved expression.</returns>
        public static MemberExpression ResolveMemberExpression(Expression expression)
        {
            if (expression is MemberExpression)
            {
                return (MemberExpression)expression;
            }

            if (expression is UnaryExpression)
            {
                // Unwraps conversions such as an implicit boxing of a captured value type; an
                // operand that is not a member access throws InvalidCastException.
                return (MemberExpression)((UnaryExpression)expression).Operand;
            }

            throw new NotSupportedException(expression.ToString());
        }

        /// <summary>
        /// Retrieves the value from an expression.
        /// </summary>
        /// <param name="exp">The expression to evaluate for a value.</param>
        /// <returns>The value belonging to the expression.</returns>
        private static object GetValue(MemberExpression exp)
        {
            if (exp.Expression is ConstantExpression)
            {
                // Reads a field on the compiler-generated closure object holding captured locals;
                // a property there makes GetField return null and throws.
                return ((ConstantExpression)exp.Expression).Value.GetType().GetField(exp.Member.Name).GetValue(((ConstantExpression)exp.Expression).Value);
            }

            if (exp.Expression is MemberExpression)
            {
                // For a chain like a.b, this evaluates the inner access on the closure, then
                // reads the member from that result, so the returned value is a.b.
                var owner = GetValue((MemberExpression)exp.Expression);
                var field = exp.Member as FieldInfo;
                return field != null ? field.GetValue(owner) : ((PropertyInfo)exp.Member).GetValue(owner, null);
            }

            throw new NotSupportedException(exp.ToString());
        }
    }
}
