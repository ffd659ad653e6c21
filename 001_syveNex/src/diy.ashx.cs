/*
 * Serves HTTP requests that list, fetch, add, edit or delete records, choosing the operation from
 * the request's action value. ProcessRequest hands each request to exactly one private method.
 * That method reads or writes through DBUtility.DbHelperSQL, then writes a three-part reply built
 * in the shared StringBuilder sb: the status code, a data value from json1, and the message in
 * showh. SQL text and the reply's fixed pieces are fetched by number through LookupString.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Text;

/// <summary>
/// DIY 的摘要说明
/// </summary>
public class OrderHandler2 : IHttpHandler
{
    public int order_id;
    public string json1;
    /// <summary>
    /// sb, code and showh hold the reply state for one request. The constructor starts code at 1
    /// with a default message, and a method overwrites them only on the paths it handles.
    /// </summary>
    StringBuilder sb;
    int code;
    string showh;
    public string order_company;
    public string userName;

    public OrderHandler2()
    {
        sb = new StringBuilder();
        code = 1;
        showh = LookupString(4274);
    }

    public void ProcessRequest(HttpContext context)
    {
        string action = Common.KRequest.GetString("action");
        userName = Common.Utils.GetCookie(LookupString(2028), "案例系统");
        // Each branch returns, so at most one method runs. An action that matches none of the
        // tested values produces an empty response body.
        if (action == "get_diy_data")
        {
            this.getDiyData(context);
            return;
        }
        if (action == LookupString(2126))
        {
            this.addDetail(context);
            return;
        }
        if (action == LookupString(2080))
        {
            this.EditDetail(context);
            return;
        }
        if (action == LookupString(12908))
        {
            this.getDiyDetail(context);
            return;
        }
        if (action == LookupString(2196))
        {
            this.DeleteDetail(context);
        }
    }

    private void getDiyData(HttpContext context)
    {
        // The query text takes no request input, and the whole result table is serialized as a
        // JSON array into json1.
        DataTable dataTable = DBUtility.DbHelperSQL.Query(LookupString(22528)).Tables[0];
        this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
        // The reply is appended in three pieces, each wrapped by fixed lookup strings: code, then
        // data, then message. Every action repeats this same layout.
        this.sb.Append(string.Concat(LookupString(2452), this.code, LookupString(2472)));
        this.sb.Append(LookupString(2478) + this.json1 + LookupString(2472));
        this.sb.Append(LookupString(2496) + this.showh + LookupString(2514));
        context.Response.Write(this.sb);
    }

    private void getDiyDetail(HttpContext context)
    {
        // A non-numeric id makes Convert.ToInt32 throw, so the request ends with an exception
        // instead of a code 0 reply.
        int id = Convert.ToInt32(Common.KRequest.GetString("id").Trim());
        DataTable dataTable = DBUtility.DbHelperSQL.Query(LookupString(22572) + id).Tables[0];
        this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
        // Stripping the brackets turns a one-row array into a bare object, for example [{"id":5}]
        // becomes {"id":5}. With several rows the result is comma-separated objects.
        this.json1 = this.json1.TrimStart('[').TrimEnd(']');
        this.sb.Append(string.Concat(LookupString(2452), this.code, LookupString(2472)));
        this.sb.Append(LookupString(2478) + this.json1 + LookupString(2472));
        this.sb.Append(LookupString(2496) + this.showh + LookupString(2514));
        context.Response.Write(this.sb);
    }

    private void EditDetail(HttpContext context)
    {
        // When the login check fails, the method returns without writing, so the client receives
        // an empty body.
        if (!Core.CookieAuth.CheckLogin())
        {
            return;
        }
        // StrToInt falls back to 0 for missing or non-numeric input, and an id of 0 ends the
        // method with no reply.
        int id = Common.Utils.StrToInt(Common.KRequest.GetString("id").Trim(), 0);
        if (id == 0)
        {
            return;
        }
        string name = Common.KRequest.GetFormString("userName").Trim();
        string json = Common.KRequest.GetFormString("json").Trim();
        StringBuilder strSql = new StringBuilder();
        strSql.Append(LookupString(22654));
        strSql.Append(LookupString(3002));
        strSql.Append(LookupString(22692));
        strSql.Append(LookupString(3166));
        // OleDb binds parameters by position rather than by name, so this array must keep the same
        // order as the placeholders in the assembled SQL.
        OleDbParameter[] parameters = new OleDbParameter[]
        {
            new OleDbParameter("@userName", OleDbType.VarChar, 250),
            new OleDbParameter("@json", OleDbType.LongVarChar),
            new OleDbParameter("@id", OleDbType.Integer, 4)
        };
        parameters[0].Value = name;
        parameters[1].Value = json;
        parameters[2].Value = id;
        int rows = DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
        if (rows > 0)
        {
            // On success the data value is the affected row count, for example "1". On failure
            // json1 is left unset, and a null string concatenates as empty.
            this.json1 = Convert.ToString(rows);
            this.code = 1;
            this.showh = LookupString(3304);
        }
        else
        {
            this.code = 0;
            this.showh = LookupString(3318);
        }
        this.sb.Append(string.Concat(LookupString(2452), this.code, LookupString(2472)));
        this.sb.Append(LookupString(2478) + this.json1 + LookupString(2472));
        this.sb.Append(LookupString(2496) + this.showh + LookupString(2514));
        context.Response.Write(this.sb);
    }

    private void addDetail(HttpContext context)
    {
        if (!Core.CookieAuth.CheckLogin())
        {
            return;
        }
        string name = Common.KRequest.GetFormString("userName").Trim();
        string status = Common.KRequest.GetFormString("status").Trim();
        string json = Common.KRequest.GetFormString("json").Trim();
        StringBuilder strSql = new StringBuilder();
        strSql.Append(LookupString(22728));
        strSql.Append(LookupString(22768));
        strSql.Append(LookupString(3460));
        strSql.Append(LookupString(22818));
        // As in EditDetail, this order must match the placeholder order of the insert text built
        // above.
        OleDbParameter[] parameters = new OleDbParameter[]
        {
            new OleDbParameter("@userName", OleDbType.VarChar, 250),
            new OleDbParameter("@status", OleDbType.VarChar, 50),
            new OleDbParameter("@json", OleDbType.LongVarChar)
        };
        parameters[0].Value = name;
        parameters[1].Value = status;
        parameters[2].Value = json;
        int rows = DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
        if (rows > 0)
        {
            this.json1 = Convert.ToString(rows);
            this.code = 1;
            this.showh = LookupString(3572);
        }
        else
        {
            this.code = 0;
            this.showh = LookupString(3586);
        }
        this.sb.Append(string.Concat(LookupString(2452), this.code, LookupString(2472)));
        this.sb.Append(LookupString(2478) + this.json1 + LookupString(2472));
        this.sb.Append(LookupString(2496) + this.showh + LookupString(2514));
        context.Response.Write(this.sb);
    }

    private void DeleteDetail(HttpContext context)
    {
        if (!Core.CookieAuth.CheckLogin())
        {
            return;
        }
        int id = Convert.ToInt32(Common.KRequest.GetString("id").Trim());
        StringBuilder strSql = new StringBuilder();
        strSql.Append(LookupString(22896));
        strSql.Append(LookupString(3166));
        OleDbParameter[] parameters = new OleDbParameter[]
        {
            new OleDbParameter("@id", OleDbType.Integer, 4)
        };
        parameters[0].Value = id;
        // code is not touched on success, so it keeps the constructor's value of 1.
        if (DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameters) > 0)
        {
            this.json1 = Convert.ToString(id);
            this.showh = LookupString(4030);
        }
        else
        {
            this.showh = LookupString(4044);
            this.code = 0;
        }
        this.sb.Append(string.Concat(LookupString(2452), this.code, LookupString(2472)));
        // Unlike the other replies, the data part echoes the requested id inside its own fixed
        // pieces, whether or not a row was removed.
        this.sb.Append(string.Concat(LookupString(4058), id, LookupString(4078)));
        this.sb.Append(LookupString(2496) + this.showh + LookupString(2514));
        context.Response.Write(this.sb);
    }

    /// <summary>
    /// Every SQL fragment, message and reply piece in this handler is resolved here from the shared
    /// string table.
    /// </summary>
    private static string LookupString(int id)
    {
        return (string)ResourceHost.StringTable.GetString(id);
    }

    /// <summary>
    /// Returning false makes ASP.NET create a new handler for each request, so sb starts empty and
    /// code starts at 1. Reusing an instance would append a new reply onto the previous one.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
