/*
 * Serves a JSON endpoint for a category tree. ProcessRequest reads the action request value and
 * calls one handler, which queries v_category or jalvator_category through DbHelperSQL and writes
 * a single reply. Read actions turn rows into kcategory nodes and nest them up to three levels
 * with BuildTree. The form-style actions then splice the serialized trees and model lists into a
 * flat category JSON object by string insertion. Write actions first check the login cookie, then
 * insert, update, recursively delete or reorder rows. Every reply is built from the instance
 * fields done, msg and sb, which only hold per-request state because IsReusable is false.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Text;
using DBUtility;
using System.Web.SessionState;
 


namespace syveNex.api
{
    /// <summary>
    /// One instance handles one request, so the fields below carry that request's reply state from
    /// the handler to the write.
    /// </summary>
    public class category : IHttpHandler 
    {
        public int order_id;
        /// <summary>
        /// Holds the data part of the reply between building it and writing it; each handler
        /// assigns it before its single write.
        /// </summary>
        public string json1;
        /// <summary>
        /// Reply text buffer; each path appends one complete JSON object to it and writes it once.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Reply status flag: it stays 0 unless a handler reaches its success path and sets it to
        /// 1.
        /// </summary>
        private int done = 0;
        /// <summary>
        /// Default message for the reply; failure paths and the add and edit handlers overwrite it
        /// before writing, and the other paths send it unchanged.
        /// </summary>
        private string msg = "操作成功";
        public string order_company;
        public string userName;
        public void ProcessRequest(HttpContext context)
        {
            // A missing or unknown action matches no case and falls to default, so nothing is
            // written and the response body stays empty.
            string action = Common.KRequest.GetString("action");
            userName = Common.Utils.GetCookie("user_name", "jalvator");
            switch (action)
            {
                 
                case "getcategory":
                    getcategory(context);
                    break;
                case "getonecategory":
                    getonecategory(context);
                    break;
                case "getaddcategory":
                    getaddcategory(context);
                    break;
                case "getmodelcategory":
                    getmodelcategory(context);
                    break;
                case "addcategory":
                    addcategory(context);
                    break;
                case "editcategory":
                    editcategory(context);
                    break;
                case "delcategory":
                    delcategory(context);
                    break;
                case "listorder":
                    setlistorder(context);
                    break;


                default:
                    break;
            }
        }
        /// <summary>
        /// 返回JSON
        /// </summary>
        private void back(HttpContext context, string data)
        {
            // The data text is inserted as it is, so callers must pass ready JSON: an array, an
            // object, a number string or the literal null. For example, done=1 and data "5" give
            // {"done":1,"data":5,"msg":"..."}.
            sb.Append("{\"done\":" + done + ",");
            sb.Append("\"data\":" + data + ",");
            sb.Append("\"msg\":\"" + msg + "\"}");
            context.Response.Write(sb.ToString());
        }

        private category.kcategory ReadCategory(DataRow row)
        {
            // Copies only the four fields the tree needs; Convert.ToInt32 throws on DBNull, so
            // catid, modelid and listorder must be filled in every row passed here.
            category.kcategory _category = new category.kcategory();
            _category.id = Convert.ToInt32(row["catid"]);
            _category.catname = row["catname"].ToString();
            _category.modelid = Convert.ToInt32(row["modelid"]);
            _category.listorder = Convert.ToInt32(row["listorder"]);
            return _category;
        }

        private category.kcategory ReadLinkCategory(DataRow row)
        {
            // Builds on ReadCategory, so the row must also have url, model_name and typeid
            // columns, as the v_category rows used by getcategory do.
            category.kcategory _category = ReadCategory(row);
            _category.url = row["url"].ToString();
            _category.model_name = row["model_name"].ToString();
            // typeid 2 and 3 replace the model name with fixed labels; any other typeid keeps
            // model_name from the row.
            int typeid = Convert.ToInt32(row["typeid"].ToString());
            if (typeid == 2)
            {
                _category.model_name = "单页";
            }
            if (typeid == 3)
            {
                _category.model_name = "链接";
            }
            return _category;
        }

        /// <summary>
        /// Nests at most three levels: roots have parentid=0, then their children, then
        /// grandchildren. Rows deeper than that, or rows whose parent chain does not reach a root
        /// inside dt, are left out of the result. withLink picks ReadLinkCategory over ReadCategory
        /// on every level.
        /// </summary>
        private List<category.kcategory> BuildTree(DataTable dt, bool withLink)
        {
            List<category.kcategory> list = new List<category.kcategory>();
            foreach (DataRow row in dt.Select("parentid=0"))
            {
                category.kcategory _category = withLink ? ReadLinkCategory(row) : ReadCategory(row);
                // Top and second level nodes get an empty list, so they serialize as "list":[];
                // third-level nodes never get one and serialize "list":null.
                _category.list = new List<category.kcategory>();
                // The filter text is built from the row's own catid, so a root with catid 5
                // selects rows matching parentid=5.
                foreach (DataRow childRow in dt.Select("parentid=" + row["catid"]))
                {
                    category.kcategory _child = withLink ? ReadLinkCategory(childRow) : ReadCategory(childRow);
                    _child.list = new List<category.kcategory>();
                    foreach (DataRow grandChildRow in dt.Select("parentid=" + childRow["catid"]))
                    {
                        _child.list.Add(withLink ? ReadLinkCategory(grandChildRow) : ReadCategory(grandChildRow));
                    }
                    _category.list.Add(_child);
                }
                list.Add(_category);
            }
            return list;
        }

        /// <summary>
        /// Produces one JSON object with every column of dt but default values, used as the
        /// starting record for a new category form.
        /// </summary>
        private string BlankCategory(DataTable dt)
        {
            // Clone copies the columns but no rows, so the blank row is the only row.
            DataTable blank = dt.Clone();
            // An empty value array leaves every column at its column default, which is DBNull
            // unless the column defines one.
            blank.Rows.Add(new object[0]);
            // Only these five columns get form defaults: not hidden, listorder 99, typeid 0,
            // modelid 1 and isWap 0; all others stay at the column default.
            blank.Rows[0]["ishide"] = 0;
            blank.Rows[0]["listorder"] = 99;
            blank.Rows[0]["typeid"] = 0;
            blank.Rows[0]["modelid"] = 1;
            blank.Rows[0]["isWap"] = 0;
            string json = Common.JsonHelper.DataTableToJSON(blank);
            // DataTableToJSON yields an array; trimming the leading '[' and trailing ']' leaves
            // the single object, e.g. [{"catid":null,...}] becomes {"catid":null,...}.
            return json.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
        }

        private void getcategory(HttpContext context) {
            DataTable dt = DbHelperSQL.Query("select * from v_category order by listorder desc").Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int catid = Convert.ToInt32(dt.Rows[i]["catid"].ToString());
                string url = dt.Rows[i]["url"].ToString();
                // Only the in-memory table is changed, nothing is saved. For example, catid 7 with
                // an empty url gets "/7/", and url "news" becomes "/news/".
                if (string.IsNullOrEmpty(url))
                {
                    dt.Rows[i]["url"] = "/" + catid + "/";
                }
                else
                {
                    dt.Rows[i]["url"] = "/" + url + "/";
                }
            }
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // withLink is true here only, so this is the one action whose nodes carry url and
            // model_name filled in.
            List<category.kcategory> list = BuildTree(dt, true);
            done = 1;
            string data = serializer.Serialize(list);
            back(context, data);
        }

        private void getonecategory(HttpContext context)
        {
            // StrToInt is given 0 as the fallback for a missing or non-numeric catid.
            int id = Common.Utils.StrToInt(Common.KRequest.GetString("catid").Trim(), 0);
            DataTable dt = DbHelperSQL.Query("select * from v_category order by listorder desc").Tables[0];
            string models = Common.JsonHelper.DataTableToJSON(DbHelperSQL.Query("select * from jalvator_model").Tables[0]);
            // DataRowToTable returns null when no row matches, and that null is how an unknown
            // catid is detected.
            DataTable one = DataRowToTable(dt.Select("catid=" + id));
            if (one == null)
            {
                msg = "操作失败";
                back(context, "null");
                return;
            }
            json1 = Common.JsonHelper.DataTableToJSON(one);
            json1 = json1.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<category.kcategory> list = BuildTree(dt, false);
            string tree = serializer.Serialize(list);
            // IndexOf must find both keys, or Insert gets -1 and throws. Example:
            // {"catid":3,"catname":"A"} becomes
            // {"category":[...],"catid":3,"model":[...],"catname":"A"}; model is inserted first
            // because the later insert shifts only text after its own position.
            json1 = json1.Insert(json1.IndexOf("\"catname\""), "\"model\":" + models + ",");
            json1 = json1.Insert(json1.IndexOf("\"catid\""), "\"category\":" + tree + ",");
            done = 1;
            back(context, json1);
        }

        private void getaddcategory(HttpContext context)
        {
            // Unlike the other reads, rows are ordered by parentid first and then by listorder.
            DataTable dt = DbHelperSQL.Query("select * from v_category order by parentid,listorder desc").Tables[0];
            string models = Common.JsonHelper.DataTableToJSON(DbHelperSQL.Query("select * from jalvator_model").Tables[0]);
            // Starts from the blank record, then splices in the model list and category tree the
            // same way getonecategory does.
            json1 = BlankCategory(dt);
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<category.kcategory> list = BuildTree(dt, false);
            string tree = serializer.Serialize(list);
            json1 = json1.Insert(json1.IndexOf("\"catname\""), "\"model\":" + models + ",");
            json1 = json1.Insert(json1.IndexOf("\"catid\""), "\"category\":" + tree + ",");
            done = 1;
            back(context, json1);
        }

        private void getmodelcategory(HttpContext context)
        {
            // This action reads its category from the id value, not from catid like the other
            // handlers.
            int id = Common.Utils.StrToInt(Common.KRequest.GetString("id").Trim(), 0);
            // Only visible rows are loaded, so hidden categories are missing both from the lookup
            // and from the tree.
            DataTable dt = DbHelperSQL.Query("select * from v_category where ishide=0 order by listorder desc").Tables[0];
            DataRow[] rows = dt.Select("catid=" + id);
            // A hidden or missing category has no row here.
            if (rows.Length == 0)
            {
                msg = "操作失败";
                back(context, "null");
                return;
            }
            // The requested row's model decides the tree: for id 4 with modelid 2, every visible
            // row whose modelid is 2 is kept.
            int modelid = Convert.ToInt32(rows[0]["modelid"]);
            // This is never null here, because the requested row itself matches its own modelid. A
            // kept row whose parent has another model has no path from parentid=0, so BuildTree
            // leaves it out.
            DataTable modelTable = DataRowToTable(dt.Select("modelid=" + modelid));
            // The blank record takes the full schema of dt; unlike getaddcategory, no model list
            // is spliced in.
            json1 = BlankCategory(dt);
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            List<category.kcategory> list = BuildTree(modelTable, false);
            string tree = serializer.Serialize(list);
            json1 = json1.Insert(json1.IndexOf("\"catid\""), "\"category\":" + tree + ",");
            done = 1;
            back(context, json1);
        }




         
        private void addcategory(HttpContext context)
        {
            // A failed login check returns before anything is written, so the response body is
            // empty.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            #region 变量  
            string catname = "";
            string catdir = "";
            int listorder = 0;
            int typeid = 0;
            int modelid = 0;
            int ishide = 0;
            string description = "";
            string image = "";
            int child = 0;
            int isSave = 0;
            int setting = 0;
            int categorydir = 0;
            int isWap = 0;
            string module = "";
            string url_m = "";
            string title = "";
            string keywords = "";
            string seodescription = "";
            string template_list = "";
            string template_show = "";
            string template_category = "";
            int parentid = 0;

            #endregion
             
            catname = Common.KRequest.GetFormString("catname").Trim();
            catdir = Common.KRequest.GetFormString("catdir").Trim();
            listorder = Common.KRequest.GetFormInt("listorder");
            typeid = Common.KRequest.GetFormInt("typeid");
            modelid = Common.KRequest.GetFormInt("modelid");
            ishide = Common.KRequest.GetFormInt("ishide");
            description = Common.KRequest.GetFormString("description");
            image = Common.KRequest.GetFormString("image");
            child = Common.KRequest.GetFormInt("child");
            isSave = Common.KRequest.GetFormInt("isSave");
            setting = Common.KRequest.GetFormInt("setting");
            categorydir = Common.KRequest.GetFormInt("categorydir");
            isWap = Common.KRequest.GetFormInt("isWap");
            module = Common.KRequest.GetFormString("module");
            url_m = Common.KRequest.GetFormString("url_m");
            title = Common.KRequest.GetFormString("title");
            keywords = Common.KRequest.GetFormString("keywords");
            seodescription = Common.KRequest.GetFormString("seodescription");
            template_list = Common.KRequest.GetFormString("template_list").Trim();
            template_show = Common.KRequest.GetFormString("template_show").Trim();
            template_category = Common.KRequest.GetFormString("template_category").Trim();
            // The parent comes from the catid request value rather than the form, so the new row
            // becomes a child of that catid.
            parentid = Common.Utils.StrToInt(Common.KRequest.GetString("catid").Trim(), 0);
            // Only typeid 1 keeps a model; every other type is stored with modelid 0.
            if (typeid != 1)
            {
                modelid = 0;
            }
            StringBuilder strSql = new StringBuilder();
            
            //添加目录
            strSql.Append("insert into jalvator_category (catname,catdir,listorder,typeid,description,image,child,isSave,setting,categorydir,isWap,module,url_m,title,keywords,seodescription,template_list,template_show,template_category,modelid,ishide,parentid) values (@catname,@catdir,@listorder,@typeid,@description,@image,@child,@isSave,@setting,@categorydir,@isWap,@module,@url_m,@title,@keywords,@seodescription,@template_list,@template_show,@template_category,@modelid,@ishide,@parentid)");
         
             
            // OleDb binds parameters by position, not by name, so this array must list them in the
            // same order as the placeholders in the SQL text.
            OleDbParameter[] parameters = {					
					new OleDbParameter("@catname", OleDbType.VarChar,50),
					new OleDbParameter("@catdir", OleDbType.VarChar,150),
					new OleDbParameter("@listorder", OleDbType.Integer,4),
					new OleDbParameter("@typeid", OleDbType.Integer,4),
					new OleDbParameter("@description", OleDbType.LongVarChar), 
					new OleDbParameter("@image", OleDbType.VarChar,255),
					new OleDbParameter("@child", OleDbType.Integer,4),
					new OleDbParameter("@isSave", OleDbType.Integer,4),
					new OleDbParameter("@setting", OleDbType.Integer,4),
					new OleDbParameter("@categorydir", OleDbType.Integer,4),
					new OleDbParameter("@isWap", OleDbType.Integer,4),
                    new OleDbParameter("@module", OleDbType.VarChar,150),
                    new OleDbParameter("@url_m", OleDbType.VarChar,150),
                    new OleDbParameter("@title", OleDbType.VarChar,255),
                    new OleDbParameter("@keywords", OleDbType.VarChar,255),
                    new OleDbParameter("@seodescription", OleDbType.VarChar,255),
                    new OleDbParameter("@template_list", OleDbType.VarChar,150),
                    new OleDbParameter("@template_show", OleDbType.VarChar,150),
                    new OleDbParameter("@template_category", OleDbType.VarChar,150),
                    new OleDbParameter("@modelid", OleDbType.Integer,4),
                    new OleDbParameter("@ishide", OleDbType.Integer,4),
                    new OleDbParameter("@parentid", OleDbType.Integer,4)
			};
            // Each index matches the position in the array above, e.g. index 21 is @parentid.
            parameters[0].Value = catname;
            parameters[1].Value = catdir;
            parameters[2].Value = listorder;
            parameters[3].Value = typeid;
            parameters[4].Value = description;
            parameters[5].Value = image;
            parameters[6].Value = child;
            parameters[7].Value = isSave;
            parameters[8].Value = setting;
            parameters[9].Value = categorydir;
            parameters[10].Value = isWap;
            parameters[11].Value = module;
            parameters[12].Value = url_m;
            parameters[13].Value = title;
            parameters[14].Value = keywords;
            parameters[15].Value = seodescription;
            parameters[16].Value = template_list;
            parameters[17].Value = template_show;
            parameters[18].Value = template_category;
            parameters[19].Value = modelid;
            parameters[20].Value = ishide;
            parameters[21].Value = parentid;
            
        
			// Without a parent category nothing is written, and the reply says it failed.
			int rows = parentid == 0 ? 0 : DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            // On success json1 is the affected-row count, e.g. "1"; on failure it is "0". Either
            // way it is a valid JSON number for back().
            if (rows > 0)
            {
                done = 1;
                json1 = Convert.ToString(rows);
                msg = "添加成功";
            }
            else
            {
                done = 0;
                json1 = "0";
                msg = "添加失败";
            }
            back(context, json1);
            
        }

        private void editcategory(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            #region 变量
            
            string catname = "";
            string catdir = "";
            string url = "";
            int listorder = 0;
            int typeid = 0;
            int modelid = 0;
            int ishide = 0;
            string description = "";
            string image = "";
            int child = 0;
            int isSave = 0;
            int setting = 0;
            int categorydir = 0;
            int isWap = 0;
            string module = "";
            string url_m = "";
            string title = "";
            string keywords = "";
            string seodescription = "";
            string template_list = "";
            string template_show = "";
            string template_category = "";

            #endregion


            catname = Common.KRequest.GetFormString("catname").Trim();
            catdir = Common.KRequest.GetFormString("catdir").Trim();
            // Unlike add, edit also sets url from the form, and parentid is not in the update, so
            // this action never moves a category to another parent.
            url = Common.KRequest.GetFormString("url").Trim();
            listorder = Common.KRequest.GetFormInt("listorder");
            typeid = Common.KRequest.GetFormInt("typeid");
            modelid = Common.KRequest.GetFormInt("modelid");
            ishide = Common.KRequest.GetFormInt("ishide");
            description = Common.KRequest.GetFormString("description");
            image = Common.KRequest.GetFormString("image");
            child = Common.KRequest.GetFormInt("child");
            isSave = Common.KRequest.GetFormInt("isSave");
            setting = Common.KRequest.GetFormInt("setting");
            categorydir = Common.KRequest.GetFormInt("categorydir");
            isWap = Common.KRequest.GetFormInt("isWap");
            module = Common.KRequest.GetFormString("module");
            url_m = Common.KRequest.GetFormString("url_m");
            title = Common.KRequest.GetFormString("title");
            keywords = Common.KRequest.GetFormString("keywords");
            seodescription = Common.KRequest.GetFormString("seodescription");
            template_list = Common.KRequest.GetFormString("template_list").Trim();
            template_show = Common.KRequest.GetFormString("template_show").Trim();
            template_category = Common.KRequest.GetFormString("template_category").Trim();
            if (typeid != 1)
            {
                modelid = 0;
            }


            //修改目录
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update jalvator_category set catname=@catname,catdir=@catdir,listorder=@listorder,typeid=@typeid,description=@description,image=@image,child=@child,isSave=@isSave,setting=@setting,categorydir=@categorydir,isWap=@isWap,module=@module,url_m=@url_m,title=@title,keywords=@keywords,seodescription=@seodescription,template_list=@template_list,template_show=@template_show,template_category=@template_category,modelid=@modelid,ishide=@ishide,url=@url where catid=@catid");

             


            // Same positional order as the update text, ending with @url and then @catid for the
            // where clause.
            OleDbParameter[] parameters = {					
					new OleDbParameter("@catname", OleDbType.VarChar,50),
					new OleDbParameter("@catdir", OleDbType.VarChar,150),
					new OleDbParameter("@listorder", OleDbType.Integer,4),
					new OleDbParameter("@typeid", OleDbType.Integer,4),
					new OleDbParameter("@description", OleDbType.LongVarChar), 
					new OleDbParameter("@image", OleDbType.VarChar,255),
					new OleDbParameter("@child", OleDbType.Integer,4),
					new OleDbParameter("@isSave", OleDbType.Integer,4),
					new OleDbParameter("@setting", OleDbType.Integer,4),
					new OleDbParameter("@categorydir", OleDbType.Integer,4),
					new OleDbParameter("@isWap", OleDbType.Integer,4),
                    new OleDbParameter("@module", OleDbType.VarChar,150),
                    new OleDbParameter("@url_m", OleDbType.VarChar,150),
                    new OleDbParameter("@title", OleDbType.VarChar,255),
                    new OleDbParameter("@keywords", OleDbType.VarChar,255),
                    new OleDbParameter("@seodescription", OleDbType.VarChar,255),
                    new OleDbParameter("@template_list", OleDbType.VarChar,150),
                    new OleDbParameter("@template_show", OleDbType.VarChar,150),
                    new OleDbParameter("@template_category", OleDbType.VarChar,150),
                    new OleDbParameter("@modelid", OleDbType.Integer,4),
                    new OleDbParameter("@ishide", OleDbType.Integer,4),
                    new OleDbParameter("@url", OleDbType.VarChar,150),
                    new OleDbParameter("@catid", OleDbType.Integer,4)
                    };
            parameters[0].Value = catname;
            parameters[1].Value = catdir;
            parameters[2].Value = listorder;
            parameters[3].Value = typeid;
            parameters[4].Value = description;
            parameters[5].Value = image;
            parameters[6].Value = child;
            parameters[7].Value = isSave;
            parameters[8].Value = setting;
            parameters[9].Value = categorydir;
            parameters[10].Value = isWap;
            parameters[11].Value = module;
            parameters[12].Value = url_m;
            parameters[13].Value = title;
            parameters[14].Value = keywords;
            parameters[15].Value = seodescription;
            parameters[16].Value = template_list;
            parameters[17].Value = template_show;
            parameters[18].Value = template_category;
            parameters[19].Value = modelid;
            parameters[20].Value = ishide;
            parameters[21].Value = url;
            // The row to update comes from the catid request value, with 0 as the fallback for a
            // missing or non-numeric value.
            parameters[22].Value = Common.Utils.StrToInt(Common.KRequest.GetString("catid").Trim(), 0);
             

            int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            // A zero count, such as when catid matches no row, gives done 0 and json1 "0".
            if (rows > 0)
            {
                done = 1;
                json1 = Convert.ToString(rows);
                msg = "修改成功";
            }
            else
            {
                done = 0;
                json1 = "0";
                msg = "修改失败";
            }
            back(context, json1);


        }


        private void delcategory(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // GetInt is given 0 as the fallback when catid is absent.
            int catid = Common.KRequest.GetInt("catid", 0);
            deletecategory(catid.ToString());
            // done is set to 1 whatever the delete removed, and this reply puts the catid string
            // under "catid" instead of "data", so it is built here rather than by back().
            done = 1;
            json1 = catid.ToString();
            sb.Append("{\"done\":" + done + ",");
            sb.Append("\"catid\":\"" + json1 + "\",");
            sb.Append("\"msg\":\"" + msg + "\"}");
            context.Response.Write(sb.ToString());
        }

        /// <summary>
        /// Deletes the subtree depth-first: the category row, then its content rows, then each
        /// child found by parentid, which is handled the same way. For example, deleting 3 with
        /// child 8 and grandchild 12 removes 3, then 8, then 12. Children are found by their own
        /// parentid column, so deleting the parent first does not hide them.
        /// </summary>
        private void deletecategory(string catid)
        {
            DbHelperSQL.ExecuteSql("delete from jalvator_category where catid=" + catid);
            DbHelperSQL.ExecuteSql("delete from jalvator_content where catid=" + catid);
            DataSet ds = DbHelperSQL.Query("select catid from jalvator_category where parentid=" + catid);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                deletecategory(row["catid"].ToString());
            }
        }

        private void setlistorder(HttpContext context)
        {
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            // catid is read from the query string here, while orders goes through GetInt with 0 as
            // its fallback.
            string catid = Common.KRequest.GetQueryString("catid");
            int orders = Common.KRequest.GetInt("orders", 0);
            OleDbParameter[] parameters = {
                    new OleDbParameter("@listorder", OleDbType.Integer,4),
                    new OleDbParameter("@catid", OleDbType.Integer,4)
            };
            parameters[0].Value = orders;
            parameters[1].Value = Common.Utils.StrToInt(catid, 0);
            DbHelperSQL.ExecuteSql("update jalvator_category set listorder=@listorder where catid=@catid", parameters);
            done = 1;
            // The reply echoes the parsed catid, so a missing or non-numeric catid is reported as
            // "0"; done is 1 without checking the update count.
            json1 = parameters[1].Value.ToString();
            sb.Append("{\"done\":" + done + ",");
            sb.Append("\"catid\":\"" + json1 + "\",");
            sb.Append("\"msg\":\"" + msg + "\"}");
            context.Response.Write(sb.ToString());
        }




        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request, which the
        /// per-request fields sb, done, msg and json1 depend on.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Tree node serialized by JavaScriptSerializer, whose property names become JSON keys, so
        /// clients see id rather than catid.
        /// </summary>
        public class kcategory
        {
            public int id { get; set; }
            public string catname { get; set; }
            /// <summary>
            /// model_name and url are filled only by ReadLinkCategory; in the other trees they stay
            /// null.
            /// </summary>
            public string model_name { get; set; }
            public string url { get; set; }


            public int modelid { get; set; }

            public int listorder { get; set; } 
            /// <summary>
            /// Child nodes; an empty list on the first two levels and null on the third, as set up
            /// by BuildTree.
            /// </summary>
            public List<category.kcategory> list { get; set; }
        }


        #region 私有方法

        /// <summary>
        /// Copies the given rows into a new table with the source table's schema, leaving the
        /// source table unchanged. It returns null rather than an empty table for null or empty
        /// input, and callers use that null as the not-found signal.
        /// </summary>
        private DataTable DataRowToTable(DataRow[] pRows)
        {
            DataTable dtResult = null;

            if (pRows == null)
            {
                return null;
            }
            if (pRows.Length == 0)
            {
                return null;
            }

            // All rows are assumed to come from the same table, since the schema is taken from the
            // first row only.
            dtResult = pRows[0].Table.Clone();
            for (int i = 0; i < pRows.Length; ++i)
            {
                DataRow row = pRows[i];
                dtResult.ImportRow(row);
            }
            return dtResult;
        }

        #endregion

    }
}
