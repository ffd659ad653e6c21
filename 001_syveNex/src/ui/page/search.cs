/*
 * Filters an in-memory content table by a keyword that ShowPage reads from the query string and
 * URL-decodes. get_search_content builds a DataTable.Select filter that matches the escaped
 * keyword against the title, subject and keyword columns. It keeps only rows already past their
 * update time and passes the result to label.SelectTop.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Common;
using DataTable = System.Data.DataTable;
using System.Data.SqlClient;
namespace ui.page
{
    public class search : BasePage
    {
        protected string keyword;
        private DataTable contentTable;
        protected override void ShowPage()
        {
            keyword = Utils.UrlDecode(KRequest.GetQueryString("keyword"));
            this.Init +=new EventHandler(search_Init);
            
        }
        void search_Init(object sender, EventArgs e)
        {
        }

        protected DataTable get_search_content(int modelid, int top)
        {
            // A top of 0 is replaced by 10.
            if (top == 0)
            {
                top = 10;
            }
            string sqlWhere = "";
            string safeKeyword = EscapeFilterValue(keyword);
            // The escaped keyword turns "50%" into "50[%]", so the percent sign is matched
            // literally.
            sqlWhere = "modelid = " + modelid + " and " +
                "(title like '%" + safeKeyword + "%' or subject like '%" + safeKeyword + "%' or keyword like '%" + safeKeyword + "%')";
            DataRow[] rows = contentTable.Select(sqlWhere, "commentid desc");
            // Clone copies only the schema, so dt starts empty and ImportRow copies in the rows
            // that are kept.
            DataTable dt = contentTable.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string logo = row["logo"].ToString();
                // A non-empty logo without "http" gets imgurl prefixed. This change is written
                // into the row of contentTable itself, before the date check.
                if (!logo.Contains("http") && !string.IsNullOrEmpty(logo))
                {
                    row["logo"] = imgurl + logo;
                }

                DateTime updatetime = Utils.StrToDateTime(row["updatetime"].ToString());
                // Rows whose updatetime is not yet past are left out.
                if (updatetime < DateTime.Now)
                {
                    dt.ImportRow(row);
                }
            }
            dt = label.SelectTop(top, dt);
            return dt;
    
        }

        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                // Brackets, * and % are wrapped in brackets so Select treats them literally, and a
                // quote is doubled so it stays inside the string literal: "a'b*" becomes
                // "a''b[*]".
                switch (ch)
                {
                    case '[':
                    case ']':
                    case '*':
                    case '%':
                        sb.Append('[').Append(ch).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
