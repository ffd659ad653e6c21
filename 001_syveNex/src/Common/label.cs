/*
 * Static helpers for a category table held in a DataTable with id, parentid and catname columns:
 * they climb to the root ancestor, collect descendant ids and look up names. Other helpers trim a
 * label's outer characters, take the first rows of a table, and map a type key to a table name and
 * a flag string.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;

namespace Common
{
    #region 类
    /// <summary>
    /// 标签
    /// </summary>
    public class label
    {


        public static string nodes = string.Empty;

        #region 取值
        /// <summary>
		/// 取值
		/// </summary>
		public static string GetValue(string tempLabel)
        {
            // Drops the first and last character, so "{abc}" becomes "abc"; input shorter than two
            // characters throws.
            return tempLabel.Substring(1, tempLabel.Length - 2);
        }
		#endregion

        public static DataTable SelectTop(int Top, DataTable oDT)
        {
            // With fewer rows than requested, the same table instance is returned rather than a
            // copy.
            if (oDT.Rows.Count < Top)
                return oDT;
            // Clone copies only the schema; the first Top rows are then imported in Select order.
            DataTable Tab = oDT.Clone();
            DataRow[] Rows = oDT.Select("1=1");
            for (int i = 0; i < Top; i++)
            {
                Tab.ImportRow(Rows[i]);
            }
            return Tab;
         }

        public static string GetAllNodes(int id, DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            // Only children and grandchildren are visited, and the result keeps a trailing comma.
            DataRow[] drs = dt.Select("parentid=" + id);
            sb.Append(id + ",");
            if (drs.Length != 0)
            {
                foreach (DataRow drN in drs)
                {
                    int inte = int.Parse(drN["id"].ToString());
                    sb.Append(inte + ",");

                    DataRow[] drr = dt.Select("parentid=" + inte);
                    sb.Append(id + ",");
                    foreach (DataRow drC in drr)
                    {
                        int child = int.Parse(drC["id"].ToString());
                        sb.Append(child + ",");
                    }
                }
            }
            return sb.ToString();
        }

        public static int Gettopid(int id, DataTable dt)
        {

            DataRow[] drs = dt.Select("id=" + id);
            // Recurses up through parentid until a row whose parent is 0; an id with no matching
            // row throws at drs[0].
            if (int.Parse(drs[0]["parentid"].ToString()) == 0)
                return id;
            else
                return Gettopid(Convert.ToInt32(drs[0]["parentid"]), dt);
        }
        public static string Getcatname(int id, DataTable dt)
        {
            
            DataRow[] drs = dt.Select("id=" + id);
            // An id with no matching row throws here as well.
            return drs[0]["catname"].ToString();
        }

        public static string tablename(string t)
        {
            string s = "planinfo";
            // Comparisons are case-sensitive; any other value falls back to planinfo.
            if (t == ("company")) 
                s = "companyinfo";
            if (t == ("manu")) 
                s = "manuinfo";
            return s;
        }
        public static string zizeng(string t)
        {
            string s = "0";
            // Only "company" yields "1"; every other key gives "0".
            if (t == ("company"))
                s = "1";
            
            return s;
        }
    }
    #endregion
}
