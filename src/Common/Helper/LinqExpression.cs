/*
 * Builds predicate expression trees that can be chained. For example, Create<Test>(x =>
 * !x.IsDeleted).AndIf(code != null, x => x.UnitCode == code) gives x => !x.IsDeleted && x.UnitCode
 * == code when the condition holds, and gives the first lambda alone when it does not. Create
 * returns its lambda unchanged, so T is named once at the start of the chain.
 */
using System.Linq.Expressions;

namespace dralavel.Common.Helper
{
    public static class LinqExpression
    {
        public static Expression<Func<T, bool>> Create<T>(Expression<Func<T, bool>> expression)
        {
            return expression;
        }

        /// <summary>
        /// Joins second to first with AndAlso when condition holds, else returns first.
        /// </summary>
        public static Expression<Func<T, bool>> AndIf<T>(this Expression<Func<T, bool>> first, bool condition, Expression<Func<T, bool>> second)
        {
            if (!condition)
            {
                return first;
            }
            // Each lambda has its own parameter object. Second's body is rewritten onto first's
            // parameter so the combined lambda does not refer to a parameter it never declares.
            var secondBody = new ParameterReplacer(second.Parameters[0], first.Parameters[0]).Visit(second.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(first.Body, secondBody), first.Parameters);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : node;
            }
        }
    }
}
