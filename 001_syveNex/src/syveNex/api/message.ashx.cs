/*
 * Handles HTTP requests for stored messages, dispatching on a request action value to submit,
 * list, read, delete or count them and writing the reply straight to the response. The list, read,
 * count and delete paths each set the data part and then append a three-part envelope (status,
 * data, message) to one StringBuilder field before writing it once. Submitting inserts the message
 * with positional OleDb parameters, then reads a settings row that can trigger an SMS through the
 * Aliyun Dysmsapi SDK and an email through KMail. Most steps go through small static wrappers at
 * the end of the class that cast their object arguments and call one library member.
 */
using System;
using System.Web;
using System.Data.OleDb;
using System.Data;
using Common;
using System.Text;
using Aliyun.Acs.Core;
using Aliyun.Acs.Dysmsapi.Model.V20170525;
using Aliyun.Acs.Core.Profile;
using Aliyun.Acs.Core.Exceptions;
namespace syveNex.api
{
    /// <summary>
    /// message 的摘要说明
    /// </summary>
    public partial class message : IHttpHandler
    {

        /// <summary>
        /// Holds the data segment of the envelope; each action sets it before the output is built.
        /// </summary>
        public string json1;
        /// <summary>
        /// Starts at 1 from the constructor and is set to 0 only when DeleteMessage affects no
        /// rows.
        /// </summary>
        int status;
        /// <summary>
        /// Takes the constructor's default text and is overwritten only by DeleteMessage.
        /// </summary>
        string resultMessage;
        /// <summary>
        /// Shared buffer that ListMessages, ReadMessage, GetMessageCount and DeleteMessage append
        /// their envelope to; because IsReusable is false, each request gets an empty one.
        /// </summary>
        StringBuilder output;
        /// <summary>
        /// Filled in the constructor from bll.basic_order.loadConfig().
        /// </summary>
        public model.basic_order site;
        /// <summary>
        /// Sets the content type first, then compares the action against each resource string in
        /// turn. An action that matches none writes nothing, so the body stays empty.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            SetContentType(GetResponse(context), ResolveStringResource(24618));
            string action = (string)GetRequestString(ResolveStringResource(2012));
            if (action == (string)ResolveStringResource(2126))
            {
                this.SubmitMessage(context);
            }
            else
            {
                if (action == (string)ResolveStringResource(2068))
                {
                    this.ListMessages(context);
                }
                else
                {
                    if (action == (string)ResolveStringResource(12908))
                    {
                        this.ReadMessage(context);
                    }
                    else
                    {
                        if (action == (string)ResolveStringResource(2196))
                            this.DeleteMessage(context);
                        else if (action == (string)ResolveStringResource(24642))
                            this.GetMessageCount(context);
                    }
                }
            }
        }
        /// <summary>
        /// Returns without writing anything when CheckLogin fails, so the caller gets an empty body
        /// rather than an envelope.
        /// </summary>
        private void ListMessages(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }

            DataTable dataTable = (DataTable)GetTableAt(GetTables(ExecuteQuery(ResolveStringResource(24662))), 0);
            // The column is added before the loop so SetFieldValue can write to it for every row,
            // and it is carried into the JSON with the rest of the table.
            AddColumn(GetColumns(dataTable), ResolveStringResource(24768), GetTypeFromHandle(GetTypeHandle(16777225)));
            for (int i = 0; i < GetCount(GetRows(dataTable)); ++i)
            {
                // Each row gets one of two labels: the second one only when the field read below
                // converts to 0.
                string dataType = (string)ResolveStringResource(24784);
                // Convert.ToInt32 on a DBNull field throws InvalidCastException, so a row with
                // that field empty stops the whole listing.
                if (ToInt(GetFieldValue(GetRowAt(GetRows(dataTable), i), ResolveStringResource(24794))) == 0)
                    dataType = (string)ResolveStringResource(24806);
                SetFieldValue(GetRowAt(GetRows(dataTable), i), ResolveStringResource(24768), dataType);
            }
            // The whole table, extra column included, becomes the data segment.
            this.json1 = (string)ToJson(dataTable);
            // Resource 2472 closes both the status and the data segments, and 2514 closes the
            // message segment, so the three appends form one envelope.
            AppendText(this.output, ConcatThree(ResolveStringResource(2452), this.status, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2478), this.json1, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2496), this.resultMessage, ResolveStringResource(2514)));
            WriteResponse(GetResponse(context), this.output);
        }
        /// <summary>
        /// Requires login like ListMessages; the id is read, trimmed and parsed, and a non-numeric
        /// value throws FormatException before any query runs.
        /// </summary>
        private void ReadMessage(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int id = ParseInt(TrimText(GetRequestString(ResolveStringResource(1884))));
            DataTable dataTable = (DataTable)GetTableAt(GetTables(ExecuteQuery(ConcatObjects(ResolveStringResource(24862), id))), 0);
            // The second statement runs only when a row exists and its field is 0, so an already
            // flagged message is not updated twice. The JSON comes from the table as read before
            // that statement, so it still shows the earlier field value.
            if (GetCount(GetRows(dataTable)) > 0 && ToInt(GetFieldValue(GetRowAt(GetRows(dataTable), 0), ResolveStringResource(24794))) == 0)
            {
                ExecuteNonQuery(ConcatObjects(ResolveStringResource(24932), id));
            }
            this.json1 = (string)ToJson(dataTable);
            // Strips leading '[' and trailing ']' so a one-row result becomes a single object.
            // TrimStart and TrimEnd remove every repeated bracket at each end, and with several
            // rows the result is comma-separated objects without enclosing brackets.
            this.json1 = (string)TrimEndChars(TrimStartChars(this.json1, new char[1]
            {
                '['
            }), new char[1]
            {
                ']'
            });
            AppendText(this.output, ConcatThree(ResolveStringResource(2452), this.status, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2478), this.json1, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2496), this.resultMessage, ResolveStringResource(2514)));
            WriteResponse(GetResponse(context), this.output);
        }
        /// <summary>
        /// Returns the value of one field from the first row of the query as plain text inside the
        /// envelope.
        /// </summary>
        private void GetMessageCount(HttpContext context)
        {

            DataTable dataTable = (DataTable)GetTableAt(GetTables(ExecuteQuery(ResolveStringResource(25014))), 0);
            // A query that returns no rows makes GetRowAt throw IndexOutOfRangeException before
            // anything is written.
            this.json1 = GetFieldValue(GetRowAt(GetRows(dataTable), 0), ResolveStringResource(25126)).ToString();
            AppendText(this.output, ConcatThree(ResolveStringResource(2452), this.status, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2478), this.json1, ResolveStringResource(2472)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2496), this.resultMessage, ResolveStringResource(2514)));
            WriteResponse(GetResponse(context), this.output);
        }
        /// <summary>
        /// Deletes by the request id through a single four-byte Integer parameter and reports
        /// success when at least one row is affected.
        /// </summary>
        private void DeleteMessage(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int id = ParseInt(TrimText(GetRequestString(ResolveStringResource(1884))));
            StringBuilder sql = new StringBuilder();
            AppendText(sql, ResolveStringResource(25136));
            AppendText(sql, ResolveStringResource(3166));
            OleDbParameter[] parameters = new OleDbParameter[1]
            {
        new OleDbParameter((string)ResolveStringResource(3294), OleDbType.Integer, 4)
            };
            SetParameterValue(parameters[0], id);

            // A result of 0 (no matching id) takes the else branch, which sets status to 0.
            if (ExecuteNonQueryWithParams(sql.ToString(), parameters) > 0)
            {
                this.json1 = (string)IntToString(id);
                this.resultMessage = (string)ResolveStringResource(4030);
            }
            else
            {
                this.resultMessage = (string)ResolveStringResource(4044);
                this.status = 0;
            }
            AppendText(this.output, ConcatThree(ResolveStringResource(2452), this.status, ResolveStringResource(2472)));
            // The data segment is built from id directly, so it holds the requested id whether or
            // not a row was deleted.
            AppendText(this.output, ConcatThree(ResolveStringResource(4058), id, ResolveStringResource(4078)));
            AppendText(this.output, ConcatStrings(ResolveStringResource(2496), this.resultMessage, ResolveStringResource(2514)));
            WriteResponse(GetResponse(context), this.output);
        }

        /// <summary>
        /// Writes a plain-text reply instead of an envelope. Failed validation and a successful
        /// insert both return the initial reply; only an insert that affects no rows changes it.
        /// </summary>
        private void SubmitMessage(HttpContext context)
        {
            string name = (string)GetRequestString(ResolveStringResource(25184));
            string phone = (string)GetRequestString(ResolveStringResource(25198));
            string contact = (string)GetRequestString(ResolveStringResource(6292));
            string extra = (string)GetRequestString(ResolveStringResource(25214));
            string address = (string)GetRequestString(ResolveStringResource(25224));
            string content = (string)GetRequestString(ResolveStringResource(25240));
            string reply = (string)ResolveStringResource(18230);

            // IsNullOrEmpty is tested first, so the && short-circuit keeps ContainsText from
            // running on a null name or content. For example, a two-character name with nine
            // characters of content fails the last test, and nothing is inserted.
            if (!IsNullOrEmpty(name) && !IsNullOrEmpty(content)
                && !ContainsText(name, ResolveStringResource(25274))
                && !ContainsText(name, ResolveStringResource(25284))
                && !ContainsText(name, ResolveStringResource(25294))
                && !ContainsText(content, ResolveStringResource(25274))
                && !ContainsText(content, ResolveStringResource(25284))
                && !ContainsText(content, ResolveStringResource(25294))
                && GetLength(name) >= 2
                && GetLength(content) >= 10)
            {
                // The statement is assembled from four resource fragments in this order.
                System.Text.StringBuilder sql = new System.Text.StringBuilder();
                AppendText(sql, ResolveStringResource(25302));
                AppendText(sql, ResolveStringResource(25350));
                AppendText(sql, ResolveStringResource(3460));
                AppendText(sql, ResolveStringResource(25422));

                // OleDb binds parameters by position, not by name, so this array must follow the
                // order of the placeholders in the statement. The content parameter is LongVarChar
                // with no size, unlike the fixed-length VarChar fields.
                OleDbParameter[] parameters = new OleDbParameter[6]
                {
        new OleDbParameter((string)ResolveStringResource(25506), OleDbType.VarChar, 250),
        new OleDbParameter((string)ResolveStringResource(25520), OleDbType.VarChar, 50),
        new OleDbParameter((string)ResolveStringResource(16576), OleDbType.VarChar, 50),
        new OleDbParameter((string)ResolveStringResource(25536), OleDbType.VarChar, 50),
        new OleDbParameter((string)ResolveStringResource(3208), OleDbType.VarChar, 250),
        new OleDbParameter((string)ResolveStringResource(9514), OleDbType.LongVarChar)
                };
                // Values are assigned in the same order as the parameters declared above.
                SetParameterValue(parameters[0], name);
                SetParameterValue(parameters[1], phone);
                SetParameterValue(parameters[2], contact);
                SetParameterValue(parameters[3], extra);
                SetParameterValue(parameters[4], address);
                SetParameterValue(parameters[5], content);

                if (ExecuteNonQueryWithParams(sql.ToString(), parameters) > 0)
                {
                    // Runs only after a successful insert; if the settings query returns no rows,
                    // no SMS or email is sent and the reply is unchanged.
                    DataTable dataTable = (DataTable)GetTableAt(GetTables(ExecuteQuery(ResolveStringResource(12970))), 0);
                    if (GetCount(GetRows(dataTable)) > 0)
                    {
                        object row = GetRowAt(GetRows(dataTable), 0);
                        // ParseInt on the field's text throws FormatException for an empty or
                        // non-numeric value, which includes DBNull, whose text is empty.
                        int smsEnabled = ParseInt(GetFieldValue(row, ResolveStringResource(13654)).ToString());
                        string accessKeyId = GetFieldValue(row, ResolveStringResource(13678)).ToString();
                        string accessKeySecret = GetFieldValue(row, ResolveStringResource(13712)).ToString();
                        string smsPhoneNumbers = GetFieldValue(row, ResolveStringResource(13754)).ToString();
                        string signName = GetFieldValue(row, ResolveStringResource(13776)).ToString();
                        string templateCode = GetFieldValue(row, ResolveStringResource(13804)).ToString();
                        int mailEnabled = ParseInt(GetFieldValue(row, ResolveStringResource(13258)).ToString());
                        string strMailFrom = GetFieldValue(row, ResolveStringResource(13282)).ToString();
                        string strMailTo = GetFieldValue(row, ResolveStringResource(13308)).ToString();
                        string strMailAddress = GetFieldValue(row, ResolveStringResource(13328)).ToString();
                        string strMailPassword = GetFieldValue(row, ResolveStringResource(6522)).ToString();
                        string strMailComment = GetFieldValue(row, ResolveStringResource(6308)).ToString();

                        // The SMS goes to the configured numbers in smsPhoneNumbers; the
                        // submitter's phone only appears inside the template parameter.
                        if (smsEnabled == 1 && !IsNullOrEmpty(phone))
                        {
                            string product = (string)ResolveStringResource(25546);
                            string domain = (string)ResolveStringResource(25566);
                            // The same region value is used both for the profile and for
                            // registering the endpoint.
                            object profile = GetAcsProfile(ResolveStringResource(25612), accessKeyId, accessKeySecret);
                            AddEndpoint(ResolveStringResource(25612), ResolveStringResource(25612), product, domain);
                            IAcsClient client = new DefaultAcsClient((IClientProfile)profile);
                            SendSmsRequest request = new SendSmsRequest();
                            try
                            {
                                SetPhoneNumbers(request, smsPhoneNumbers);
                                SetSignName(request, signName);
                                SetTemplateCode(request, templateCode);
                                // JavaScriptStringEncode escapes quotes and backslashes so the
                                // phone can sit inside the JSON string that the surrounding
                                // resource pieces build.
                                SetTemplateParam(request, ConcatStrings(ResolveStringResource(25638), HttpUtility.JavaScriptStringEncode(phone), ResolveStringResource(2514)));
                                // Only ServerException is caught here; other exceptions from the
                                // SDK propagate out of the handler.
                                client.GetAcsResponse<SendSmsResponse>((AcsRequest<SendSmsResponse>)request);
                            }
                            catch (ServerException)
                            {
                            }
                        }

                        // Email is sent only when it is enabled and the sender, the recipient and
                        // the submitter's name are all non-empty.
                        if (mailEnabled == 1 && !IsNullOrEmpty(strMailFrom) && !IsNullOrEmpty(name) && !IsNullOrEmpty(strMailTo))
                        {
                            object strMailSubject = ConcatStrings(ResolveStringResource(25662), name, ResolveStringResource(25674));
                            // The ten pieces alternate between a label and a value and are joined
                            // with no separator; the last one is the current local time formatted
                            // with a resource pattern.
                            string[] strMailBody = new string[10];
                            strMailBody[0] = (string)ResolveStringResource(25686);
                            strMailBody[1] = name;
                            strMailBody[2] = (string)ResolveStringResource(25696);
                            strMailBody[3] = phone;
                            strMailBody[4] = (string)ResolveStringResource(25708);
                            strMailBody[5] = content;
                            strMailBody[6] = (string)ResolveStringResource(25720);
                            strMailBody[7] = contact;
                            strMailBody[8] = (string)ResolveStringResource(25740);
                            strMailBody[9] = GetNow().ToString((string)ResolveStringResource(25756));
                            // strMailTo is passed twice, as the third and the sixth argument.
                            SendMail(strMailFrom, 0, strMailTo, strMailAddress, strMailPassword, strMailTo, strMailComment, strMailSubject, ConcatArray(strMailBody));
                        }
                    }
                }
                else
                {
                    // This is the only place the reply changes: the insert affected no rows.
                    reply = (string)ResolveStringResource(1892);
                }
            }

            WriteText(GetResponse(context), reply);
        }


        /// <summary>
        /// Returning false makes ASP.NET create a new instance for each request, so status,
        /// resultMessage and output never carry over between requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Sets the per-request defaults (status 1, a default message, an empty buffer) and loads
        /// site through the bll configuration loader.
        /// </summary>
        public message()
        {
            InitializeHelper();
            this.status = 1;
            this.resultMessage = (string)ResolveStringResource(4274);
            this.output = new StringBuilder();
            this.site = (model.basic_order)LoadOrder(new bll.basic_order());
            InitializeInstance(this);
        }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is created or any static wrapper is
        /// called.
        /// </summary>
        static message()
        {
            InitializeStatics();
        }

        internal static object GetResponse(object a)
        {
            return ((HttpContext)a).Response;
        }

        /// <summary>
        /// All literal text in this class comes from ResourceHost.StringTable by integer key, and
        /// the same key is reused wherever the same piece appears.
        /// </summary>
        internal static object ResolveStringResource(int a)
        {
            return ResourceHost.StringTable.GetString(a);
        }

        internal static void SetContentType(object a, object b)
        {
            ((HttpResponse)a).ContentType = (string)b;
        }

        internal static object GetRequestString(object a)
        {
            return KRequest.GetString((string)a);
        }

        internal static object ExecuteQuery(object a)
        {
            return DBUtility.DbHelperSQL.Query((string)a);
        }

        internal static object GetTables(object a)
        {
            return ((DataSet)a).Tables;
        }

        internal static object GetTableAt(object a, int b)
        {
            return ((DataTableCollection)a)[b];
        }

        internal static object GetColumns(object a)
        {
            return ((DataTable)a).Columns;
        }

        /// <summary>
        /// Resolves a type token to a handle, which GetTypeFromHandle turns into the Type of the
        /// column added in ListMessages.
        /// </summary>
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return RuntimeTypeResolver.TypeHandleResolver.Resolve(token);
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle a)
        {
            return Type.GetTypeFromHandle(a);
        }

        internal static object AddColumn(object a, object b, Type c)
        {
            return ((DataColumnCollection)a).Add((string)b, c);
        }

        internal static object GetRows(object a)
        {
            return ((DataTable)a).Rows;
        }

        internal static object GetRowAt(object a, int b)
        {
            return ((DataRowCollection)a)[b];
        }

        internal static object GetFieldValue(object a, object b)
        {
            return ((DataRow)a)[(string)b];
        }

        internal static int ToInt(object a)
        {
            return Convert.ToInt32(a);
        }

        internal static void SetFieldValue(object a, object b, object c)
        {
            ((DataRow)a)[(string)b] = c;
        }

        internal static int GetCount(object a)
        {
            // DataRowCollection derives from InternalDataCollectionBase, so the row counts in this
            // class go through this cast.
            return ((InternalDataCollectionBase)a).Count;
        }

        internal static object ToJson(object a)
        {
            return JsonHelper.DataTableToJSON((DataTable)a);
        }

        /// <summary>
        /// Uses the object overload of string.Concat, so the int status or id is converted with
        /// ToString and a null argument becomes empty.
        /// </summary>
        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat(a, b, c);
        }

        internal static object AppendText(object a, object b)
        {
            return ((StringBuilder)a).Append((string)b);
        }

        /// <summary>
        /// Casts every argument to string, so a non-string argument throws InvalidCastException,
        /// while a null one becomes empty.
        /// </summary>
        internal static object ConcatStrings(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        internal static void WriteResponse(object a, object b)
        {
            ((HttpResponse)a).Write(b);
        }

        internal static object TrimText(object a)
        {
            return ((string)a).Trim();
        }

        internal static int ParseInt(object a)
        {
            // Convert.ToInt32(string) returns 0 for null, throws FormatException for non-numeric
            // text and OverflowException beyond the Int32 range.
            return Convert.ToInt32((string)a);
        }

        internal static object ConcatObjects(object a, object b)
        {
            return string.Concat(a, b);
        }

        internal static int ExecuteNonQuery(object a)
        {
            return DBUtility.DbHelperSQL.ExecuteSql((string)a);
        }

        internal static object TrimStartChars(object a, object b)
        {
            // TrimStart removes every leading occurrence of the given characters, not just the
            // first.
            return ((string)a).TrimStart((char[])b);
        }

        internal static object TrimEndChars(object a, object b)
        {
            return ((string)a).TrimEnd((char[])b);
        }

        internal static void SetParameterValue(object a, object b)
        {
            ((System.Data.Common.DbParameter)a).Value = b;
        }

        internal static int ExecuteNonQueryWithParams(object a, object b)
        {
            // Returns the affected-row count, which DeleteMessage and SubmitMessage test against
            // 0.
            return DBUtility.DbHelperSQL.ExecuteSql((string)a, (OleDbParameter[])b);
        }

        internal static object IntToString(int a)
        {
            return Convert.ToString(a);
        }

        internal static bool IsNullOrEmpty(object a)
        {
            // A null or empty value returns true; a non-string value throws InvalidCastException.
            return string.IsNullOrEmpty((string)a);
        }

        internal static bool ContainsText(object a, object b)
        {
            return ((string)a).Contains((string)b);
        }

        internal static int GetLength(object a)
        {
            return ((string)a).Length;
        }

        internal static object GetAcsProfile(object a, object b, object c)
        {
            return DefaultProfile.GetProfile((string)a, (string)b, (string)c);
        }

        internal static void AddEndpoint(object a, object b, object c, object d)
        {
            DefaultProfile.AddEndpoint((string)a, (string)b, (string)c, (string)d);
        }

        internal static void SetPhoneNumbers(object a, object b)
        {
            ((SendSmsRequest)a).PhoneNumbers = (string)b;
        }

        internal static void SetSignName(object a, object b)
        {
            ((SendSmsRequest)a).SignName = (string)b;
        }

        internal static void SetTemplateCode(object a, object b)
        {
            ((SendSmsRequest)a).TemplateCode = (string)b;
        }

        internal static void SetTemplateParam(object a, object b)
        {
            ((SendSmsRequest)a).TemplateParam = (string)b;
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static object ConcatArray(object a)
        {
            return string.Concat((string[])a);
        }

        /// <summary>
        /// Passes all nine arguments to KMail.sendMail unchanged, in the same order.
        /// </summary>
        internal static void SendMail(object a, int b, object c, object d, object e, object i, object k, object m, object n)
        {
            KMail.sendMail((string)a, b, (string)c, (string)d, (string)e, (string)i, (string)k, (string)m, (string)n);
        }

        /// <summary>
        /// Writes a plain string without the envelope; only SubmitMessage uses it.
        /// </summary>
        internal static void WriteText(object a, object b)
        {
            ((HttpResponse)a).Write((string)b);
        }

        internal static void InitializeHelper()
        {
            Bootstrap.Initializer.Run();
        }

        internal static object LoadOrder(object a)
        {
            return ((bll.basic_order)a).loadConfig();
        }

        internal static void InitializeStatics()
        {
            Bootstrapper.StaticInitializer.Run();
        }
    }
}
