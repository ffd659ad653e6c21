/*
 * Serves ad and ad-class records over HTTP. ProcessRequest picks a private method from the
 * "action" query value. Each method reads its inputs from the request, queries or changes the
 * KS_AD and KS_ADClass tables through DbHelperSQL, and writes one JSON reply of the form
 * {"ret":code,"json":json1,"msg":msg}; the delete actions put "id" where the others put "json".
 * The methods share the code, msg, json1 and strJson fields, so each request must run exactly one
 * method on a fresh instance. Every add, update and delete first passes
 * Core.CookieAuth.CheckLogin; the read actions do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Text;
using System.Data.OleDb;

namespace syveNex.api
{
    /// <summary>
    /// OrderHandler 的摘要说明
    /// </summary>
    public class OrderHandler : IHttpHandler
    {
        #region
        public int order_id;
        /// <summary>
        /// Raw JSON text placed unquoted after "json": in the reply, so it must already be valid
        /// JSON (an array, an object, a number or null).
        /// </summary>
        public string json1;
        /// <summary>
        /// The reply being built; each method appends its three parts and writes it once at the
        /// end.
        /// </summary>
        private StringBuilder strJson = new StringBuilder();
        /// <summary>
        /// Starts at 1, so a method that never lowers it reports success; failure paths set it to
        /// 0.
        /// </summary>
        private int code = 1;
        string msg = "";
        public string order_company;
        public string userName;
        #endregion
        public void ProcessRequest(HttpContext context)
        {

            // An action that matches no case falls through the switch, and the response stays
            // empty.
            string action = Common.KRequest.GetString("action");
            this.userName = Common.Utils.GetCookie("userName", "KingCMS");
            switch (action)
            {
                case "GetClassList":
                    this.GetClassList(context);
                    break;
                case "GetADInfo":
                    this.GetADInfo(context);
                    break;
                case "GetNewAD":
                    this.GetNewAD(context);
                    break;
                case "AddAD":
                    this.AddAD(context);
                    break;
                case "UpdateAD":
                    this.UpdateAD(context);
                    break;
                case "GetADList":
                    this.GetADList(context);
                    break;
                case "GetClassInfo":
                    this.GetClassInfo(context);
                    break;
                case "UpdateClass":
                    this.UpdateClass(context);
                    break;
                case "AddClass":
                    this.AddClass(context);
                    break;
                case "DeleteAD":
                    this.DeleteAD(context);
                    break;
                case "DeleteClass":
                    this.DeleteClass(context);
                    break;
            }
        }

        private void GetClassList(HttpContext context)
        {
            // Every class row is serialized as a JSON array, in class_id order.
            DataTable dataTable = DBUtility.DbHelperSQL.Query("SELECT * FROM [KS_ADClass] ORDER BY [class_id]").Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
            this.code = 1;
            // With json1 "[{...}]" the reply reads {"ret":1,"json":[{...}],"msg":""}, since msg is
            // still empty here.
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void GetADInfo(HttpContext context)
        {
            int id = Common.KRequest.GetQueryInt("id");
            // The class list is fetched first so it can be spliced into the ad object below; its
            // add_time column is dropped before serializing.
            DataTable classTable = DBUtility.DbHelperSQL.Query("SELECT * FROM [KS_ADClass] ORDER BY [class_id]").Tables[0];
            classTable.Columns.Remove("add_time");
            string classJson = Common.JsonHelper.DataTableToJSON(classTable);
            // id comes from the query string as an int, so the concatenated SQL holds only a
            // number, e.g. "... WHERE [id]=3".
            DataTable dataTable = DBUtility.DbHelperSQL.Query("SELECT * FROM [KS_AD] WHERE [id]=" + id).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
            // Trimming the brackets turns a one-row array into a single object: "[{"id":3,...}]"
            // becomes "{"id":3,...}".
            this.json1 = this.json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            // No matching row gives ret 0 with "json":null and no class list.
            if (dataTable.Rows.Count == 0)
            {
                this.code = 0;
                this.json1 = "null";
            }
            else
            {
                // Inserting just before the first "id" key makes classList a property of the same
                // object: {"id":3,...} becomes {"classList":[...],"id":3,...}. This depends on the
                // row JSON containing an "id" key.
                int index = this.json1.IndexOf("\"id\"");
                this.json1 = this.json1.Insert(index, string.Concat("\"classList\":", classJson, ","));
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void GetNewAD(HttpContext context)
        {
            // Only id and name are sent for each class, enough to fill a class picker.
            string classJson = Common.JsonHelper.DataTableToJSON(DBUtility.DbHelperSQL.Query("SELECT [class_id],[class_name] FROM [KS_ADClass] ORDER BY [class_id]").Tables[0]);
            // One existing row serves as a template for the column set; if the table is empty, a
            // blank row is added so that Rows[0] exists below.
            DataTable dataTable = DBUtility.DbHelperSQL.Query("SELECT TOP 1 * FROM [KS_AD]").Tables[0];
            if (dataTable != null && dataTable.Rows.Count < 1)
                dataTable.Rows.Add(new object[0]);
            // Only the four text fields are blanked; other columns keep the sampled row's values,
            // or their defaults for the added blank row.
            dataTable.Rows[0]["name"] = "";
            dataTable.Rows[0]["pic"] = "";
            dataTable.Rows[0]["url"] = "";
            dataTable.Rows[0]["content"] = "";
            this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
            this.json1 = this.json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            // Same splice as in GetADInfo, so a new-ad form and an edit form get the same JSON
            // shape.
            int index = this.json1.IndexOf("\"id\"");
            this.json1 = this.json1.Insert(index, string.Concat("\"classList\":", classJson, ","));
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void UpdateAD(HttpContext context)
        {
            // A failed login check returns before anything is appended, so the client gets an
            // empty body rather than JSON.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // class_id and id are read as strings and converted with 0 as the fallback, and 0 then
            // counts as missing in the guard below.
            int class_id = Common.Utils.StrToInt(Common.KRequest.GetString("class_id").Trim(), 0);
            int id = Common.Utils.StrToInt(Common.KRequest.GetString("id").Trim(), 0);
            string name = Common.KRequest.GetFormString("name").Trim();
            string pic = Common.KRequest.GetFormString("pic").Trim();
            string url = Common.KRequest.GetFormString("url").Trim();
            string content = Common.KRequest.GetFormString("content").Trim();
            int sort = Common.KRequest.GetFormInt("sort");
            // OleDb binds the ? placeholders by position, so the parameter array must follow the
            // SET order and end with id; the @names do not drive the binding.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("UPDATE [KS_AD] SET ");
            strSql.Append("[class_id]=?,");
            strSql.Append("[name]=?,");
            strSql.Append("[pic]=?,");
            strSql.Append("[url]=?,");
            strSql.Append("[content]=?,");
            strSql.Append("[sort]=?");
            strSql.Append(" WHERE [id]=?");
            OleDbParameter[] parameterArray = new OleDbParameter[7]
            {
          new OleDbParameter("@class_id", OleDbType.Integer, 4),
          new OleDbParameter("@name", OleDbType.VarChar, 255),
          new OleDbParameter("@pic", OleDbType.VarChar, 255),
          new OleDbParameter("@url", OleDbType.VarChar, 255),
          new OleDbParameter("@content", OleDbType.LongVarChar),
          new OleDbParameter("@sort", OleDbType.Integer, 4),
          new OleDbParameter("@id", OleDbType.Integer, 4)
            };
            parameterArray[0].Value = class_id;
            parameterArray[1].Value = name;
            parameterArray[2].Value = pic;
            parameterArray[3].Value = url;
            parameterArray[4].Value = content;
            parameterArray[5].Value = sort;
            parameterArray[6].Value = id;
            // Without a class or an ad id nothing is written, and the reply says it failed.
            int output = class_id == 0 || id == 0 ? 0 : DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray);
            // output is the affected-row count, so a successful update replies with "json":1 for a
            // single row.
            if (output > 0)
            {
                this.json1 = Convert.ToString(output);
                this.code = 1;
                this.msg = "修改成功";
            }
            else
            {
                this.json1 = "0";
                this.code = 0;
                this.msg = "修改失败";
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void AddAD(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // Same conversion as in UpdateAD: a missing or non-numeric class_id becomes 0 and
            // blocks the insert.
            int class_id = Common.Utils.StrToInt(Common.KRequest.GetString("class_id").Trim(), 0);
            string name = Common.KRequest.GetFormString("name").Trim();
            string pic = Common.KRequest.GetFormString("pic").Trim();
            string url = Common.KRequest.GetFormString("url").Trim();
            string content = Common.KRequest.GetFormString("content").Trim();
            int sort = Common.KRequest.GetFormInt("sort");
            StringBuilder strSql = new StringBuilder();
            // id is not in the column list; the insert supplies only these six values, in the same
            // order as the parameters.
            strSql.Append("INSERT INTO [KS_AD]([class_id],[name],[pic],[url],[content],[sort])");
            strSql.Append(" VALUES");
            strSql.Append("(?,?,?,?,?,?)");
            OleDbParameter[] parameterArray = new OleDbParameter[6]
            {
          new OleDbParameter("@class_id", OleDbType.Integer, 4),
          new OleDbParameter("@name", OleDbType.VarChar, 255),
          new OleDbParameter("@pic", OleDbType.VarChar, 255),
          new OleDbParameter("@url", OleDbType.VarChar, 255),
          new OleDbParameter("@content", OleDbType.LongVarChar),
          new OleDbParameter("@sort", OleDbType.Integer, 4)
            };
            parameterArray[0].Value = class_id;
            parameterArray[1].Value = name;
            parameterArray[2].Value = pic;
            parameterArray[3].Value = url;
            parameterArray[4].Value = content;
            parameterArray[5].Value = sort;
            // Without a class nothing is written, and the reply says it failed.
            int output = class_id == 0 ? 0 : DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray);
            // On success json holds the inserted-row count, not the new ad's id.
            if (output > 0)
            {
                this.json1 = Convert.ToString(output);
                this.code = 1;
                this.msg = "添加成功";
            }
            else
            {
                this.json1 = "0";
                this.code = 0;
                this.msg = "添加失败";
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void GetADList(HttpContext context)
        {
            // The LEFT JOIN keeps ads whose class_id matches no class, with a null class_name, and
            // rows come in ascending sort order.
            DataTable dataTable = DBUtility.DbHelperSQL.Query("SELECT a.*, b.class_name FROM [KS_AD] AS a LEFT JOIN [KS_ADClass] AS b ON a.class_id=b.class_id ORDER BY a.sort").Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
            this.code = 1;
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void GetClassInfo(HttpContext context)
        {
            int class_id = Common.KRequest.GetQueryInt("class_id");
            // class_id is an int from the query string, so only a number reaches the concatenated
            // SQL.
            DataTable dataTable = DBUtility.DbHelperSQL.Query("SELECT * FROM [KS_ADClass] WHERE [class_id]=" + class_id).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(dataTable);
            this.json1 = this.json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            // Without a match the reply is ret 0 with "json":null; otherwise code keeps its
            // initial 1 and json is the single class object.
            if (dataTable.Rows.Count == 0)
            {
                this.code = 0;
                this.json1 = "null";
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void UpdateClass(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // A missing or non-numeric class_id becomes 0, which skips the update and reports
            // failure.
            int class_id = Common.Utils.StrToInt(Common.KRequest.GetString("class_id").Trim(), 0);
            string name = Common.KRequest.GetFormString("name").Trim();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("UPDATE [KS_ADClass] SET ");
            strSql.Append("[class_name]=?");
            strSql.Append(" WHERE [class_id]=?");
            // name comes before class_id here because the placeholders are in SET-then-WHERE
            // order.
            OleDbParameter[] parameterArray = new OleDbParameter[2]
            {
          new OleDbParameter("@name", OleDbType.VarChar, 255),
          new OleDbParameter("@class_id", OleDbType.Integer, 4)
            };
            parameterArray[0].Value = name;
            parameterArray[1].Value = class_id;
            int output = class_id == 0 ? 0 : DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray);
            if (output > 0)
            {
                this.json1 = Convert.ToString(output);
                this.code = 1;
                this.msg = "修改成功";
            }
            else
            {
                this.json1 = "0";
                this.code = 0;
                this.msg = "修改失败";
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void AddClass(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string name = Common.KRequest.GetFormString("name").Trim();
            // Number(2)'s result is converted to an int, with 99 if it does not convert.
            int class_id = Common.Utils.StrToInt(Common.Utils.Number(2), 99);
            // A drawn id that a class already has gives way to the one after the highest id.
            OleDbParameter[] idParameter = { new OleDbParameter("@class_id", OleDbType.Integer, 4) };
            idParameter[0].Value = class_id;
            if (DBUtility.DbHelperSQL.GetSingle("SELECT [class_id] FROM [KS_ADClass] WHERE [class_id]=?", idParameter) != null)
                class_id = Convert.ToInt32(DBUtility.DbHelperSQL.GetSingle("SELECT MAX([class_id]) FROM [KS_ADClass]")) + 1;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO [KS_ADClass]");
            // class_name is listed before class_id, matching the parameter order below.
            strSql.Append("([class_name],[class_id])");
            strSql.Append(" VALUES");
            strSql.Append("(?,?)");
            OleDbParameter[] parameterArray = new OleDbParameter[2]
            {
          new OleDbParameter("@name", OleDbType.VarChar, 255),
          new OleDbParameter("@class_id", OleDbType.Integer, 4)
            };
            parameterArray[0].Value = name;
            parameterArray[1].Value = class_id;
            // The insert runs even when name is empty; only the database decides success.
            int output = DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray);
            if (output > 0)
            {
                this.json1 = Convert.ToString(output);
                this.code = 1;
                this.msg = "添加成功";
            }
            else
            {
                this.json1 = "0";
                this.code = 0;
                this.msg = "添加失败";
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"json\":", this.json1, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void DeleteAD(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // A missing or non-numeric id becomes 0, and the delete then reports failure if no row
            // has that id.
            int id = Common.Utils.StrToInt(Common.KRequest.GetString("id").Trim(), 0);
            StringBuilder strSql = new StringBuilder();
            strSql.Append("DELETE FROM [KS_AD]");
            strSql.Append(" WHERE [id]=?");
            OleDbParameter[] parameterArray = new OleDbParameter[1]
            {
          new OleDbParameter("@id", OleDbType.Integer, 4)
            };
            parameterArray[0].Value = id;
            // On success code keeps its initial 1. The reply carries "id" instead of "json" and
            // echoes the requested id whether or not a row was removed.
            if (DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray) > 0)
            {
                this.json1 = Convert.ToString(id);
                this.msg = "删除成功";
            }
            else
            {
                this.msg = "删除失败";
                this.code = 0;
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            this.strJson.Append(string.Concat("\"id\":", id, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        private void DeleteClass(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int class_id = Common.Utils.StrToInt(Common.KRequest.GetString("class_id").Trim(), 0);
            // Any ad still pointing at the class blocks the delete: the reply is ret 0 with the
            // blocking message, and KS_ADClass is left untouched. class_id is an int, so the SQL
            // reads e.g. "... WHERE [class_id]=5 ORDER BY [id]".
            if (DBUtility.DbHelperSQL.Query(string.Concat("SELECT [id] FROM [KS_AD] WHERE [class_id]=", class_id, " ORDER BY [id]")).Tables[0].Rows.Count != 0)
            {
                this.msg = "该分类下存在广告，不能删除";
                this.code = 0;
            }
            else
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("DELETE FROM [KS_ADClass]");
                strSql.Append(" WHERE [class_id]=?");
                OleDbParameter[] parameterArray = new OleDbParameter[1]
            {
          new OleDbParameter("@class_id", OleDbType.Integer, 4)
            };
                parameterArray[0].Value = class_id;
                // This branch is reached only when no ad uses the class; zero affected rows means
                // no class had that id.
                if (DBUtility.DbHelperSQL.ExecuteSql(strSql.ToString(), parameterArray) > 0)
                {
                    this.json1 = Convert.ToString(class_id);
                    this.msg = "删除成功";
                }
                else
                {
                    this.msg = "删除失败";
                    this.code = 0;
                }
            }
            this.strJson.Append(string.Concat("{\"ret\":", this.code, ","));
            // The requested class_id is echoed as "id" on every path, including the blocked one,
            // e.g. {"ret":0,"id":5,"msg":"..."}.
            this.strJson.Append(string.Concat("\"id\":", class_id, ","));
            this.strJson.Append(string.Concat("\"msg\":\"", this.msg, "\"}"));
            context.Response.Write(this.strJson);
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET build a new handler per request, so code, msg,
                // json1 and strJson start from their initial values each time.
                return false;
            }
        }
    }
}
