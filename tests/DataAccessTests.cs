/*
 * Calls DbHelperSQL and PagingHelper directly, with OleDb parameter types taken through the site
 * alias. The class-wide temp folder holds only App_Data/schema.sql copied from the repository.
 * Every test makes it the current directory before any call, so all tests work on the one database
 * built there.
 */
extern alias site;

using System;
using System.Data;
using System.IO;
using System.Linq;
using Common;
using DBUtility;
using Xunit;
using OleDbParameter = site::System.Data.OleDb.OleDbParameter;
using OleDbType = site::System.Data.OleDb.OleDbType;

namespace SiteTests
{
    /// <summary>
    /// DbHelperSQL and PagingHelper called directly, on a database of their own: DbHelperSQL builds it from the
    /// schema in App_Data of the current directory (Utils.GetMapPath outside a site).
    /// </summary>
    public class DataAccessTests
    {
        /// <summary>
        /// Static, so the folder and its database are made once and shared by every test of the
        /// class.
        /// </summary>
        private static readonly string root = MakeRoot();

        private static string MakeRoot()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syvenex-lib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "App_Data"));
            File.Copy(Path.Combine(SiteFixture.RepoRoot(), "001_syveNex", "web", "App_Data", "schema.sql"), Path.Combine(dir, "App_Data", "schema.sql"));
            return dir;
        }

        public DataAccessTests()
        {
            Directory.SetCurrentDirectory(root);
        }

        /// <summary>
        /// Each value is sent as a 50-character VarChar; the int 77 is passed as its value too.
        /// </summary>
        private static OleDbParameter Param(string name, object value)
        {
            OleDbParameter parameter = new OleDbParameter(name, OleDbType.VarChar, 50);
            parameter.Value = value;
            return parameter;
        }

        [Fact]
        public void PlaceholdersBindInOrderAndTopLimitsTheRows()
        {
            // Parameters bind by position, not by name. "first" goes to url through @title,
            // "second" to title through ?, and 77 to listorder through @url. The read-back by
            // listorder=? under the unrelated name @x confirms it.
            DbHelperSQL.ExecuteSql("insert into link (url, title, listorder) values (@title, ?, @url)",
                Param("@url", "first"), Param("@title", "second"), Param("@listorder", 77));
            Assert.Equal("first|second", DbHelperSQL.GetSingle("select url||'|'||title from link where listorder=?", Param("@x", 77)));

            // Bracketed names and TOP n are accepted: TOP 2 gives two rows, and TOP 100, which is
            // above the row count, gives them all.
            Assert.Equal(2, DbHelperSQL.Query("SELECT TOP 2 * FROM [jalvator_category] ORDER BY [catid]").Tables[0].Rows.Count);
            int all = Convert.ToInt32(DbHelperSQL.GetSingle("select count(*) from jalvator_category"));
            Assert.Equal(all, DbHelperSQL.Query("SELECT TOP 100 [catid] FROM [jalvator_category]").Tables[0].Rows.Count);
        }

        [Fact]
        public void PagingFollowsThePageSizeAndIndex()
        {
            string sql = "select catid from jalvator_category where catid <= 6";
            int total = Convert.ToInt32(DbHelperSQL.GetSingle(PagingHelper.CreateCountingSql(sql)));
            Assert.Equal(6, total);
            // With six rows, page size 4 and page 2 hold rows 5 and 6 of the "catid desc" order,
            // which are catids 2 and 1. Page 1 with no order gives a full 4 rows.
            DataTable page = DbHelperSQL.Query(PagingHelper.CreatePagingSql(total, 4, 2, sql, "catid desc")).Tables[0];
            Assert.Equal(new long[] { 2, 1 }, page.Rows.Cast<DataRow>().Select(r => (long)r["catid"]));
            Assert.Equal(4, DbHelperSQL.Query(PagingHelper.CreatePagingSql(total, 4, 1, sql, "")).Tables[0].Rows.Count);
        }
    }
}
