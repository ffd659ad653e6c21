/*
 * Builds SQLite query text for paging. One method wraps a query so that it counts its rows; the
 * other wraps it with an optional ORDER BY plus LIMIT and OFFSET. The count is what
 * CreatePagingSql takes as total, since it clamps the requested page against that total.
 */
using System;

namespace Common
{
    /// <summary>
    /// 分页SQL（SQLite语法：LIMIT/OFFSET）
    /// </summary>
    public class PagingHelper
    {
        /// <summary>
        /// 统计sql结果的行数
        /// </summary>
        public static string CreateCountingSql(string sql)
        {
            return "select count(1) from (" + sql + ") as t";
        }

        /// <summary>
        /// 取sql结果的第pageIndex页（从1开始）。pageIndex小于1时取第1页，超过末页时取末页；
        /// order是排序字段（如 "id desc"，可带或不带 "order by"），为空时不另加排序
        /// </summary>
        public static string CreatePagingSql(int total, int pageSize, int pageIndex, string sql, string order)
        {
            // Ceiling division: a total of 45 with pageSize 10 gives 5 pages, so page 9 is clamped
            // to 5 and the offset becomes 40.
            int pageCount = (total + pageSize - 1) / pageSize;
            if (pageIndex > pageCount)
            {
                pageIndex = pageCount;
            }
            // The upper clamp must run before this one. With a total of 0, pageCount is 0 and the
            // page first drops to 0; only this step then raises it to 1, giving offset 0.
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            string orderBy = "";
            if (!string.IsNullOrEmpty(order) && order.Trim() != "")
            {
                orderBy = order.Trim();
                if (!orderBy.StartsWith("order by", StringComparison.OrdinalIgnoreCase))
                {
                    orderBy = "order by " + orderBy;
                }
                orderBy = " " + orderBy;
            }
            return "select * from (" + sql + ") as t" + orderBy + " limit " + pageSize + " offset " + (pageIndex - 1) * pageSize;
        }
    }
}
