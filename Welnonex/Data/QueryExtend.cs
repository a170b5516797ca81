/*
 * Adds a dynamic sort to an IQueryable by building the lambda o => o.Property and calling
 * Queryable.OrderBy or OrderByDescending through the query's own provider, so a database provider
 * can translate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Welnonex.Data
{
    /// <summary>
    /// 查询扩展
    /// </summary>
    public static class QueryExtend
    {
        /// <summary>
        /// 按属性名排序：Key为属性名（不区分大小写），Value为asc/desc（不区分大小写）；找不到属性时不排序
        /// </summary>
        public static IQueryable<T> GetOrderQuery<T>(this IQueryable<T> query, KeyValuePair<string, string> order)
        {
            var props = typeof(T).GetProperties();
            // An exact-case match wins over a case-insensitive one when a type has both, say, Name
            // and name.
            var prop = props.FirstOrDefault(p => p.Name == order.Key) ?? props.FirstOrDefault(p => string.Equals(p.Name, order.Key, StringComparison.OrdinalIgnoreCase));
            if (prop == null)
            {
                return query;
            }
            var param = Expression.Parameter(typeof(T), "o");
            var lambda = Expression.Lambda(Expression.Property(param, prop), param);
            // Any value other than desc, null and empty included, sorts ascending.
            var method = string.Equals(order.Value, "desc", StringComparison.OrdinalIgnoreCase) ? "OrderByDescending" : "OrderBy";
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), prop.PropertyType }, query.Expression, Expression.Quote(lambda));
            return query.Provider.CreateQuery<T>(call);
        }
    }
}
