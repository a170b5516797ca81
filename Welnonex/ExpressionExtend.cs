/*
 * Combines two predicate lambdas into one by rewriting the right body to use the left parameter
 * and joining both bodies with AndAlso, giving a single-parameter lambda with no Invoke node.
 */
using System;
using System.Linq.Expressions;

namespace Welnonex
{
    /// <summary>
    /// 查询条件表达式扩展
    /// </summary>
    public static class ExpressionExtend
    {
        /// <summary>
        /// 两个条件取与；右侧的参数替换成左侧的参数，EF可直接翻译
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var param = left.Parameters[0];
            var body = new ParameterReplacer(right.Parameters[0], param).Visit(right.Body);
            // Example: x => x.A > 1 and y => y.B == 2 become x => x.A > 1 && x.B == 2.
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), param);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly ParameterExpression to;
            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                this.from = from;
                this.to = to;
            }
            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Matches by reference, so only the right lambda's own parameter is swapped;
                // parameters of nested lambdas are left alone.
                return node == from ? to : base.VisitParameter(node);
            }
        }
    }
}
