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

        public string json1;
        int status;
        string resultMessage;
        StringBuilder output;
        public model.basic_order site;
        public void ProcessRequest(HttpContext context)
        {
            api.message.SetContentType(api.message.GetResponse(context), api.message.ResolveStringResource(24618));
            string Action = (string)api.message.GetRequestString(api.message.ResolveStringResource(2012));
            if ((string)Action == (string)api.message.ResolveStringResource(2126))
            {
                this.SubmitMessage(context);
            }
            else
            {
                if ((string)Action == (string)api.message.ResolveStringResource(2068))
                {
                    this.ListMessages(context);
                }
                else
                {
                    if ((string)Action == (string)api.message.ResolveStringResource(12908))
                    {
                        this.ReadMessage(context);
                    }
                    else
                    {
                        if ((string)Action == (string)api.message.ResolveStringResource(2196))
                            this.DeleteMessage(context);
                        else if ((string)Action == (string)api.message.ResolveStringResource(24642))
                            this.GetMessageCount(context);
                    }
                }
            }
        }
        private void ListMessages(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }

            DataTable dataTable = (DataTable)api.message.GetTableAt((object)api.message.GetTables((object)api.message.ExecuteQuery((object)api.message.ResolveStringResource(24662))), 0);
            api.message.AddColumn(api.message.GetColumns((object)dataTable), api.message.ResolveStringResource(24768), api.message.GetTypeFromHandle(api.message.GetTypeHandle(16777225)));
            for (int i = 0; i < api.message.GetCount(api.message.GetRows((object)dataTable)); ++i)
            {
                string dataType = (string)api.message.ResolveStringResource(24784);
                if (api.message.ToInt(api.message.GetFieldValue(api.message.GetRowAt(api.message.GetRows((object)dataTable), i), api.message.ResolveStringResource(24794))) == 0)
                    dataType = (string)api.message.ResolveStringResource(24806);
                api.message.SetFieldValue(api.message.GetRowAt(api.message.GetRows((object)dataTable), i), api.message.ResolveStringResource(24768), dataType);
            }
            this.json1 = (string)api.message.ToJson((object)dataTable);
            api.message.AppendText((object)this.output, api.message.ConcatThree(api.message.ResolveStringResource(2452), (object)this.status, api.message.ResolveStringResource(2472)));
            api.message.AppendText((object)this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2478), (object)this.json1, api.message.ResolveStringResource(2472)));
            api.message.AppendText((object)this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2496), (object)this.resultMessage, api.message.ResolveStringResource(2514)));
            api.message.WriteResponse(api.message.GetResponse(context), (object)this.output);
        }
        private void ReadMessage(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int num = api.message.ParseInt(api.message.TrimText(api.message.GetRequestString(api.message.ResolveStringResource(1884))));
            DataTable dataTable = (DataTable)api.message.GetTableAt(api.message.GetTables(api.message.ExecuteQuery(api.message.ConcatObjects((object)api.message.ResolveStringResource(24862), (object)num))), 0);
            if (api.message.GetCount(api.message.GetRows((object)dataTable)) > 0 && api.message.ToInt(api.message.GetFieldValue(api.message.GetRowAt(api.message.GetRows((object)dataTable), 0), api.message.ResolveStringResource(24794))) == 0)
            {
                api.message.ExecuteNonQuery(api.message.ConcatObjects((object)api.message.ResolveStringResource(24932), (object)num));
            }
            this.json1 = (string)api.message.ToJson((object)dataTable);
            this.json1 = (string)api.message.TrimEndChars(api.message.TrimStartChars((object)this.json1, new char[1]
            {
                '['
            }), new char[1]
            {
                ']'
            });
            api.message.AppendText(this.output, api.message.ConcatThree(api.message.ResolveStringResource(2452), (object)this.status, api.message.ResolveStringResource(2472)));
            api.message.AppendText(this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2478), (object)this.json1, api.message.ResolveStringResource(2472)));
            api.message.AppendText(this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2496), (object)this.resultMessage, api.message.ResolveStringResource(2514)));
            api.message.WriteResponse(api.message.GetResponse(context), (object)this.output);
        }
        private void GetMessageCount(HttpContext context)
        {

            DataTable dataTable = (DataTable)api.message.GetTableAt(api.message.GetTables(api.message.ExecuteQuery(api.message.ResolveStringResource(25014))), 0);
            this.json1 = api.message.GetFieldValue(api.message.GetRowAt(api.message.GetRows((object)dataTable), 0), api.message.ResolveStringResource(25126)).ToString();
            api.message.AppendText(this.output, api.message.ConcatThree(api.message.ResolveStringResource(2452), (object)this.status, api.message.ResolveStringResource(2472)));
            api.message.AppendText(this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2478), (object)this.json1, api.message.ResolveStringResource(2472)));
            api.message.AppendText(this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2496), (object)this.resultMessage, api.message.ResolveStringResource(2514)));
            api.message.WriteResponse(api.message.GetResponse(context), (object)this.output);
        }
        private void DeleteMessage(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            int iD = api.message.ParseInt(api.message.TrimText(api.message.GetRequestString(api.message.ResolveStringResource(1884))));
            StringBuilder stringBuilder = new StringBuilder();
            api.message.AppendText((object)stringBuilder, api.message.ResolveStringResource(25136));
            api.message.AppendText((object)stringBuilder, api.message.ResolveStringResource(3166));
            OleDbParameter[] oleDbParameterArray = new OleDbParameter[1]
            {
        new OleDbParameter((string) api.message.ResolveStringResource(3294), OleDbType.Integer, 4)
            };
            api.message.SetParameterValue((object)oleDbParameterArray[0], (object)iD);

            if ((int)api.message.ExecuteNonQueryWithParams((object)stringBuilder.ToString(), oleDbParameterArray) > 0)
            {
                this.json1 = (string)api.message.IntToString(iD);
                this.resultMessage = (string)api.message.ResolveStringResource(4030);
            }
            else
            {
                this.resultMessage = (string)api.message.ResolveStringResource(4044);
                this.status = 0;
            }
            api.message.AppendText(this.output, api.message.ConcatThree(api.message.ResolveStringResource(2452), (object)this.status, api.message.ResolveStringResource(2472)));
            api.message.AppendText(this.output, api.message.ConcatThree(api.message.ResolveStringResource(4058), (object)iD, api.message.ResolveStringResource(4078)));
            api.message.AppendText(this.output, api.message.ConcatStrings(api.message.ResolveStringResource(2496), (object)this.resultMessage, api.message.ResolveStringResource(2514)));
            api.message.WriteResponse(api.message.GetResponse(context), (object)this.output);
        }

        private void SubmitMessage(HttpContext context)
        {
            string name = (string)api.message.GetRequestString(api.message.ResolveStringResource(25184));
            string phone = (string)api.message.GetRequestString(api.message.ResolveStringResource(25198));
            string contact = (string)api.message.GetRequestString(api.message.ResolveStringResource(6292));
            string extra = (string)api.message.GetRequestString(api.message.ResolveStringResource(25214));
            string address = (string)api.message.GetRequestString(api.message.ResolveStringResource(25224));
            string content = (string)api.message.GetRequestString(api.message.ResolveStringResource(25240));
            string text = (string)api.message.ResolveStringResource(18230);

            if (!api.message.IsNullOrEmpty(name) && !api.message.IsNullOrEmpty(content)
                && !api.message.ContainsText(name, api.message.ResolveStringResource(25274))
                && !api.message.ContainsText(name, api.message.ResolveStringResource(25284))
                && !api.message.ContainsText(name, api.message.ResolveStringResource(25294))
                && !api.message.ContainsText(content, api.message.ResolveStringResource(25274))
                && !api.message.ContainsText(content, api.message.ResolveStringResource(25284))
                && !api.message.ContainsText(content, api.message.ResolveStringResource(25294))
                && api.message.GetLength(name) >= 2
                && api.message.GetLength(content) >= 10)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                api.message.AppendText(stringBuilder, api.message.ResolveStringResource(25302));
                api.message.AppendText(stringBuilder, api.message.ResolveStringResource(25350));
                api.message.AppendText(stringBuilder, api.message.ResolveStringResource(3460));
                api.message.AppendText(stringBuilder, api.message.ResolveStringResource(25422));

                OleDbParameter[] oleDbParameterArray = new OleDbParameter[6]
                {
        new OleDbParameter((string)api.message.ResolveStringResource(25506), OleDbType.VarChar, 250),
        new OleDbParameter((string)api.message.ResolveStringResource(25520), OleDbType.VarChar, 50),
        new OleDbParameter((string)api.message.ResolveStringResource(16576), OleDbType.VarChar, 50),
        new OleDbParameter((string)api.message.ResolveStringResource(25536), OleDbType.VarChar, 50),
        new OleDbParameter((string)api.message.ResolveStringResource(3208), OleDbType.VarChar, 250),
        new OleDbParameter((string)api.message.ResolveStringResource(9514), OleDbType.LongVarChar)
                };
                api.message.SetParameterValue(oleDbParameterArray[0], (object)name);
                api.message.SetParameterValue(oleDbParameterArray[1], (object)phone);
                api.message.SetParameterValue(oleDbParameterArray[2], (object)contact);
                api.message.SetParameterValue(oleDbParameterArray[3], (object)extra);
                api.message.SetParameterValue(oleDbParameterArray[4], (object)address);
                api.message.SetParameterValue(oleDbParameterArray[5], (object)content);

                if ((int)api.message.ExecuteNonQueryWithParams((object)stringBuilder.ToString(), oleDbParameterArray) > 0)
                {
                    DataTable dataTable = (DataTable)api.message.GetTableAt(api.message.GetTables(api.message.ExecuteQuery(api.message.ResolveStringResource(12970))), 0);
                    if (api.message.GetCount(api.message.GetRows((object)dataTable)) > 0)
                    {
                        object row = api.message.GetRowAt(api.message.GetRows((object)dataTable), 0);
                        int smsEnabled = api.message.ParseInt(api.message.GetFieldValue(row, api.message.ResolveStringResource(13654)).ToString());
                        string accessKeyId = api.message.GetFieldValue(row, api.message.ResolveStringResource(13678)).ToString();
                        string accessKeySecret = api.message.GetFieldValue(row, api.message.ResolveStringResource(13712)).ToString();
                        string smsPhoneNumbers = api.message.GetFieldValue(row, api.message.ResolveStringResource(13754)).ToString();
                        string signName = api.message.GetFieldValue(row, api.message.ResolveStringResource(13776)).ToString();
                        string templateCode = api.message.GetFieldValue(row, api.message.ResolveStringResource(13804)).ToString();
                        int mailEnabled = api.message.ParseInt(api.message.GetFieldValue(row, api.message.ResolveStringResource(13258)).ToString());
                        string strMailFrom = api.message.GetFieldValue(row, api.message.ResolveStringResource(13282)).ToString();
                        string strMailTo = api.message.GetFieldValue(row, api.message.ResolveStringResource(13308)).ToString();
                        string strMailAddress = api.message.GetFieldValue(row, api.message.ResolveStringResource(13328)).ToString();
                        string strMailPassword = api.message.GetFieldValue(row, api.message.ResolveStringResource(6522)).ToString();
                        string strMailComment = api.message.GetFieldValue(row, api.message.ResolveStringResource(6308)).ToString();

                        if (smsEnabled == 1 && !api.message.IsNullOrEmpty(phone))
                        {
                            string product = (string)api.message.ResolveStringResource(25546);
                            string domain = (string)api.message.ResolveStringResource(25566);
                            object profile = api.message.GetAcsProfile(api.message.ResolveStringResource(25612), accessKeyId, accessKeySecret);
                            api.message.AddEndpoint(api.message.ResolveStringResource(25612), api.message.ResolveStringResource(25612), product, domain);
                            IAcsClient client = new DefaultAcsClient((IClientProfile)profile);
                            SendSmsRequest request = new SendSmsRequest();
                            try
                            {
                                api.message.SetPhoneNumbers(request, smsPhoneNumbers);
                                api.message.SetSignName(request, signName);
                                api.message.SetTemplateCode(request, templateCode);
                                api.message.SetTemplateParam(request, api.message.ConcatStrings(api.message.ResolveStringResource(25638), HttpUtility.JavaScriptStringEncode(phone), api.message.ResolveStringResource(2514)));
                                client.GetAcsResponse<SendSmsResponse>((AcsRequest<SendSmsResponse>)request);
                            }
                            catch (ServerException)
                            {
                            }
                        }

                        if (mailEnabled == 1 && !api.message.IsNullOrEmpty(strMailFrom) && !api.message.IsNullOrEmpty(name) && !api.message.IsNullOrEmpty(strMailTo))
                        {
                            object strMailSubject = api.message.ConcatStrings(api.message.ResolveStringResource(25662), name, api.message.ResolveStringResource(25674));
                            string[] strMailBody = new string[10];
                            strMailBody[0] = (string)api.message.ResolveStringResource(25686);
                            strMailBody[1] = name;
                            strMailBody[2] = (string)api.message.ResolveStringResource(25696);
                            strMailBody[3] = phone;
                            strMailBody[4] = (string)api.message.ResolveStringResource(25708);
                            strMailBody[5] = content;
                            strMailBody[6] = (string)api.message.ResolveStringResource(25720);
                            strMailBody[7] = contact;
                            strMailBody[8] = (string)api.message.ResolveStringResource(25740);
                            strMailBody[9] = api.message.GetNow().ToString((string)api.message.ResolveStringResource(25756));
                            api.message.SendMail(strMailFrom, 0, strMailTo, strMailAddress, strMailPassword, strMailTo, strMailComment, strMailSubject, api.message.ConcatArray(strMailBody));
                        }
                    }
                }
                else
                {
                    text = (string)api.message.ResolveStringResource(1892);
                }
            }

            api.message.WriteText((object)api.message.GetResponse(context), (object)text);
        }


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        public message()
        {
            api.message.InitializeHelper();
            this.status = 1;
            this.resultMessage = (string)api.message.ResolveStringResource(4274);
            this.output = new StringBuilder();
            this.site = (model.basic_order)api.message.LoadOrder((object)new bll.basic_order());
            IAblD9MEiptjPwKBJqi(this);
        }

        static message()
        {
            api.message.InitializeStatics();
        }

        internal static object GetResponse(object a)
        {
            return ((HttpContext)a).Response;
        }

        internal static object ResolveStringResource(int a)
        {
            return ResourceHost.StringTable.ol99ukmDA(a);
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

        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return RuntimeTypeResolver.TypeHandleResolver.z8XHAa0uEv9Uf(token);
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
            return ((InternalDataCollectionBase)a).Count;
        }

        internal static object ToJson(object a)
        {
            return JsonHelper.DataTableToJSON((DataTable)a);
        }

        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat(a, b, c);
        }

        internal static object AppendText(object a, object b)
        {
            return ((StringBuilder)a).Append((string)b);
        }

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
            return DBUtility.DbHelperSQL.ExecuteSql((string)a, (OleDbParameter[])b);
        }

        internal static object IntToString(int a)
        {
            return Convert.ToString(a);
        }

        internal static bool IsNullOrEmpty(object a)
        {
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

        internal static void SendMail(object a, int b, object c, object d, object e, object i, object k, object m, object n)
        {
            KMail.sendMail((string)a, b, (string)c, (string)d, (string)e, (string)i, (string)k, (string)m, (string)n);
        }

        internal static void WriteText(object a, object b)
        {
            ((HttpResponse)a).Write((string)b);
        }

        internal static void InitializeHelper()
        {
            Bootstrap.Initializer.tucHAajzsJlU5();
        }

        internal static object LoadOrder(object a)
        {
            return ((bll.basic_order)a).loadConfig();
        }

        internal static void InitializeStatics()
        {
            Bootstrapper.StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
