/*
 * Answers HTTP requests that read and write model records through DBUtility.DbHelperSQL, choosing
 * the operation from one request parameter. Each operation collects its inputs from the query
 * string or form, runs SQL that is either built from string-table fragments with OleDb parameters
 * or has an integer appended to it, and leaves its result in json1, status and message.
 * WriteResult then joins those three fields into one response body. The write operations first
 * call CookieAuth.CheckLogin, and if it fails they return before anything is written to the
 * response.
 */
namespace syveNex.api
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Text;
    using System.Web;

    /// <summary>
    /// Every SQL fragment, parameter name, request key and message comes from the string table by
    /// index, so the text of a statement can only be read through GetResourceString.
    /// </summary>
    public class models : IHttpHandler
    {
        /// <summary>
        /// Bound as the fourth value of the update in Save. No code in this class assigns it, so it
        /// keeps its default of 0 unless a caller sets it on the instance.
        /// </summary>
        public int order_id;
        public string json1;
        public string order_company;
        public string userName;
        /// <summary>
        /// Collects the three response segments. WriteResult sends the whole builder, so it holds
        /// only the segments from the single WriteResult call that each path makes.
        /// </summary>
        private StringBuilder responseBuilder;
        /// <summary>
        /// Starts at 1 in the constructor. Only failure branches set it to 0, so the read-only
        /// operations always report 1.
        /// </summary>
        private int status;
        /// <summary>
        /// Starts as a default message that failure and success branches overwrite. Paths that
        /// never assign it, such as GetList, send the default.
        /// </summary>
        private string message;

        public models()
        {
            this.responseBuilder = new StringBuilder();
            this.status = 1;
            this.message = GetResourceString(4274);
        }

        /// <summary>
        /// Compares the action value with eight string-table entries in turn and runs the first
        /// match. An unknown or missing action matches none of them, so the request ends with an
        /// empty response body.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string action = Common.KRequest.GetString(GetResourceString(2012));
            if (action == GetResourceString(2068))
            {
                this.GetList(context);
            }
            else if (action == GetResourceString(2126))
            {
                this.Save(context);
            }
            else if (action == GetResourceString(25818))
            {
                this.GetFilteredList(context);
            }
            else if (action == GetResourceString(18278))
            {
                this.GetItem(context);
            }
            else if (action == GetResourceString(25840))
            {
                this.UpdateById(context);
            }
            else if (action == GetResourceString(2196))
            {
                this.DeleteById(context);
            }
            else if (action == GetResourceString(12908))
            {
                this.GetDetail(context);
            }
            else if (action == GetResourceString(25798))
            {
                this.SaveExtended(context);
            }
        }

        /// <summary>
        /// Queries a fixed statement with no inputs and sends every returned row as a JSON array in
        /// json1.
        /// </summary>
        private void GetList(HttpContext context)
        {
            DataTable table = DBUtility.DbHelperSQL.Query(GetResourceString(25860)).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(table);
            this.WriteResult(context);
        }

        /// <summary>
        /// Inserts or updates a record depending on the id in the query string. The three text
        /// fields come from the posted form.
        /// </summary>
        private void Save(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string modelName = Common.KRequest.GetFormString(GetResourceString(12860)).Trim();
            string fieldB = Common.KRequest.GetFormString(GetResourceString(1840)).Trim();
            string fieldC = Common.KRequest.GetFormString(GetResourceString(1912)).Trim();
            // StrToInt falls back to 0, so a missing or non-numeric id such as "abc" selects the
            // insert branch, while "12" updates record 12.
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            StringBuilder builder = new StringBuilder();
            if (id > 0)
            {
                builder.Append(GetResourceString(26010));
                builder.Append(GetResourceString(26052));
                builder.Append(GetResourceString(9222));
                builder.Append(GetResourceString(26102));
                builder.Append(GetResourceString(26142));
                // OleDb binds parameters by position, not by name, so the order of this array and
                // of the Value assignments below has to match the order of the placeholders in the
                // built statement.
                OleDbParameter[] commandParameters = new OleDbParameter[]
                {
                    new OleDbParameter(GetResourceString(26218), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(9738), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(9760), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(26244), OleDbType.Integer, 4),
                    new OleDbParameter(GetResourceString(3294), OleDbType.Integer, 4)
                };
                commandParameters[0].Value = modelName;
                commandParameters[1].Value = fieldB;
                commandParameters[2].Value = fieldC;
                commandParameters[3].Value = this.order_id;
                commandParameters[4].Value = id;
                int rows = DBUtility.DbHelperSQL.ExecuteSql(builder.ToString(), commandParameters);
                if (rows > 0)
                {
                    this.json1 = Convert.ToString(rows);
                    this.message = GetResourceString(3304);
                }
                else
                {
                    this.status = 0;
                    this.message = GetResourceString(3318);
                }
            }
            else
            {
                builder.Append(GetResourceString(26266));
                builder.Append(GetResourceString(26310));
                builder.Append(GetResourceString(3460));
                builder.Append(GetResourceString(26390));
                OleDbParameter[] commandParameters = new OleDbParameter[]
                {
                    new OleDbParameter(GetResourceString(26218), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(9738), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(9760), OleDbType.VarChar, 150),
                    new OleDbParameter(GetResourceString(26478), OleDbType.Integer, 4)
                };
                commandParameters[0].Value = modelName;
                commandParameters[1].Value = fieldB;
                commandParameters[2].Value = fieldC;
                // The fourth insert value is Utils.Number(5) converted with Convert.ToInt32. If
                // that result is not a valid integer string, Convert throws here.
                commandParameters[3].Value = Convert.ToInt32(Common.Utils.Number(5));
                int rows = DBUtility.DbHelperSQL.ExecuteSql(builder.ToString(), commandParameters);
                // The insert branch has no failure check: json1 gets the affected row count and
                // the success message is set even when the count is 0.
                this.json1 = Convert.ToString(rows);
                this.message = GetResourceString(3572);
            }
            this.WriteResult(context);
        }

        /// <summary>
        /// Sends one record as a bare JSON object instead of an array.
        /// </summary>
        private void GetDetail(HttpContext context)
        {
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            // The id has already been converted to an int, so it is appended as plain digits. For
            // example, id 7 appends "7", and a bad id appends "0".
            DataTable table = DBUtility.DbHelperSQL.Query(GetResourceString(26500) + id).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(table);
            // Trimming turns the single-row array "[{...}]" into "{...}". TrimStart and TrimEnd
            // remove every leading '[' and trailing ']', not just one of each.
            this.json1 = this.json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            this.WriteResult(context);
        }

        /// <summary>
        /// Runs a one-parameter statement keyed by id. On success it returns the id itself in json1
        /// rather than a row count.
        /// </summary>
        private void DeleteById(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            StringBuilder builder = new StringBuilder();
            builder.Append(GetResourceString(26628));
            builder.Append(GetResourceString(3166));
            OleDbParameter[] commandParameters = new OleDbParameter[] { new OleDbParameter(GetResourceString(3294), OleDbType.Integer, 4) };
            commandParameters[0].Value = id;
            // A result of zero affected rows, including the case of id 0 from a bad value, is
            // reported as failure with status 0.
            if (DBUtility.DbHelperSQL.ExecuteSql(builder.ToString(), commandParameters) > 0)
            {
                this.json1 = Convert.ToString(id);
                this.message = GetResourceString(4030);
            }
            else
            {
                this.message = GetResourceString(4044);
                this.status = 0;
            }
            this.WriteResult(context);
        }

        /// <summary>
        /// Works like Save but with six form fields. The update branch changes only the label and
        /// the sixth field of record id, while the insert branch binds all six.
        /// </summary>
        private void SaveExtended(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // fieldA is read from the same key that GetFilteredList uses as its filter, so the
            // inserted record can later be listed by that value.
            string fieldA = Common.KRequest.GetFormString(GetResourceString(26672)).Trim();
            string modelName = Common.KRequest.GetFormString(GetResourceString(12860)).Trim();
            string fieldC = Common.KRequest.GetFormString(GetResourceString(26692)).Trim();
            string fieldLabel = Common.KRequest.GetFormString(GetResourceString(26716)).Trim();
            string fieldName = Common.KRequest.GetFormString(GetResourceString(20364)).Trim();
            string fieldF = Common.KRequest.GetFormString(GetResourceString(26740)).Trim();
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            StringBuilder builder = new StringBuilder();
            if (id > 0)
            {
                builder.Append(GetResourceString(26764));
                builder.Append(GetResourceString(26818));
                builder.Append(GetResourceString(26868));
                builder.Append(GetResourceString(3166));
                // Unlike Save, these parameters are declared with a size of 50. The update binds
                // fieldLabel, fieldF and then id, in placeholder order.
                OleDbParameter[] commandParameters = new OleDbParameter[]
                {
                    new OleDbParameter(GetResourceString(26916), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(26942), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(3294), OleDbType.Integer, 4)
                };
                commandParameters[0].Value = fieldLabel;
                commandParameters[1].Value = fieldF;
                commandParameters[2].Value = id;
                int rows = DBUtility.DbHelperSQL.ExecuteSql(builder.ToString(), commandParameters);
                if (rows > 0)
                {
                    this.json1 = Convert.ToString(rows);
                    this.message = GetResourceString(3304);
                }
                else
                {
                    this.status = 0;
                    this.message = GetResourceString(3318);
                }
            }
            else
            {
                builder.Append(GetResourceString(26968));
                builder.Append(GetResourceString(27024));
                builder.Append(GetResourceString(3460));
                builder.Append(GetResourceString(27154));
                OleDbParameter[] commandParameters = new OleDbParameter[]
                {
                    new OleDbParameter(GetResourceString(26478), OleDbType.Integer, 4),
                    new OleDbParameter(GetResourceString(26218), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(27296), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(26916), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(27322), OleDbType.VarChar, 50),
                    new OleDbParameter(GetResourceString(26942), OleDbType.VarChar, 50)
                };
                commandParameters[0].Value = fieldA;
                commandParameters[1].Value = modelName;
                commandParameters[2].Value = fieldC;
                commandParameters[3].Value = fieldLabel;
                commandParameters[4].Value = fieldName;
                commandParameters[5].Value = fieldF;
                // GetSingle returns the first value of the insert batch's result, and that value
                // is passed back as json1.
                object result = DBUtility.DbHelperSQL.GetSingle(builder.ToString(), commandParameters);
                // A null from GetSingle is treated as a failed insert and sets status 0.
                if (result == null)
                {
                    this.message = GetResourceString(3586);
                    this.status = 0;
                }
                else
                {
                    this.json1 = Convert.ToString(result);
                    this.message = GetResourceString(3572);
                }
            }
            this.WriteResult(context);
        }

        /// <summary>
        /// Lists only the records whose filter column equals the integer from the query string. The
        /// integer is appended to the statement text.
        /// </summary>
        private void GetFilteredList(HttpContext context)
        {
            int queryInt = Common.KRequest.GetQueryInt(GetResourceString(26672));
            DataTable table = DBUtility.DbHelperSQL.Query(GetResourceString(27346) + queryInt).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(table);
            this.WriteResult(context);
        }

        /// <summary>
        /// Same trimming to a bare object as GetDetail, but it runs a different statement for the
        /// id.
        /// </summary>
        private void GetItem(HttpContext context)
        {
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            DataTable table = DBUtility.DbHelperSQL.Query(GetResourceString(27548) + id).Tables[0];
            this.json1 = Common.JsonHelper.DataTableToJSON(table);
            this.json1 = this.json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            this.WriteResult(context);
        }

        /// <summary>
        /// Has the same shape as DeleteById: one id parameter, the id echoed in json1 on success,
        /// and status 0 when no row changes. Only the statement fragment differs.
        /// </summary>
        private void UpdateById(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int id = Common.Utils.StrToInt(Common.KRequest.GetString(GetResourceString(1884)).Trim(), 0);
            StringBuilder builder = new StringBuilder();
            builder.Append(GetResourceString(27738));
            builder.Append(GetResourceString(3166));
            OleDbParameter[] commandParameters = new OleDbParameter[] { new OleDbParameter(GetResourceString(3294), OleDbType.Integer, 4) };
            commandParameters[0].Value = id;
            if (DBUtility.DbHelperSQL.ExecuteSql(builder.ToString(), commandParameters) > 0)
            {
                this.json1 = Convert.ToString(id);
                this.message = GetResourceString(4030);
            }
            else
            {
                this.message = GetResourceString(4044);
                this.status = 0;
            }
            this.WriteResult(context);
        }

        /// <summary>
        /// Builds the reply from three segments in a fixed order: status, json1, message. Each
        /// segment wraps its value between two string-table fragments.
        /// </summary>
        private void WriteResult(HttpContext context)
        {
            this.responseBuilder.Append(GetResourceString(2452) + this.status + GetResourceString(2472));
            // When json1 was never assigned, for example after a failed update, the concatenation
            // inserts an empty string, so the data segment is empty.
            this.responseBuilder.Append(GetResourceString(2478) + this.json1 + GetResourceString(2472));
            this.responseBuilder.Append(GetResourceString(2496) + this.message + GetResourceString(2514));
            context.Response.Write(this.responseBuilder);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new instance for each request, which the
        /// per-request fields status, message, json1 and responseBuilder rely on.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the entry for the given index from ResourceHost.StringTable, cast to string.
        /// </summary>
        private static string GetResourceString(int index)
        {
            return (string) ResourceHost.StringTable.GetString(index);
        }
    }
}
