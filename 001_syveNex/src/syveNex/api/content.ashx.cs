/*
 * Serves an ASP.NET handler endpoint that picks one operation from an action value in the request:
 * paged listing by category, bulk updates on id lists, category and model-field descriptions, and
 * inserting or updating a record with model-specific extra fields. Every operation reads its
 * inputs through KRequest, runs statements through DbHelperSQL, and appends fragments to the
 * Result builder, which is written to the response once at the end. The constructor seeds status,
 * message, paging values and catid before ProcessRequest runs, and each operation overwrites
 * status, message and json1 before the response is assembled. Mutating operations return without
 * writing anything unless CookieAuth.CheckLogin succeeds, and id lists from the query string are
 * filtered by SafeIdList before being concatenated into statements.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using Common;
using DBUtility;
namespace syveNex.api
{
    /// <summary>
    /// content 的摘要说明
    /// </summary>
    public class content : IHttpHandler
    {
        public int order_id;
        /// <summary>
        /// Payload text for the current operation: serialized rows, an id list or a row count. It
        /// is inserted unescaped into the response, so it must already be in the form the response
        /// expects.
        /// </summary>
        public string json1;
        /// <summary>
        /// Each operation appends to this builder and writes it once. That works because IsReusable
        /// returns false, so no handler instance and no builder is shared between requests.
        /// </summary>
        private StringBuilder Result = new StringBuilder();//定义一个StringBuilder对象Result
        /// <summary>
        /// Starts at 1 from the constructor. Only AddContent and EditContent set it to 0, when
        /// their statement affects no rows.
        /// </summary>
        private int status;
        /// <summary>
        /// Starts as a default resource string from the constructor and is replaced only by
        /// AddContent and EditContent with their own success or failure text.
        /// </summary>
        private string message;
        public string order_company;
        public string userName;
        /// <summary>
        /// Fixed at 15 by the constructor. Both paged listings pass it to PagingHelper together
        /// with currpage and allcount.
        /// </summary>
        public int pagesize;
        public int allcount;
        public int currpage;
        /// <summary>
        /// Read from the query string in the constructor. Listing uses it as the root category, and
        /// the editing operations look up the model id through it.
        /// </summary>
        public int catid;
        public int userId;
        /// <summary>
        /// Ordering expression handed to PagingHelper.CreatePagingSql. It is set only by the
        /// constructor, from a resource string.
        /// </summary>
        public string filedOrder;
        /// <summary>
        /// Holds the current page of rows so that json1 can be produced from it. It is also left
        /// public on the instance after the request.
        /// </summary>
        public DataTable ResultTable;
        /// <summary>
        /// Runs at most one operation per request. An action that matches none of the branches
        /// writes nothing, so the client receives an empty body.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The action is compared only against resource strings, so the accepted action names
            // live in the string table and not in this code.
            string action = KRequest.GetString(LookupResource(2012));
            // The user name is read from the cookie before dispatch. None of the branches below
            // pass it on.
            userName = Utils.GetCookie(LookupResource(2028), LookupResource(2050));

            if (action == LookupResource(2068))
            {
                GetContentList(context);
            }
            else if (action == LookupResource(18262))
            {
                UpdateContentList(context);
            }
            else if (action == LookupResource(2092))
            {
                GetCategoryJson(context);
            }
            else if (action == LookupResource(2126))
            {
                AddContent(context);
            }
            else if (action == LookupResource(18278))
            {
                GetModelFields(context);
            }
            else if (action == LookupResource(18298))
            {
                SetFlagByIds(context);
            }
            else if (action == LookupResource(2080))
            {
                EditContent(context);
            }
            else if (action == LookupResource(2922))
            {
                SetValueByIds(context);
            }
            else if (action == LookupResource(2196))
            {
                ExecuteIdsCommand(context);
            }
        }

        /// <summary>
        /// Lists one page of rows for catid and for its descendants down to two levels below it.
        /// The count is taken first because the paging query needs the total.
        /// </summary>
        private void GetContentList(HttpContext context)
        {
            string ids = "";
            // Loads the whole category table once. Both nested loops then filter it in memory with
            // DataTable.Select instead of issuing a query per level.
            DataTable categories = DbHelperSQL.Query(LookupResource(18316)).Tables[0];
            // The filter is a resource prefix followed by the parent id, so it selects the direct
            // children of catid.
            DataRow[] children = categories.Select(LookupResource(11294) + catid);
            for (int i = 0; i < children.Length; i++)
            {
                string childId = children[i][LookupResource(1884)].ToString();
                // Every id appended here is followed by the separator string, and catid is added
                // last without one. For catid 5 with children 7 and 8, where 7 has child 9, the
                // list becomes 7, 9, 8, 5.
                ids = ids + childId + LookupResource(2472);
                DataRow[] grandChildren = categories.Select(LookupResource(11294) + childId);
                for (int j = 0; j < grandChildren.Length; j++)
                {
                    string grandChildId = grandChildren[j][LookupResource(1884)].ToString();
                    ids = ids + grandChildId + LookupResource(2472);
                }
            }
            // Appending catid last means the list is never empty and always includes the root
            // category itself, even when it has no children.
            ids = ids + catid;
            string condition = LookupResource(18724) + ids + LookupResource(18836);
            // The count query and the paging query use the same condition, so allcount matches the
            // rows that can be paged through.
            allcount = Convert.ToInt32(DbHelperSQL.GetSingle(PagingHelper.CreateCountingSql(condition)));
            // PagingHelper receives the total, the page size of 15, the requested page and the
            // ordering, and the returned query yields only that page's rows.
            ResultTable = DbHelperSQL.Query(PagingHelper.CreatePagingSql(allcount, pagesize, currpage, condition, filedOrder)).Tables[0];
            status = 1;
            // The page's rows are serialized before the response is assembled, and the result is
            // inserted unescaped into the response text.
            json1 = JsonHelper.DataTableToJSON(ResultTable);
            // Response fragments come from the string table, and status, catid, currpage,
            // allcount, json1 and message are placed between them in this fixed order.
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(18842));
            Result.Append(LookupResource(18862) + catid + LookupResource(2472));
            Result.Append(LookupResource(18878) + currpage + LookupResource(2472));
            Result.Append(LookupResource(18896) + allcount + LookupResource(2472));
            Result.Append(LookupResource(18920) + json1);
            Result.Append(LookupResource(18938));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            // Writing the builder sends everything appended above. Nothing is written on any
            // branch that returns earlier.
            context.Response.Write(Result);
        }

        /// <summary>
        /// After login it runs one statement that combines catid with a filtered id list. It then
        /// returns a page of rows chosen by targetId rather than by catid.
        /// </summary>
        private void UpdateContentList(HttpContext context)
        {
            // Without a valid login the method returns before any write, and the response stays
            // empty.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // SafeIdList keeps a list only if it is made of comma-separated integers and otherwise
            // replaces it with "0", so free text never reaches the statement.
            string ids = SafeIdList(KRequest.GetQueryString(LookupResource(1884)));
            int targetId = KRequest.GetQueryInt(LookupResource(18946));
            // Runs before the count and page queries, so the listing that follows already reflects
            // this change.
            DbHelperSQL.ExecuteSql(LookupResource(18966) + catid + LookupResource(19024) + ids + LookupResource(18836));
            // The listing condition uses only targetId. When targetId is missing from the query,
            // KRequest.GetQueryInt supplies whatever default it returns.
            string condition = LookupResource(19056) + targetId;
            allcount = Convert.ToInt32(DbHelperSQL.GetSingle(PagingHelper.CreateCountingSql(condition)));
            ResultTable = DbHelperSQL.Query(PagingHelper.CreatePagingSql(allcount, pagesize, currpage, condition, filedOrder)).Tables[0];
            status = 1;
            json1 = JsonHelper.DataTableToJSON(ResultTable);
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(18842));
            // targetId fills the slot where GetContentList reports catid, so the client sees the
            // category whose rows were listed.
            Result.Append(LookupResource(18862) + targetId + LookupResource(2472));
            Result.Append(LookupResource(18878) + currpage + LookupResource(2472));
            Result.Append(LookupResource(18896) + allcount + LookupResource(2472));
            Result.Append(LookupResource(18920) + json1);
            Result.Append(LookupResource(18938));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// After login it runs one fixed statement against the filtered id list and echoes that
        /// list back to the client.
        /// </summary>
        private void ExecuteIdsCommand(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // If the ids parameter is empty, SafeIdList returns it unchanged, and the statement is
            // built with nothing where the list would go.
            string ids = SafeIdList(KRequest.GetQueryString(LookupResource(1884)));
            DbHelperSQL.ExecuteSql(LookupResource(19160) + ids + LookupResource(18836));
            status = 1;
            // The response echoes the filtered list, so a rejected list comes back as "0" instead
            // of what was sent.
            json1 = ids;
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(4058) + json1 + LookupResource(4078));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// After login it writes one integer value onto every id in the filtered list and echoes
        /// the list back.
        /// </summary>
        private void SetValueByIds(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string ids = SafeIdList(KRequest.GetQueryString(LookupResource(1884)));
            // The value is an integer from KRequest.GetInt with a default of 0, so non-numeric
            // input cannot enter the statement as text.
            int value = KRequest.GetInt(LookupResource(8238), 0);
            // The integer is concatenated first and the id list last, so the statement text ends
            // with the filtered list.
            DbHelperSQL.ExecuteSql(LookupResource(19250) + value + LookupResource(8320) + ids);
            status = 1;
            json1 = ids;
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(4058) + json1 + LookupResource(4078));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// After login it chooses one of three columns and sets it to a value taken from the query
        /// parameter named after that column, for every id in the list.
        /// </summary>
        private void SetFlagByIds(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // Both flag parameters are read only to decide which column to update. The value
            // itself is read again later under the chosen column's name.
            string ids = SafeIdList(KRequest.GetQueryString(LookupResource(1884)));
            string firstFlag = KRequest.GetQueryString(LookupResource(19334));
            string secondFlag = KRequest.GetQueryString(LookupResource(8436));
            // The column name always comes from one of three resource strings and never from
            // request text, so the request can only choose among fixed names.
            string column = LookupResource(19316);
            if (!string.IsNullOrEmpty(firstFlag))
            {
                column = LookupResource(19334);
            }
            // This check runs after the first one, so when both parameters are present the second
            // one wins. For example, sending both selects the column named by resource 8436.
            if (!string.IsNullOrEmpty(secondFlag))
            {
                column = LookupResource(8436);
            }
            // The value goes through SafeIdList as well, so it must be an integer or a
            // comma-separated integer list. For example, "1" is kept, while "yes" becomes "0".
            string value = SafeIdList(KRequest.GetQueryString(column));
            DbHelperSQL.ExecuteSql(LookupResource(19344) + column + LookupResource(19392) + value + LookupResource(8320) + ids);
            status = 1;
            json1 = ids;
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            // Unlike the other bulk operations, this one reports the value written, not the id
            // list.
            Result.Append(LookupResource(2478) + value + LookupResource(2472));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// Returns the field definitions of the model that belongs to catid. Two queries run in
        /// sequence: catid to model id, then model id to fields.
        /// </summary>
        private void GetModelFields(HttpContext context)
        {
            // Takes the first row's model id. If catid matches no row, Rows[0] throws before any
            // response is written.
            int modelId = Convert.ToInt32(DbHelperSQL.Query(LookupResource(19400) + catid).Tables[0].Rows[0][LookupResource(8386)]);
            DataTable fields = DbHelperSQL.Query(LookupResource(19484) + modelId).Tables[0];
            json1 = JsonHelper.DataTableToJSON(fields);
            status = 1;
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(2478) + json1 + LookupResource(2472));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// Describes one category as a single serialized object. For one model id it also embeds a
        /// three-level category tree.
        /// </summary>
        private void GetCategoryJson(HttpContext context)
        {
            // An id of 0 means no specific category was requested, and the row is then synthesized
            // from catid's model.
            int id = KRequest.GetQueryInt(LookupResource(1884));
            DataTable table;
            // A nonzero id whose query returns no rows makes the later Rows[0] access throw.
            if (id != 0)
            {
                table = DbHelperSQL.Query(LookupResource(19770) + id).Tables[0];
            }
            else
            {
                int categoryModelId = Convert.ToInt32(DbHelperSQL.Query(LookupResource(19400) + catid).Tables[0].Rows[0][LookupResource(8386)]);
                // Clone copies only the columns of the queried table and no rows. That gives a
                // blank template with the real schema so the column removals below still find
                // their columns.
                table = DbHelperSQL.Query(LookupResource(19656)).Tables[0].Clone();
                // Adding a row with an empty value array fills every column with its default. Only
                // the two columns set below get real values.
                table.Rows.Add(new object[0]);
                table.Rows[0][LookupResource(8386)] = categoryModelId;
                table.Rows[0][LookupResource(19750)] = "";
            }
            // The model id is read the same way for both branches, from the real row or from the
            // synthesized one.
            int modelId = Convert.ToInt32(table.Rows[0][LookupResource(8386)]);
            string treeJson = "";
            // Only a model id of 2 builds the tree; for any other model treeJson stays empty and
            // no tree is embedded.
            if (modelId == 2)
            {
                DataTable categories = DbHelperSQL.Query(LookupResource(19840)).Tables[0];
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<kcategory> tree = new List<kcategory>();
                // The filter is a resource string without an id, selecting the rows the tree
                // starts from. Each level below is found with the same parent filter used in
                // GetContentList.
                DataRow[] topRows = categories.Select(LookupResource(11270));
                for (int i = 0; i < topRows.Length; i++)
                {
                    DataRow topRow = topRows[i];
                    kcategory top = new kcategory();
                    top.Id = Convert.ToInt32(topRow[LookupResource(1884)]);
                    top.catname = topRow[LookupResource(8352)].ToString();
                    top.model_name = topRow[LookupResource(12860)].ToString();
                    top.modelid = Convert.ToInt32(topRow[LookupResource(8386)]);
                    top.listorder = Convert.ToInt32(topRow[LookupResource(2922)]);
                    // Every node's Children list is created even when empty, so the serializer
                    // writes an empty list rather than null.
                    DataRow[] childRows = categories.Select(LookupResource(11294) + topRow[LookupResource(1884)]);
                    top.Children = new List<kcategory>();
                    for (int j = 0; j < childRows.Length; j++)
                    {
                        DataRow childRow = childRows[j];
                        kcategory child = new kcategory();
                        child.Id = Convert.ToInt32(childRow[LookupResource(1884)]);
                        child.catname = childRow[LookupResource(8352)].ToString();
                        child.model_name = childRow[LookupResource(12860)].ToString();
                        child.modelid = Convert.ToInt32(childRow[LookupResource(8386)]);
                        child.listorder = Convert.ToInt32(childRow[LookupResource(2922)]);
                        // The tree stops at this third level. Rows nested deeper are loaded with
                        // the table but never attached to any node.
                        DataRow[] leafRows = categories.Select(LookupResource(11294) + childRow[LookupResource(1884)]);
                        child.Children = new List<kcategory>();
                        for (int k = 0; k < leafRows.Length; k++)
                        {
                            DataRow leafRow = leafRows[k];
                            kcategory leaf = new kcategory();
                            leaf.Id = Convert.ToInt32(leafRow[LookupResource(1884)]);
                            leaf.catname = leafRow[LookupResource(8352)].ToString();
                            leaf.model_name = leafRow[LookupResource(12860)].ToString();
                            leaf.modelid = Convert.ToInt32(leafRow[LookupResource(8386)]);
                            leaf.listorder = Convert.ToInt32(leafRow[LookupResource(2922)]);
                            child.Children.Add(leaf);
                        }
                        top.Children.Add(child);
                    }
                    tree.Add(top);
                }
                treeJson = serializer.Serialize(tree);
            }
            // These two columns are removed for every model. Removing a column that the table does
            // not have makes Columns.Remove throw.
            table.Columns.Remove(LookupResource(20180));
            table.Columns.Remove(LookupResource(20206));
            // For models other than 2, four more columns are removed, so the shape of the response
            // object depends on the model id.
            if (modelId != 2)
            {
                table.Columns.Remove(LookupResource(20220));
                table.Columns.Remove(LookupResource(20236));
                table.Columns.Remove(LookupResource(20260));
                table.Columns.Remove(LookupResource(19750));
            }
            json1 = JsonHelper.DataTableToJSON(table);
            if (!string.IsNullOrEmpty(treeJson))
            {
                // A marker string in the serialized row is replaced by the tree JSON wrapped in
                // resource fragments, which splices the tree into the object.
                json1 = json1.Replace(LookupResource(20292), LookupResource(20312) + treeJson + LookupResource(20342));
            }
            // The table holds one row, so stripping the outer brackets turns the one-element array
            // into a bare object. TrimStart and TrimEnd remove every repeated bracket at either
            // end, not just one.
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            // status is not set in this method, so it keeps the constructor's value of 1.
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(2478) + json1 + LookupResource(2472));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// After login it inserts one record for catid. The model's dynamic fields are collected
        /// from the form into a single JSON object stored alongside the fixed columns.
        /// </summary>
        private void AddContent(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // A missing category stops the insert before any query runs. Like the failed-login
            // case, nothing is written to the response.
            if (catid == 0)
            {
                return;
            }
            // Looks up the model id for catid. The model decides which extra form fields are read
            // below.
            int modelId = Convert.ToInt32(DbHelperSQL.Query(LookupResource(19400) + catid).Tables[0].Rows[0][LookupResource(8386)]);
            DataTable fields = DbHelperSQL.Query(LookupResource(19484) + modelId).Tables[0];
            // Holds a single row whose columns are the model's field names. It exists only so that
            // JsonHelper can serialize the form values as one object.
            DataTable extraTable = new DataTable();
            // The row is added before any column exists. Columns added afterwards appear on that
            // row with default values, which the loop then overwrites.
            extraTable.Rows.Add(new object[0]);
            for (int i = 0; i < fields.Rows.Count; i++)
            {
                // Each field name is used both as the form key and as the column name. A repeated
                // name makes Columns.Add throw.
                string fieldName = fields.Rows[i][LookupResource(20364)].ToString();
                string fieldValue = KRequest.GetFormString(fieldName).Trim();
                extraTable.Columns.Add(fieldName, typeof(string));
                extraTable.Rows[0][fieldName] = fieldValue;
            }
            // Stripping the array brackets keeps a single object. With no model fields the table
            // has no columns, and the result is whatever JsonHelper produces for an empty row.
            string extraJson = JsonHelper.DataTableToJSON(extraTable).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            string title = KRequest.GetFormString(LookupResource(2878)).Trim();
            string thumb = KRequest.GetFormString(LookupResource(20386)).Trim();
            string text3 = KRequest.GetFormString(LookupResource(20400)).Trim();
            string text4 = KRequest.GetFormString(LookupResource(13150)).Trim();
            string description = KRequest.GetFormString(LookupResource(13170)).Trim();
            // description and summary both go through Utils.strvalue with 100 as the limit
            // argument.
            description = Utils.strvalue(description, 100);
            int listOrder = KRequest.GetFormInt(LookupResource(2922));
            string text6 = KRequest.GetFormString(LookupResource(20420));
            int flag1 = KRequest.GetFormInt(LookupResource(8436));
            int flag2 = KRequest.GetFormInt(LookupResource(19334));
            int flag3 = KRequest.GetFormInt(LookupResource(19316));
            int number1 = KRequest.GetFormInt(LookupResource(20436));
            string text7 = KRequest.GetFormString(LookupResource(20454)).Trim();
            string text8 = KRequest.GetFormString(LookupResource(20474)).Trim();
            string text9 = KRequest.GetFormString(LookupResource(19750)).Trim();
            string text10 = KRequest.GetFormString(LookupResource(20236)).Trim();
            int number2 = KRequest.GetFormInt(LookupResource(20260));
            string body = KRequest.GetFormString(LookupResource(7894));
            string summary = Utils.strvalue(KRequest.GetFormString(LookupResource(20486)), 100);
            string text11 = KRequest.GetFormString(LookupResource(20504));
            int number3 = KRequest.GetFormInt(LookupResource(8478));
            string text12 = KRequest.GetFormString(LookupResource(20220));
            // An empty date field falls back to the current server time. Any other text is
            // converted by Utils.StrToDateTime.
            string dateText = KRequest.GetFormString(LookupResource(18044));
            DateTime addTime = DateTime.Now;
            if (!string.IsNullOrEmpty(dateText))
            {
                addTime = Utils.StrToDateTime(dateText);
            }
            // An empty summary is derived from the body through the same Utils.strvalue call, so
            // the summary column is filled whenever a body was sent.
            if (summary == "")
            {
                summary = Utils.strvalue(body, 100);
            }
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupResource(20544));
            sql.Append(LookupResource(20592));
            sql.Append(LookupResource(3460));
            sql.Append(LookupResource(21002));
            // OLE DB binds parameters by position, not by name. The order of this array must
            // therefore match the order of placeholders in the statement assembled above.
            OleDbParameter[] parameters = new OleDbParameter[]
            {
                new OleDbParameter(LookupResource(21458), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(9804), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21474), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21490), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(17630), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(16720), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(3270), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21512), OleDbType.VarChar, 50),
                new OleDbParameter(LookupResource(9548), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21530), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21542), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21562), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21582), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21604), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21618), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21640), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21666), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(9514), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21700), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21720), OleDbType.VarChar, 50),
                new OleDbParameter(LookupResource(9614), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21738), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21756), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21774), OleDbType.Date)
            };
            // Each index here must line up with the array above. For example, catid goes to slot 0
            // and the extra-field JSON to slot 23, just before the date.
            parameters[0].Value = catid;
            parameters[1].Value = modelId;
            parameters[2].Value = title;
            parameters[3].Value = thumb;
            parameters[4].Value = text3;
            parameters[5].Value = text4;
            parameters[6].Value = description;
            parameters[7].Value = listOrder;
            parameters[8].Value = text6;
            parameters[9].Value = flag1;
            parameters[10].Value = flag2;
            parameters[11].Value = flag3;
            parameters[12].Value = number1;
            parameters[13].Value = text7;
            parameters[14].Value = text8;
            parameters[15].Value = text9;
            parameters[16].Value = text10;
            parameters[17].Value = number2;
            parameters[18].Value = body;
            parameters[19].Value = summary;
            parameters[20].Value = text11;
            parameters[21].Value = number3;
            parameters[22].Value = text12;
            parameters[23].Value = extraJson;
            parameters[24].Value = addTime;
            // The number of affected rows decides success. On success it also becomes the payload.
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), parameters);
            // On success status is not set here and keeps the constructor's 1.
            if (rows > 0)
            {
                json1 = rows.ToString();
                message = LookupResource(3572);
            }
            else
            {
                // On failure json1 is still null, and concatenating null in C# yields an empty
                // string, so the payload slot is empty.
                status = 0;
                message = LookupResource(3586);
            }
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(2478) + json1 + LookupResource(2472));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// Updates an existing record chosen by id. It collects values the same way as AddContent
        /// and additionally requires a nonzero id.
        /// </summary>
        private void EditContent(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            if (catid == 0)
            {
                return;
            }
            // Non-numeric or missing id text turns into 0 through Utils.StrToInt, and the method
            // then returns without output.
            int id = Utils.StrToInt(KRequest.GetString(LookupResource(1884)).Trim(), 0);
            if (id == 0)
            {
                return;
            }
            // The model is looked up from the query-string catid, not from the stored record, so
            // the extra fields follow the category sent with the request.
            int modelId = Convert.ToInt32(DbHelperSQL.Query(LookupResource(19400) + catid).Tables[0].Rows[0][LookupResource(8386)]);
            DataTable fields = DbHelperSQL.Query(LookupResource(19484) + modelId).Tables[0];
            DataTable extraTable = new DataTable();
            extraTable.Rows.Add(new object[0]);
            for (int i = 0; i < fields.Rows.Count; i++)
            {
                string fieldName = fields.Rows[i][LookupResource(20364)].ToString();
                string fieldValue = KRequest.GetFormString(fieldName).Trim();
                extraTable.Columns.Add(fieldName, typeof(string));
                extraTable.Rows[0][fieldName] = fieldValue;
            }
            // The JSON built here replaces the stored extra-field object as a whole. Fields
            // missing from the form are stored as empty strings because GetFormString values are
            // trimmed text.
            string extraJson = JsonHelper.DataTableToJSON(extraTable).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            string title = KRequest.GetFormString(LookupResource(2878)).Trim();
            string thumb = KRequest.GetFormString(LookupResource(20386)).Trim();
            string text3 = KRequest.GetFormString(LookupResource(20400)).Trim();
            string text4 = KRequest.GetFormString(LookupResource(13150)).Trim();
            string description = KRequest.GetFormString(LookupResource(13170)).Trim();
            description = Utils.strvalue(description, 100);
            int listOrder = KRequest.GetFormInt(LookupResource(2922));
            string text6 = KRequest.GetFormString(LookupResource(20420));
            int flag1 = KRequest.GetFormInt(LookupResource(8436));
            int flag2 = KRequest.GetFormInt(LookupResource(19334));
            int flag3 = KRequest.GetFormInt(LookupResource(19316));
            int number1 = KRequest.GetFormInt(LookupResource(20436));
            string text7 = KRequest.GetFormString(LookupResource(20454)).Trim();
            string text8 = KRequest.GetFormString(LookupResource(20474)).Trim();
            string text9 = KRequest.GetFormString(LookupResource(19750)).Trim();
            string text10 = KRequest.GetFormString(LookupResource(20236)).Trim();
            int number2 = KRequest.GetFormInt(LookupResource(20260));
            string body = KRequest.GetFormString(LookupResource(7894));
            string summary = Utils.strvalue(KRequest.GetFormString(LookupResource(20486)), 100);
            string text11 = KRequest.GetFormString(LookupResource(20504));
            int number3 = KRequest.GetFormInt(LookupResource(8478));
            string text12 = KRequest.GetFormString(LookupResource(20220));
            // Here the summary fallback runs before the date is read, while AddContent does it
            // after. The order does not change either value.
            if (summary == "")
            {
                summary = Utils.strvalue(body, 100);
            }
            string dateText = KRequest.GetFormString(LookupResource(18044));
            DateTime addTime = DateTime.Now;
            if (!string.IsNullOrEmpty(dateText))
            {
                addTime = Utils.StrToDateTime(dateText);
            }
            // The update statement is assembled from many resource fragments, and its placeholder
            // order fixes the order of the parameter array below.
            StringBuilder sql = new StringBuilder();
            sql.Append(LookupResource(21802));
            sql.Append(LookupResource(9348));
            sql.Append(LookupResource(3002));
            sql.Append(LookupResource(21848));
            sql.Append(LookupResource(21878));
            sql.Append(LookupResource(16332));
            sql.Append(LookupResource(14584));
            sql.Append(LookupResource(8712));
            sql.Append(LookupResource(21920));
            sql.Append(LookupResource(8856));
            sql.Append(LookupResource(21954));
            sql.Append(LookupResource(21976));
            sql.Append(LookupResource(22014));
            sql.Append(LookupResource(22052));
            sql.Append(LookupResource(22094));
            sql.Append(LookupResource(22120));
            sql.Append(LookupResource(22162));
            sql.Append(LookupResource(22212));
            sql.Append(LookupResource(8792));
            sql.Append(LookupResource(22278));
            sql.Append(LookupResource(22316));
            sql.Append(LookupResource(8984));
            sql.Append(LookupResource(22350));
            sql.Append(LookupResource(22384));
            sql.Append(LookupResource(22418));
            sql.Append(LookupResource(3166));
            // Compared with AddContent's array, catid is absent and id is appended last, so every
            // shared value sits one slot lower. For example, title is at 1 here and at 2 there.
            OleDbParameter[] parameters = new OleDbParameter[]
            {
                new OleDbParameter(LookupResource(9804), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(3208), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21474), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21490), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(17630), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(16720), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(3270), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21512), OleDbType.VarChar, 50),
                new OleDbParameter(LookupResource(9548), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21530), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21542), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21562), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21582), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21604), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21618), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21640), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21666), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(9514), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21700), OleDbType.VarChar, 255),
                new OleDbParameter(LookupResource(21720), OleDbType.VarChar, 50),
                new OleDbParameter(LookupResource(9614), OleDbType.Integer, 4),
                new OleDbParameter(LookupResource(21738), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21756), OleDbType.LongVarChar),
                new OleDbParameter(LookupResource(21774), OleDbType.Date),
                new OleDbParameter(LookupResource(3294), OleDbType.Integer, 4)
            };
            parameters[0].Value = modelId;
            parameters[1].Value = title;
            parameters[2].Value = thumb;
            parameters[3].Value = text3;
            parameters[4].Value = text4;
            parameters[5].Value = description;
            parameters[6].Value = listOrder;
            parameters[7].Value = text6;
            parameters[8].Value = flag1;
            parameters[9].Value = flag2;
            parameters[10].Value = flag3;
            parameters[11].Value = number1;
            parameters[12].Value = text7;
            parameters[13].Value = text8;
            parameters[14].Value = text9;
            parameters[15].Value = text10;
            parameters[16].Value = number2;
            parameters[17].Value = body;
            parameters[18].Value = summary;
            parameters[19].Value = text11;
            parameters[20].Value = number3;
            parameters[21].Value = text12;
            parameters[22].Value = extraJson;
            parameters[23].Value = addTime;
            // The record id is bound last to match the last placeholder in the statement text.
            parameters[24].Value = id;
            int rows = DbHelperSQL.ExecuteSql(sql.ToString(), parameters);
            // Zero affected rows, for example when no record has that id, sets status to 0 and
            // selects the failure message.
            if (rows > 0)
            {
                json1 = rows.ToString();
                status = 1;
                message = LookupResource(3304);
            }
            else
            {
                status = 0;
                message = LookupResource(3318);
            }
            Result.Append(LookupResource(2452) + status + LookupResource(2472));
            Result.Append(LookupResource(2478) + json1 + LookupResource(2472));
            Result.Append(LookupResource(2496) + message + LookupResource(2514));
            context.Response.Write(Result);
        }

        /// <summary>
        /// Accepts only one or more optionally negative integers separated by single commas, with
        /// no spaces. For example, "3,-4,12" is kept, while "3, 4" or "1,,2" become "0". Null or
        /// empty input is returned unchanged.
        /// </summary>
        private static string SafeIdList(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // The pattern is anchored at both ends, so any extra character anywhere rejects the
            // whole list, not just the bad part.
            return Regex.IsMatch(value, @"^-?\d+(,-?\d+)*$") ? value : "0";
        }

        /// <summary>
        /// Every literal in this handler, including action names, column names, statement text and
        /// response fragments, is fetched by integer id from ResourceHost.StringTable.
        /// </summary>
        internal static string LookupResource(int id)
        {
            return (string)ResourceHost.StringTable.GetString(id);
        }

        /// <summary>
        /// Returning false means ASP.NET does not reuse this instance for another request, so
        /// per-request fields such as Result, status and catid always start fresh.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Runs before ProcessRequest and reads paging and category values from the current
        /// request, so every operation sees them already set.
        /// </summary>
        public content()
        {
            status = 1;
            // The default message is kept by every operation except AddContent and EditContent.
            message = LookupResource(4274);
            pagesize = 15;
            // Defaults to page 1 when the page parameter is absent.
            currpage = Common.KRequest.GetQueryInt(LookupResource(22470), 1);
            // AddContent and EditContent stop early when this is 0.
            catid = Common.KRequest.GetQueryInt(LookupResource(11846));
            filedOrder = LookupResource(22482);
        }

        /// <summary>
        /// Tree node serialized by JavaScriptSerializer in GetCategoryJson. The public property
        /// names become the JSON keys, so renaming a property changes the response.
        /// </summary>
        public class kcategory
        {
            public int Id { get; set; }

            public string catname { get; set; }

            public string model_name { get; set; }

            public int modelid { get; set; }

            public int listorder { get; set; }

            /// <summary>
            /// Filled for the first two levels only. Leaf nodes built at the third level leave it
            /// null.
            /// </summary>
            public List<content.kcategory> Children { get; set; }
        }
    }
}
