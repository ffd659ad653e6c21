/*
 * Calls the label helpers on an in-memory copy of the category table. The table's rows are ids
 * with parentids, with 0 marking a top-level category.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace SiteTests
{
    public class LabelTests
    {
        /// <summary>The category table as the site caches it: news (2) has a child (3) and a grandchild (4).</summary>
        private static DataTable Categories()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("parentid", typeof(int));
            dt.Columns.Add("catname");
            dt.Rows.Add(1, 0, "about");
            dt.Rows.Add(2, 0, "news");
            dt.Rows.Add(3, 2, "company news");
            dt.Rows.Add(4, 3, "annual");
            dt.Rows.Add(5, 0, "products");
            return dt;
        }

        [Fact]
        public void LabelCallsReadTheCategoryTable()
        {
            DataTable dt = Categories();
            // As ui.BasePage uses it: the ids, trailing comma trimmed, in an IN list.
            string nodes = label.GetAllNodes(2, dt).TrimEnd(',');
            Assert.Equal(new[] { 2, 3, 4 }, dt.Select("id in (" + nodes + ")").Select(r => (int)r["id"]).ToArray());
            Assert.Equal("5", label.GetAllNodes(5, dt).TrimEnd(','));
            // 4's parent is 3 and 3's parent is 2, whose parentid 0 stops the walk.
            Assert.Equal(2, label.Gettopid(4, dt));
            Assert.Equal("company news", label.Getcatname(3, dt));

            // With fewer rows asked for than the table has, the first n are copied into a new
            // table and dt keeps its five.
            DataTable top = label.SelectTop(2, dt);
            Assert.Equal(new object[] { 1, 2 }, top.Rows.Cast<DataRow>().Select(r => r["id"]).ToArray());
            Assert.Equal(5, dt.Rows.Count);

            // tablename and zizeng map short names to values; GetValue strips the braces.
            Assert.Equal(new[] { "companyinfo", "manuinfo", "planinfo" }, new[] { "company", "manu", "news" }.Select(label.tablename));
            Assert.Equal(new[] { "1", "0" }, new[] { "company", "news" }.Select(label.zizeng));
            Assert.Equal("title", label.GetValue("{title}"));
        }

        [Fact]
        public void SelectTopReturnsTheSameTableWhenItHasFewerRows()
        {
            DataTable dt = Categories();
            // Asking for more rows than exist returns the caller's own table, not a copy.
            Assert.Same(dt, label.SelectTop(10, dt));
        }
    }
}
