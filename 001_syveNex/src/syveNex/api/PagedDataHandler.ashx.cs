/*
 * Handles one logged-in HTTP request as a small JSON API. The "method" query value picks one
 * action: list a page of companySys rows, fetch one companySys row, insert or update a System_User
 * row, or delete a companySys row. ProcessRequest checks the login cookie first and stops if that
 * fails, then hands off to exactly one private method. Each method sets the shared fields json1,
 * success and msg, appends them to sb, and writes sb to the response. These fields get their
 * starting values only when the handler is built, so IsReusable returns false and each request
 * gets a new instance.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Data;
using System.Data.OleDb;
using DBUtility;
using Common;

namespace syveNex.api
{
    public class PagedDataHandler : IHttpHandler
    {
        /// <summary>
        /// Holds the reply's data part: the JSON text of a DataTable for the list methods, or a
        /// count, "0" or an id for the write methods.
        /// </summary>
        public string json1;
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Starts at 1 and is set to 0 only on failed writes, so listall and listone always report
        /// 1.
        /// </summary>
        private int success = 1;
        private string msg = "";
        public string order_company;
        public string userName;
        /// <summary>
        /// The page size is fixed at 15. currpage is read from the query string when the instance
        /// is built, with 1 as its default. allcount is filled in by listall.
        /// </summary>
        public int pagesize = 15, allcount, currpage = KRequest.GetQueryInt("", 1);
        public string filedOrder = "";
        public DataTable dt;

        public void ProcessRequest(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // A missing or unknown method value matches no case, so the request gets an empty
            // response.
            string method = KRequest.GetString("method");
            userName = Utils.GetCookie("", "");
            switch (method)
            {
                case "listall":
                    listall(context);   //列表
                    break;

                case "listone":
                    listone(context);//单个查看
                    break;

                case "add":
                    add(context);//添加
                    break;

                case "edit":
                     edit(context);//编辑
                    break;

                case "del":
                    del(context);//删除
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 查看
        /// </summary>
        /// <param name="context"></param>
        private void listall(HttpContext context)
        {
            string strSql = " Select * from companySys Where 1=1 ";
            // The total row count is fetched first because the paging SQL builder takes it along
            // with the page size and page number.
            allcount = Convert.ToInt32(DbHelperSQL.GetSingle(PagingHelper.CreateCountingSql(strSql)));
            
            dt = DbHelperSQL.Query(PagingHelper.CreatePagingSql(allcount, pagesize, currpage, strSql, filedOrder)).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);

            // The reply is built by joining strings, with success, page, allcount, data and msg
            // appended in that order.
            sb.Append("\"success\":\"" + success + "\"");
            sb.Append("");
            sb.Append("");
            sb.Append("" + currpage + "\"");
            sb.Append(" ,\"allcount\":\"" + allcount + "\"");
            sb.Append(" ,\"data\":" + (json1 ?? "") + "");
            sb.Append("");
            sb.Append("\"msg\":\"" + msg + "\"");
            
            context.Response.Write(sb);
        }
       /// <summary>
        /// 单个查看
       /// </summary>
       /// <param name="context"></param>
        private void listone(HttpContext context)
        {
            int id = KRequest.GetQueryInt("id");
            // id comes from GetQueryInt, so only an integer is joined into the SQL. It is compared
            // with order_company.
            DataTable table = DbHelperSQL.Query("Select * from companySys Where order_company=" + id).Tables[0];
            json1 = JsonHelper.DataTableToJSON(table);
            // Strips the outer array brackets so that a one-row result, such as [{...}], is sent
            // as the single object {...}.
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            sb.Append("{\"success\":\"" + success + "\"");

            // If nothing is left after trimming, the data field is written as JSON null.
            sb.Append(" ,\"data\":" + (json1 == "" ? "null" : json1));
            sb.Append(" ,\"msg\":\"" + msg + "\"}");
            context.Response.Write(sb);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="context"></param>
        private void add(HttpContext context)
        {
                // Form values are trimmed before they are stored, so surrounding spaces never
                // reach the database.
                string name = KRequest.GetFormString("order_userName").Trim();
                string passwordsha256 = KRequest.GetFormString("passwordsha256").Trim();
                int user_level = KRequest.GetFormInt("user_level");

                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into System_User(");
                strSql.Append("order_userName,passwordsha256,user_level)");
                strSql.Append(" values (");
                strSql.Append("@order_userName,@passwordsha256,@user_level)");
                // OleDb binds parameters by position, so this array must stay in the same order as
                // the placeholders in the VALUES list.
                OleDbParameter[] parameters = {new OleDbParameter("@order_userName", OleDbType.VarChar,250),
						new OleDbParameter("@passwordsha256", OleDbType.VarChar,250),
						new OleDbParameter("@user_level", OleDbType.Integer,4)};
                parameters[0].Value = name;
                parameters[1].Value = passwordsha256;
                parameters[2].Value = user_level;

                int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
                // On success the data field carries the number of affected rows, for example 1 for
                // a single insert.
                if (rows > 0)
                {
                    json1 = Convert.ToString(rows);
                    success = 1;
                    msg = "";
                }
                else
                {
                    json1 = "0";
                    success = 0;
                    msg = "";
                }

                sb.Append("{\"success\":\"" + success + "\"");
                sb.Append(" ,\"data\":" + json1);
                sb.Append(" ,\"msg\":\"" + msg + "\"}");
                context.Response.Write(sb.ToString());
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="context"></param>
        private void edit(HttpContext context)
        {
                // If the id is not numeric, StrToInt returns 0.
                int id = Utils.StrToInt(KRequest.GetString("id").Trim(), 0);
                string name = KRequest.GetFormString("order_userName").Trim();
                string passwordsha256 = KRequest.GetFormString("passwordsha256").Trim();
                int user_level = KRequest.GetFormInt("user_level");

                StringBuilder strSql = new StringBuilder();
                strSql.Append("update System_User set ");
                strSql.Append("order_userName=@order_userName,");
                strSql.Append("passwordsha256=@passwordsha256,");
                strSql.Append("user_level=@user_level ");
                strSql.Append("where userid=@id");
                // The first three parameters match the SET columns in order, and @id comes last to
                // match the WHERE clause.
                OleDbParameter[] parameters = {new OleDbParameter("@order_userName", OleDbType.VarChar,250),
						new OleDbParameter("@passwordsha256", OleDbType.VarChar,250),
						new OleDbParameter("@user_level", OleDbType.Integer,4),
                                              new OleDbParameter("@id", OleDbType.Integer,4)};
                parameters[0].Value = name;
                parameters[1].Value = passwordsha256;
                parameters[2].Value = user_level;
                parameters[3].Value = id;
                // Without a user id nothing is written, and the reply says it failed.
                int rows = id == 0 ? 0 : DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
                // If no row was updated, including the id 0 case, the reply has data 0 and success
                // 0.
                if (rows > 0)
                {
                    json1 = Convert.ToString(rows);
                    success = 1;
                    msg = "";
                }
                else
                {
                    json1 = "0";
                    success = 0;
                    msg = "";
                }
                sb.Append("{\"success\":\"" + success + "\"");
                sb.Append(" ,\"data\":" + json1);
                sb.Append(" ,\"msg\":\"" + msg + "\"}");
                context.Response.Write(sb.ToString());
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="context"></param>
        private void del(HttpContext context)
        {
            System.Web.HttpResponse res = context.Response;
            // If the id is not numeric it becomes 0, and the delete then runs with that value.
            int id = Utils.StrToInt(KRequest.GetString("id").Trim(), 0);
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from companySys ");
            strSql.Append("where userid=@id");
            OleDbParameter[] parameters = { new OleDbParameter("@id", OleDbType.Integer, 4) };
            parameters[0].Value = id;
                // On success the deleted id goes into json1, but that field is not written into
                // this reply.
                if (DbHelperSQL.ExecuteSql(strSql.ToString(), parameters) > 0)
                {
                    json1 = Convert.ToString(id);
                    msg = "删除成功，点击确认返回列表页。";
                }
                else
                {
                    // On failure only success and msg change. The messages tell the user to
                    // confirm and return to the list page.
                    msg = "删除失败，点击确认返回列表页。";
                    success = 0;
                }
                sb.Append("{\"success\":\"" + success + "\"");
                // The id that was sent in is echoed back under the key "sql".
                sb.Append(" ,\"sql\":\"" + id + "\"");
                sb.Append(" ,\"msg\":\"" + msg + "\"}");
                res.Write(sb.ToString());
        }



        /// <summary>
        /// Returns false because sb, success, msg and json1 build up state during a request and are
        /// never reset.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }


}
