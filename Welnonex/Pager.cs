/*
 * One page of rows plus the paging inputs and total count.
 */
using System.Collections.Generic;

namespace Welnonex
{
    /// <summary>
    /// 分页结果
    /// </summary>
    public class Pager<T>
    {
        public int page { get; set; }
        public int size { get; set; }
        /// <summary>
        /// 跳过的行数（页码从1开始）
        /// </summary>
        public int skip
        {
            // Example: page 3 with size 20 skips 40 rows; page 0 or below skips none.
            get { return page > 1 ? (page - 1) * size : 0; }
        }
        public int total { get; set; }
        public List<T> rows { get; set; } = new List<T>();
        public string message { get; set; }
    }
}
