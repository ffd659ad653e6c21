/*
 * Serves item and category operations over HTTP, choosing one by an action value from the request
 * that is matched against strings from the shared string table. Each operation reads or changes
 * the database through DbHelperSQL and leaves its outcome in three instance fields: afterNums as a
 * status flag, json1 as the data and message as the text. It then appends those fields between
 * fixed string-table fragments to jsonBuilder and writes the result to the response. Write
 * operations first require CookieAuth.CheckLogin and pass request values as OleDb parameters.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Web;
using Common;
using DBUtility;

namespace syveNex.api
{
    public partial class OrderHandler3 : System.Web.IHttpHandler
    {
        public int order_id;
        /// <summary>
        /// Data part of the reply; it stays null until the running operation assigns it, and
        /// concatenating a null string adds nothing.
        /// </summary>
        public string json1;
        /// <summary>
        /// Collects the reply text; it is created in the constructor and written once, at the end
        /// of each operation.
        /// </summary>
        private StringBuilder jsonBuilder;
        /// <summary>
        /// Status flag placed first in the reply. The constructor sets it to 1 and only failure
        /// paths set 0, so success paths that never touch it still report 1.
        /// </summary>
        private int afterNums;
        /// <summary>
        /// Text placed last in the reply; it starts as a string-table default set in the
        /// constructor.
        /// </summary>
        private string message;
        public string order_company;
        public string userName;

        public void ProcessRequest(HttpContext context)
        {
            // Comparisons use ordinal string equality, so case matters, and an action that matches
            // no branch writes no body at all.
            string action = KRequest.GetString(LookupText(2012));
            userName = Utils.GetCookie(LookupText(2028), LookupText(2050));
            if (action == LookupText(2068))
            {
                GetItemList(context);
            }
            else if (action == LookupText(2092))
            {
                GetItem(context);
            }
            else if (action == LookupText(2110))
            {
                NewItem(context);
            }
            else if (action == LookupText(2080))
            {
                UpdateItem(context);
            }
            else if (action == LookupText(2126))
            {
                AddItem(context);
            }
            else if (action == LookupText(2136))
            {
                GetCategoryList(context);
            }
            else if (action == LookupText(2150))
            {
                GetCategory(context);
            }
            else if (action == LookupText(2170))
            {
                UpdateCategory(context);
            }
            else if (action == LookupText(2184))
            {
                AddCategory(context);
            }
            else if (action == LookupText(2196))
            {
                DeleteItem(context);
            }
            else if (action == LookupText(2206))
            {
                DeleteCategory(context);
            }
        }

        private void GetItemList(HttpContext context)
        {
            // Returns every row of a fixed query; afterNums is forced to 1 whatever the row count,
            // so an empty table still reports success.
            DataTable dt = DbHelperSQL.Query(LookupText(23300)).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            afterNums = 1;
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void GetItem(HttpContext context)
        {
            // The id is an int, so concatenating it into the query below can only add digits to
            // the SQL.
            int id = KRequest.GetQueryInt(LookupText(1884));
            // The category list is embedded in the item reply; one column is removed before
            // serialising so it is left out of that list.
            DataTable categories = DbHelperSQL.Query(LookupText(23680)).Tables[0];
            categories.Columns.Remove(LookupText(2592));
            string categoryJson = JsonHelper.DataTableToJSON(categories);
            DataTable dt = DbHelperSQL.Query(LookupText(23736) + id).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            // Strips the array brackets so a one-row result such as "[{...}]" becomes "{...}";
            // TrimStart and TrimEnd remove every leading '[' and trailing ']', not just one.
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            // The category list is spliced in at this marker fragment; a result without any row
            // has no marker, and that is how a missing id is detected.
            int index = json1.IndexOf(LookupText(2672));
            // No row has this id.
            if (index < 0)
            {
                afterNums = 0;
                json1 = "null";
            }
            else
            {
                // Puts the category list and a separator fragment just before the marker, so the
                // marker and all text after it follow the inserted text.
                json1 = json1.Insert(index, LookupText(2696) + categoryJson + LookupText(2472));
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void NewItem(HttpContext context)
        {
            // Follows the same steps as GetItem, but replies with a template built from the first
            // row instead of a chosen item.
            string categoryJson = JsonHelper.DataTableToJSON(DbHelperSQL.Query(LookupText(23680)).Tables[0]);
            DataTable dt = DbHelperSQL.Query(LookupText(23800)).Tables[0];
            // With no rows, a row of column defaults is added so that row 0 always exists for the
            // blanking below and the serialised text still holds the marker.
            if (dt != null && dt.Rows.Count < 1)
            {
                dt.Rows.Add(new object[0]);
            }
            // These two fields are set to empty strings, so the reply never carries the values the
            // first row held.
            dt.Rows[0][LookupText(2878)] = "";
            dt.Rows[0][LookupText(1932)] = "";
            json1 = JsonHelper.DataTableToJSON(dt);
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            int index = json1.IndexOf(LookupText(2672));
            json1 = json1.Insert(index, LookupText(2696) + categoryJson + LookupText(2472));
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void UpdateItem(HttpContext context)
        {
            // Without a login the method returns before writing anything, so the client gets an
            // empty body instead of a status reply.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // 0 is the fallback given to Utils.StrToInt and is then treated as missing; any input
            // yielding 0 ends the request with no reply.
            int categoryId = Utils.StrToInt(KRequest.GetString(LookupText(2522)).Trim(), 0);
            if (categoryId == 0)
            {
                return;
            }
            int id = Utils.StrToInt(KRequest.GetString(LookupText(1884)).Trim(), 0);
            if (id == 0)
            {
                return;
            }
            // Name, value and sort come from the posted form, while both ids come from
            // KRequest.GetString.
            string name = KRequest.GetFormString(LookupText(2878)).Trim();
            string value = KRequest.GetFormString(LookupText(1932)).Trim();
            int sort = KRequest.GetFormInt(LookupText(2922));
            // The statement is assembled only from string-table fragments; request data reaches it
            // only through the parameters.
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupText(23890));
            sql.Append(LookupText(2980));
            sql.Append(LookupText(3002));
            sql.Append(LookupText(3066));
            sql.Append(LookupText(3122));
            sql.Append(LookupText(3166));
            // OleDb binds parameters by position, so this order (category id, name, value, sort,
            // id) must match the placeholder order in the assembled statement.
            OleDbParameter[] param = new OleDbParameter[]{
                new OleDbParameter(LookupText(3196), OleDbType.Integer, 4),
                new OleDbParameter(LookupText(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3240), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3270), OleDbType.Integer, 4),
                new OleDbParameter(LookupText(3294), OleDbType.Integer, 4)
            };
            param[0].Value = categoryId;
            param[1].Value = name;
            param[2].Value = value;
            param[3].Value = sort;
            param[4].Value = id;
            // rows is the affected-row count; any value above 0 counts as success and becomes the
            // data. For example, one updated row gives data 1 and afterNums 1.
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), param);
            if (rows > 0)
            {
                json1 = rows.ToString();
                afterNums = 1;
                message = LookupText(3304);
            }
            else
            {
                afterNums = 0;
                message = LookupText(3318);
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        /// <summary>
        /// Mirrors UpdateItem without the item id: four parameters and no id check, with insert
        /// fragments in place of the update ones.
        /// </summary>
        private void AddItem(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int categoryId = Utils.StrToInt(KRequest.GetString(LookupText(2522)).Trim(), 0);
            if (categoryId == 0)
            {
                return;
            }
            string name = KRequest.GetFormString(LookupText(2878)).Trim();
            string value = KRequest.GetFormString(LookupText(1932)).Trim();
            int sort = KRequest.GetFormInt(LookupText(2922));
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupText(23930));
            sql.Append(LookupText(23972));
            sql.Append(LookupText(3460));
            sql.Append(LookupText(24024));
            OleDbParameter[] param = new OleDbParameter[]{
                new OleDbParameter(LookupText(3196), OleDbType.Integer, 4),
                new OleDbParameter(LookupText(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3240), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3270), OleDbType.Integer, 4)
            };
            param[0].Value = categoryId;
            param[1].Value = name;
            param[2].Value = value;
            param[3].Value = sort;
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), param);
            if (rows > 0)
            {
                json1 = rows.ToString();
                afterNums = 1;
                message = LookupText(3572);
            }
            else
            {
                afterNums = 0;
                message = LookupText(3586);
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void GetCategoryList(HttpContext context)
        {
            // Works like GetItemList for categories; afterNums is 1 regardless of how many rows
            // come back.
            DataTable dt = DbHelperSQL.Query(LookupText(24084)).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            afterNums = 1;
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void GetCategory(HttpContext context)
        {
            // No splice and no found check here: afterNums and message keep their constructor
            // defaults, so a missing category still reports 1 with whatever the trimmed serialiser
            // output is as its data.
            int categoryId = KRequest.GetQueryInt(LookupText(2522));
            DataTable dt = DbHelperSQL.Query(LookupText(24172) + categoryId).Tables[0];
            json1 = JsonHelper.DataTableToJSON(dt);
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        /// <summary>
        /// Only the name is changed; the category id picks the row and is bound second, after the
        /// name.
        /// </summary>
        private void UpdateCategory(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int categoryId = Utils.StrToInt(KRequest.GetString(LookupText(2522)).Trim(), 0);
            if (categoryId == 0)
            {
                return;
            }
            string name = KRequest.GetFormString(LookupText(2878)).Trim();
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupText(24248));
            sql.Append(LookupText(3822));
            sql.Append(LookupText(24300));
            OleDbParameter[] param = new OleDbParameter[]{
                new OleDbParameter(LookupText(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3196), OleDbType.Integer, 4)
            };
            param[0].Value = name;
            param[1].Value = categoryId;
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), param);
            if (rows > 0)
            {
                json1 = rows.ToString();
                afterNums = 1;
                message = LookupText(3304);
            }
            else
            {
                afterNums = 0;
                message = LookupText(3318);
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void AddCategory(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string name = KRequest.GetFormString(LookupText(2878)).Trim();
            // The new category's id is not taken from the request. It is Utils.Number(2) parsed to
            // an int, with 99 used when parsing falls back.
            int categoryId = Utils.StrToInt(Utils.Number(2), 99);
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupText(24336));
            sql.Append(LookupText(3940));
            sql.Append(LookupText(3460));
            sql.Append(LookupText(3964));
            // Bound by position: name first, then the generated id.
            OleDbParameter[] param = new OleDbParameter[]{
                new OleDbParameter(LookupText(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupText(3196), OleDbType.Integer, 4)
            };
            param[0].Value = name;
            param[1].Value = categoryId;
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), param);
            if (rows > 0)
            {
                json1 = rows.ToString();
                afterNums = 1;
                message = LookupText(3572);
            }
            else
            {
                afterNums = 0;
                message = LookupText(3586);
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            jsonBuilder.Append(LookupText(2478) + json1 + LookupText(2472));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void DeleteItem(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // No zero check follows here, so an id of 0 goes to the delete and the outcome depends
            // only on the affected-row count.
            int id = Utils.StrToInt(KRequest.GetString(LookupText(1884)).Trim(), 0);
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupText(24390));
            sql.Append(LookupText(24432));
            OleDbParameter[] param = new OleDbParameter[]{
                new OleDbParameter(LookupText(3294), OleDbType.Integer, 4)
            };
            param[0].Value = id;
            // On success afterNums keeps the constructor value 1; only the failure branch sets it
            // to 0.
            if (DbHelperSQL.ExecuteSql(sql.ToString(), param) > 0)
            {
                json1 = id.ToString();
                message = LookupText(4030);
            }
            else
            {
                message = LookupText(4044);
                afterNums = 0;
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            // The data part is built from id with its own fragments, so the reply echoes the
            // requested id whether or not the delete succeeded.
            jsonBuilder.Append(LookupText(4058) + id + LookupText(4078));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        private void DeleteCategory(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int categoryId = Utils.StrToInt(KRequest.GetString(LookupText(2522)).Trim(), 0);
            // A non-empty result from this lookup, built around categoryId, blocks the delete; the
            // category is removed only when the lookup returns no rows.
            if (DbHelperSQL.Query(LookupText(24464) + categoryId + LookupText(4152)).Tables[0].Rows.Count != 0)
            {
                message = LookupText(24588);
                afterNums = 0;
            }
            else
            {
                StringBuilder sql = new StringBuilder();
                sql.Append(LookupText(24534));
                sql.Append(LookupText(3850));
                OleDbParameter[] param = new OleDbParameter[]{
                    new OleDbParameter(LookupText(3196), OleDbType.Integer, 4)
                };
                param[0].Value = categoryId;
                if (DbHelperSQL.ExecuteSql(sql.ToString(), param) > 0)
                {
                    json1 = categoryId.ToString();
                    message = LookupText(4030);
                }
                else
                {
                    message = LookupText(4044);
                    afterNums = 0;
                }
            }
            jsonBuilder.Append(LookupText(2452) + afterNums + LookupText(2472));
            // Echoes categoryId on every outcome, including when the delete was blocked.
            jsonBuilder.Append(LookupText(4058) + categoryId + LookupText(4078));
            jsonBuilder.Append(LookupText(2496) + message + LookupText(2514));
            context.Response.Write(jsonBuilder);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler per request. The per-request fields
        /// rely on this, because no method resets the builder, status or message.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public OrderHandler3()
        {
            // Startup runs before the builder and defaults are set; InitializeInstance runs last,
            // once they exist.
            RunStartup();
            jsonBuilder = new StringBuilder();
            afterNums = 1;
            message = LookupText(4274);
            InitializeInstance(this);
        }

        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so
        /// type-level setup always comes before any instance constructor.
        /// </summary>
        static OrderHandler3()
        {
            RunTypeInit();
        }

        internal static string LookupText(int id)
        {
            // Action names, SQL fragments, reply fragments and messages all come through this call
            // by numeric id; the result is cast to string.
            return (string)ResourceHost.StringTable.GetString(id);
        }

        internal static void RunStartup()
        {
            Bootstrap.Initializer.Run();
        }

        internal static void RunTypeInit()
        {
            Bootstrapper.StaticInitializer.Run();
        }
    }
}
