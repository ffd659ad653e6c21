/*
 * Serves a logged-in HTTP endpoint that reads, creates, updates and deletes account records and
 * returns a two-level menu tree, choosing the operation from a request value. Each handler sets
 * the instance fields status, json1 and message, then writes them into the shared responseBuilder
 * as three fragments and sends that reply once. Because these fields hold state for one request,
 * every request needs a fresh instance, and IsReusable returning false provides that. Rights
 * arrive as a separated list and are rewritten with a looked-up delimiter before storage; GetItem
 * turns the delimiter back into the separator when it reads a record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using Common;
using DBUtility;
using System.Web;
using System.Web.Script.Serialization;

namespace syveNex.api
{
    /// <summary>
    /// admin 的摘要说明
    /// </summary>
    public class admin : IHttpHandler
    {
        public int order_id = 0;
        /// <summary>
        /// Payload fragment of the reply. It stays null unless a handler assigns it, so a failed
        /// add or update sends an empty payload.
        /// </summary>
        public string json1;
        /// <summary>
        /// Reply buffer shared by all handlers. It starts empty for every request only because
        /// instances are never reused.
        /// </summary>
        StringBuilder responseBuilder = new StringBuilder();
        /// <summary>
        /// Starts at 1, and only the failure branches set it to 0. GetItem never touches it, so a
        /// record read always reports 1.
        /// </summary>
        int status = 1;
        /// <summary>
        /// Default message. GetList, GetMenuTree and GetItem send it unchanged; only add, update
        /// and delete overwrite it.
        /// </summary>
        string message = LookupString(4274);
        public string order_company;
        public string userName;

        /// <summary>
        /// When the login check fails, the method returns without writing anything, so the caller
        /// gets an empty body. An action that matches none of the six looked-up strings also gets
        /// an empty body.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string action = KRequest.GetString(LookupString(2012));
            userName = Utils.GetCookie(LookupString(2028), LookupString(2050));
            if (action == LookupString(2068))
            {
                GetList(context);
            }
            else if (action == LookupString(2126))
            {
                AddItem(context);
            }
            else if (action == LookupString(2080))
            {
                UpdateItem(context);
            }
            else if (action == LookupString(2092))
            {
                GetItem(context);
            }
            else if (action == LookupString(2110))
            {
                GetMenuTree(context);
            }
            else if (action == LookupString(2196))
            {
                DeleteItem(context);
            }
        }

        private void AddItem(HttpContext context)
        {
            string account = KRequest.GetFormString(LookupString(4284)).Trim();
            string password = KRequest.GetFormString(LookupString(4304)).Trim();
            string info = KRequest.GetFormString(LookupString(4324)).Trim();
            string rights = KRequest.GetFormString(LookupString(4334));
            // Account, password and info are trimmed, but rights is not. Every separator is
            // replaced by the delimiter string, which is also added at both ends, so each entry is
            // bounded on both sides inside the stored text.
            rights = LookupString(4358) + rights.Replace(LookupString(2472), LookupString(4358)) + LookupString(4358);
            // The password is stored as an MD5 of its DES encryption under a looked-up key.
            // UpdateItem hashes the same way, so the same input gives the same stored value from
            // either method.
            password = Utils.MD5(DESEncrypt.Encrypt(password, LookupString(4364)));

            StringBuilder sql = new StringBuilder();
            sql.Append(LookupString(4388));
            sql.Append(LookupString(4432));
            sql.Append(LookupString(3460));
            sql.Append(LookupString(4498));
            // OleDb binds parameters by position, so this order has to match the placeholder order
            // in the SQL text built above.
            OleDbParameter[] parameters = new OleDbParameter[] {
                new OleDbParameter(LookupString(4572), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(4598), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(4624), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(4638), OleDbType.VarChar, 250)
            };
            parameters[0].Value = account;
            parameters[1].Value = password;
            // The stored rights value gets one more looked-up prefix in front of the bounded list.
            parameters[2].Value = LookupString(4650) + rights;
            parameters[3].Value = info;

            // ExecuteSql returns the affected row count. Any count above zero counts as success,
            // and the count itself becomes the payload.
            int count = DbHelperSQL.ExecuteSql(sql.ToString(), parameters);
            if (count > 0)
            {
                json1 = Convert.ToString(count);
                message = LookupString(3572);
            }
            else
            {
                status = 0;
                message = LookupString(3586);
            }
            // The reply is three fixed fragments around status, payload and message. A null json1
            // joins in as an empty string.
            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            responseBuilder.Append(LookupString(2478) + json1 + LookupString(2472));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        private void GetList(HttpContext context)
        {
            // Reads no request input. It sends the whole first result table as JSON, with status 1
            // and the default message.
            DataTable dt = DbHelperSQL.Query(LookupString(4658)).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            status = 1;
            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            responseBuilder.Append(LookupString(2478) + json1 + LookupString(2472));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        private void GetMenuTree(HttpContext context)
        {
            DataTable dt = DbHelperSQL.Query(LookupString(4736)).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<MenuNode> menus = new List<MenuNode>();

            // Top-level nodes are the rows that match a fixed filter. Each node's children are the
            // rows matched by another filter text followed by that node's id. For example, if row
            // 1 is top-level and rows 5 and 6 match the child filter for 1, node 1 gets list [5,
            // 6]. Rows below the second level never appear.
            foreach (DataRow row in dt.Select(LookupString(4884)))
            {
                MenuNode menu = new MenuNode();
                menu.id = Convert.ToInt32(row[LookupString(1884)]);
                menu.name = row[LookupString(4898)].ToString();
                DataRow[] children = dt.Select(LookupString(4910) + row[LookupString(1884)]);
                menu.list = new List<MenuNode>();
                foreach (DataRow childRow in children)
                {
                    MenuNode child = new MenuNode();
                    child.id = Convert.ToInt32(childRow[LookupString(1884)]);
                    child.name = childRow[LookupString(4898)].ToString();
                    menu.list.Add(child);
                }
                menus.Add(menu);
            }

            // Child nodes never get a list and no node gets a pid, so the serializer writes null
            // lists on leaves and 0 for every pid. The json1 computed above is not part of this
            // reply.
            string data = serializer.Serialize(menus);
            status = 1;
            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            responseBuilder.Append(LookupString(2478) + data + LookupString(2472));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        private void GetItem(HttpContext context)
        {
            // The id comes from the query string. If no record matches, dt.Rows[0] below throws
            // instead of producing a reply.
            int id = KRequest.GetQueryInt(LookupString(1884));
            DataTable menuTable = DbHelperSQL.Query(LookupString(4922)).Tables[0];
            DataTable dt = DbHelperSQL.Query(LookupString(5068) + id).Tables[0];

            string rights = Convert.ToString(dt.Rows[0][LookupString(5288)]);
            // An empty rights value stands for every menu. The method builds it from all menu ids,
            // each followed by the separator, then trims trailing commas.
            if (string.IsNullOrEmpty(rights))
            {
                for (int r = 0; r < menuTable.Rows.Count; r++)
                {
                    string menuId = menuTable.Rows[r][LookupString(1884)].ToString();
                    rights = rights + menuId + LookupString(2472);
                }
                rights = rights.TrimEnd(',');
            }
            // Replaces the stored delimiters with the separator and trims commas at both ends, so
            // the bounded form written on save reaches the client as a plain list.
            rights = rights.Replace(LookupString(4358), LookupString(2472)).Trim(',');
            // The cleaned value is written back into the row so that the JSON built next contains
            // it.
            dt.Rows[0][LookupString(5288)] = rights;

            string data = JsonHelper.DataTableToJSON(dt);
            json1 = JsonHelper.DataTableToJSON(menuTable);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<MenuNode> menus = new List<MenuNode>();

            // Builds the same two-level tree as GetMenuTree, from the full menu table.
            foreach (DataRow row in menuTable.Select(LookupString(4884)))
            {
                MenuNode menu = new MenuNode();
                menu.id = Convert.ToInt32(row[LookupString(1884)]);
                menu.name = row[LookupString(4898)].ToString();
                DataRow[] children = menuTable.Select(LookupString(4910) + row[LookupString(1884)]);
                menu.list = new List<MenuNode>();
                foreach (DataRow childRow in children)
                {
                    MenuNode child = new MenuNode();
                    child.id = Convert.ToInt32(childRow[LookupString(1884)]);
                    child.name = childRow[LookupString(4898)].ToString();
                    menu.list.Add(child);
                }
                menus.Add(menu);
            }

            string menuJson = serializer.Serialize(menus);
            if (!string.IsNullOrEmpty(menuJson))
            {
                // The tree is placed into the record's JSON by text replacement of a looked-up
                // fragment. If that fragment is not in the record's JSON, the tree is left out.
                data = data.Replace(LookupString(5300), LookupString(5316) + menuJson + LookupString(5342));
            }
            // Removing the outer brackets turns the one-row array into a bare object.
            data = data.TrimStart('[').TrimEnd(']');

            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            responseBuilder.Append(LookupString(2478) + data + LookupString(2472));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        private void UpdateItem(HttpContext context)
        {
            string account = KRequest.GetFormString(LookupString(4284)).Trim();
            string password = KRequest.GetFormString(LookupString(4304)).Trim();
            string oldPassword = KRequest.GetFormString(LookupString(5360)).Trim();
            string info = KRequest.GetFormString(LookupString(4324)).Trim();
            string rights = KRequest.GetFormString(LookupString(4334));
            rights = LookupString(4358) + rights.Replace(LookupString(2472), LookupString(4358)) + LookupString(4358);
            // An empty new password keeps the form's old-password value, written unchanged and
            // without hashing, so that value must already be in stored form.
            if (string.IsNullOrEmpty(password))
            {
                password = oldPassword;
            }
            else
            {
                password = Utils.MD5(DESEncrypt.Encrypt(password, LookupString(4364)));
            }

            // A missing or non-numeric id becomes 0.
            int id = Utils.StrToInt(KRequest.GetString(LookupString(1884)).Trim(), 0);

            StringBuilder sql = new StringBuilder();
            sql.Append(LookupString(5382));
            sql.Append(LookupString(5424));
            sql.Append(LookupString(5474));
            sql.Append(LookupString(5524));
            sql.Append(LookupString(5546));
            sql.Append(LookupString(3166));
            // The order differs from AddItem: info comes before rights and the id comes last, to
            // match this statement's positional placeholders.
            OleDbParameter[] parameters = new OleDbParameter[] {
                new OleDbParameter(LookupString(4572), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(4598), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(4638), OleDbType.VarChar, 250),
                new OleDbParameter(LookupString(4624), OleDbType.VarChar, 150),
                new OleDbParameter(LookupString(3294), OleDbType.Integer, 4)
            };
            parameters[0].Value = account;
            parameters[1].Value = password;
            parameters[2].Value = info;
            parameters[3].Value = LookupString(4650) + rights;
            parameters[4].Value = id;

            // Without an id nothing is written, and the reply says it failed.
            int count = id == 0 ? 0 : DbHelperSQL.ExecuteSql(sql.ToString(), parameters);
            if (count > 0)
            {
                json1 = Convert.ToString(count);
                message = LookupString(3304);
            }
            else
            {
                status = 0;
                message = LookupString(3318);
            }
            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            responseBuilder.Append(LookupString(2478) + json1 + LookupString(2472));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        private void DeleteItem(HttpContext context)
        {
            // A missing id becomes 0, and the delete still runs. A count of zero rows reports
            // failure with status 0.
            int id = Utils.StrToInt(KRequest.GetString(LookupString(1884)).Trim(), 0);
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupString(5570));
            sql.Append(LookupString(3166));
            OleDbParameter[] parameters = new OleDbParameter[] {
                new OleDbParameter(LookupString(3294), OleDbType.Integer, 4)
            };
            parameters[0].Value = id;

            if (DbHelperSQL.ExecuteSql(sql.ToString(), parameters) > 0)
            {
                json1 = Convert.ToString(id);
                message = LookupString(4030);
            }
            else
            {
                message = LookupString(4044);
                status = 0;
            }
            responseBuilder.Append(string.Concat(LookupString(2452), status, LookupString(2472)));
            // This reply wraps the requested id in its own fragments instead of using json1, so
            // the id is echoed even when nothing was deleted.
            responseBuilder.Append(string.Concat(LookupString(4058), id, LookupString(4078)));
            responseBuilder.Append(LookupString(2496) + message + LookupString(2514));
            context.Response.Write(responseBuilder);
        }

        public bool IsReusable
        {
            get
            {
                // Must stay false, because the fields above hold state for one request.
                return false;
            }
        }

        private static string LookupString(int id)
        {
            // Every literal comes from a shared string table by numeric id, and one id always
            // gives the same text. For example, 1884 serves both as the query key in GetItem and
            // as the column read when building trees.
            return (string)ResourceHost.StringTable.GetString(id);
        }

        /// <summary>
        /// Node of the menu tree. Only id, name and, on top-level nodes, list are filled by the
        /// code here.
        /// </summary>
        public class MenuNode
        {
            public int id { get; set; }
            public int pid { get; set; }
            public string name { get; set; }
            public List<MenuNode> list { get; set; }
        }
    }
}
