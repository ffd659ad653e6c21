/*
 * Handles signed-in edit requests from a visual page editor: ProcessRequest checks the login
 * cookie, reads event_type and passes the request to one of three actions. addKeyword writes one
 * column of a row, or of the config table, with an UPDATE statement. addDIY rewrites a template
 * file and then regenerates pages from it. Upload saves a posted file and stores its dated URL in
 * a column. After a change is stored, refreshCache clears the caches and rebuilds the config,
 * category, link and content caches as JSON. Every reply is single-quoted pseudo-JSON of the form
 * {'state':...}, holding either a message or the new value.
 */
using System;
using System.Web;
using System.IO;
using System.Data;
using Common;
using DBUtility;
using bll;
using model;
using Core;
using System.Text.RegularExpressions;
using System.Text;
using System.Drawing;

namespace syveNex.api
{
    /// <summary>
    /// CompanyOrderHandler 的摘要说明
    /// </summary>
    public class CompanyOrderHandler : IHttpHandler
    {
        public string json1;
        private StringBuilder sb = new StringBuilder();
        private int trycatch;
        private string img = "images";
        public string order_company;
        public string userName;
        public string category;
        public string link;
        public string CustomTemplate;
        public string Advertisement;
        public string keys;
        public string fields;
        public string config;
        public string content;
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // A failed login check or an unknown event_type ends the request with an empty body.
            if (!global::Core.CookieAuth.CheckLogin())
            {
                return;
            }
            string event_type = KRequest.GetString("event_type");
            userName = Utils.GetCookie("UserName", "wsy_user");
            switch (event_type)
            {
                case "addKeyword":
                    addKeyword(context);
                    break;
                case "uploadimage":
                    Upload(context);
                    break;
                case "addDIY":
                    addDIY(context);
                    break;
            }
        }
        /// <summary>
        /// 修改字段
        /// </summary>
        private void addKeyword(HttpContext context)
        {
            string mode = KRequest.GetString("mode");
            string id = KRequest.GetString("id");
            string key = KRequest.GetString("key");
            string val = "";
            // Only the key "content" keeps its markup; every other column is stored after
            // Utils.NoHTML.
            if (key == "content")
            {
                val = KRequest.GetString("content");
            }
            else
            {
                val = Utils.NoHTML(KRequest.GetString("content"));
            }
            // The key is concatenated into the SQL as a column name, so it must consist only of
            // word characters. Values go in quoted through SqlSafe.
            if (!IsSafeName(key))
            {
                context.Response.Write("{'state':'添加失败'}");
                return;
            }
            string modeltablename = label.tablename(mode);
            string sql = "update " + modeltablename + " set " + key + "='" + SqlSafe(val) + "' where id='" + SqlSafe(id) + "'";
            // In config mode the UPDATE has no WHERE clause and sets every row. refreshCache then
            // reads only Rows[0] of that table.
            if (mode == "config")
            {
                sql = "update config set " + key + "='" + SqlSafe(val) + "'";
            }

            // Zero affected rows, for example for an id that matches no row, is reported as
            // failure.
            if (DbHelperSQL.ExecuteSql(sql) <= 0)
            {
                context.Response.Write("{'state':'添加失败'}");
                return;
            }
            // Edits to content reply without refreshing the caches and without echoing the value.
            if (key == "content")
            {
                context.Response.Write("{'state':'添加成功'}");
                return;
            }
            refreshCache();
            // Other keys echo the stored, tag-stripped value so the editor can show it.
            context.Response.Write("{'state':'" + val + "'}");
        }
        /// <summary>
        /// 保存模板
        /// </summary>
        private void addDIY(HttpContext context)
        {
            string id = KRequest.GetString("id");
            string html = KRequest.GetString("content");
            // The id names the template file, e.g. "m_about" maps to /templates/m_about.html; the
            // path is checked against that folder below.
            string path = Utils.GetMapPath("/templates/" + id + ".html");

            // Each opening tag that carries a data-label attribute is replaced whole by {label:X},
            // where X is group 4. For example, <div class="a" data-label="nav"> becomes
            // {label:nav}, while its inner content and closing tag remain. Replace swaps every
            // identical occurrence at once.
            foreach (Match match in new Regex("<(\\w+)([^>]*?)\\s(data-label)=\"([^\"]*)\"([^>]*)>").Matches(html))
            {
                html = html.Replace(match.Groups[0].ToString(), "{label:" + match.Groups[4].ToString() + "}");
            }

            try
            {
                // An id containing ".." that resolves outside the templates folder is rejected
                // before anything is written.
                if (!IsInFolder(Utils.GetMapPath("/templates/"), path))
                {
                    context.Response.Write("{'state':'添加失败'}");
                    return;
                }
                Utils.WriteText(path, html);
                // Runs only after the file is written. An exception from either step falls into
                // the catch and is reported as failure.
                createUiTemplates(id);
                context.Response.Write("{'state':'添加成功'}");
            }
            catch
            {
                context.Response.Write("{'state':'添加失败'}");
            }
        }
        /// <summary>
        /// 生成页面
        /// </summary>
        private void createUiTemplates(string name)
        {
            // The name needs an underscore: "pc_about" gives "about.html". Without one, Split
            // returns a single element, [1] throws, and addDIY reports failure.
            string page = name.Split('_')[1] + ".html";
            model.basic_order siteConfig = new bll.basic_order().loadConfig();
            string template = siteConfig.pctemplate;
            string mTemplate = siteConfig.mtemplate;
            // "m_" anywhere in the name selects the mobile template set from the site config.
            if (name.Contains("m_"))
            {
                template = mTemplate;
            }
            Utils.create_ui_tpl(template, page);
            // The index page is regenerated after any other page. When the page is index.html
            // itself, it is generated only once.
            if (!page.Contains("index.html"))
            {
                Utils.create_ui_tpl(template, "index.html");
            }
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        private void Upload(HttpContext context)
        {
            string mode = KRequest.GetString("mode");
            string id = KRequest.GetString("id");
            string key = KRequest.GetString("key");
            string modeltablename = label.tablename(mode);

            // The upload must arrive in the form field "file". A missing file gives zero bytes and
            // the "select a file" reply below.
            HttpPostedFile file = context.Request.Files["file"];
            model.basic_order siteConfig = new bll.basic_order().loadConfig();
            string fileNameOld = file == null ? "" : file.FileName;
            byte[] fileByte = file == null ? new byte[0] : FileHelper.ConvertStreamToByteBuffer(file.InputStream);

            bool isWaterMark = false;
            bool isThumb = false;
            // The watermark is on if the site config enables it or the query has wm=1; the query
            // string cannot turn it off.
            if (siteConfig.isusewm == 1)
            {
                isWaterMark = true;
            }
            if (KRequest.GetQueryString("wm") == "1")
            {
                isWaterMark = true;
            }
            if (KRequest.GetQueryString("thumb") == "1")
            {
                isThumb = true;
            }

            if (fileByte.Length == 0)
            {
                context.Response.Write("{'state':'请选择文件!'}");
                return;
            }

            string ext = Path.GetExtension(fileNameOld).Trim('.');
            // A random name keeps the original extension, e.g. "logo.PNG" becomes "<random>.PNG".
            string filename = Utils.GetRamCodemd5() + "." + ext;
            string imgUrl = new global::Core.UploadEditor().FileSaveAsUi(fileByte, fileNameOld, filename, isThumb, isWaterMark);

            // In addDIY mode the file is only saved and its URL returned for use in a template; no
            // row is updated.
            if (mode == "addDIY")
            {
                if (!imgUrl.Contains(filename))
                {
                    context.Response.Write("{'state':'添加失败'}");
                    return;
                }
                refreshCache();
                context.Response.Write("{'state':'" + getUploadPath() + filename + "'}");
                return;
            }

            if (!IsSafeName(key))
            {
                context.Response.Write("{'state':'添加失败'}");
                return;
            }
            string sql = "update " + modeltablename + " set " + key + "='" + SqlSafe(getUploadPath() + filename) + "' where id='" + SqlSafe(id) + "'";
            if (mode == "config")
            {
                sql = "update config set " + key + "='" + SqlSafe(getUploadPath() + filename) + "'";
            }

            // Short-circuit evaluation means the UPDATE runs only if the returned URL contains the
            // generated file name.
            if (!imgUrl.Contains(filename) || DbHelperSQL.ExecuteSql(sql) <= 0)
            {
                context.Response.Write("{'state':'添加失败'}");
                return;
            }
            refreshCache();
            context.Response.Write("{'state':'" + getUploadPath() + filename + "'}");
        }
        /// <summary>
        /// 更新缓存
        /// </summary>
        private void refreshCache()
        {
            CacheHelper.RemoveCache("config");
            // Both caches are cleared before the tables are re-read, so the JSON written below
            // comes from current database rows.
            CacheHelper.RemoveAll();

            DataTable configTable = DbHelperSQL.Query("select * from config").Tables[0];
            // Each aliasN column takes the value of fieldN and fieldN is blanked. For example,
            // field3 = "Phone" ends up as alias3 = "Phone" and field3 = "".
            string[,] columns = {
                { "alias1", "field1" },
                { "alias2", "field2" },
                { "alias3", "field3" },
                { "alias4", "field4" },
                { "alias5", "field5" },
                { "alias6", "field6" },
                { "alias7", "field7" },
                { "alias8", "field8" },
                { "alias9", "field9" },
                { "alias10", "field10" },
                { "alias11", "field11" },
                { "alias12", "field12" },
                { "alias13", "field13" },
                { "alias14", "field14" },
                { "alias15", "field15" }
            };
            // GetLength(0) is the 15 pairs. Columns.Add throws if the config table already has a
            // column with an alias name.
            for (int n = 0; n < columns.GetLength(0); n++)
            {
                configTable.Columns.Add(columns[n, 0]);
                configTable.Rows[0][columns[n, 0]] = configTable.Rows[0][columns[n, 1]];
                configTable.Rows[0][columns[n, 1]] = "";
            }

            string color = configTable.Rows[0]["color"].ToString();
            configTable.Columns.Add("color_rgb");
            // A color such as "#FF8000" becomes "255,128,0". An empty color leaves color_rgb
            // unset.
            if (!string.IsNullOrEmpty(color))
            {
                Color rgb = ColorTranslator.FromHtml(color);
                configTable.Rows[0]["color_rgb"] = rgb.R.ToString() + "," + rgb.G.ToString() + "," + rgb.B.ToString();
            }
            // DataTableToJSON yields an array; trimming the brackets leaves the first row's object
            // for the cache.
            config = JsonHelper.DataTableToJSON(configTable).TrimStart('[').TrimEnd(']');
            Utils.writecache("cache_config", config);

            DataTable categoryTable = DbHelperSQL.Query("select * from category").Tables[0];
            category = JsonHelper.DataTableToJSON(categoryTable);
            Utils.writecache("cache_category", category);

            DataTable linkTable = DbHelperSQL.Query("select * from link").Tables[0];
            link = JsonHelper.DataTableToJSON(linkTable);
            Utils.writecache("cache_link", link);

            DataTable contentTable = DbHelperSQL.Query("select * from content").Tables[0];
            content = JsonHelper.DataTableToJSON(contentTable);
            Utils.writecache("cache_content", content);
        }

        private string getUploadPath()
        {
            // Uses the server's local date, giving a folder such as "/upfiles/yyyyMMdd/" that
            // changes each day.
            return "/upfiles/" + DateTime.Now.ToString("yyyyMMdd") + "/";
        }

        private static bool IsInFolder(string folder, string path)
        {
            // The trailing separator stops a sibling folder such as "templates2" from passing the
            // prefix test. The comparison ignores case.
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSafeName(string name)
        {
            // In .NET, \w also matches Unicode letters and digits; null or empty names fail.
            return name != null && Regex.IsMatch(name, "^\\w+$");
        }

        private static string SqlSafe(string value)
        {
            // Doubles each single quote for embedding in a quoted SQL literal; null becomes an
            // empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        public bool IsReusable
        {
            get
            {
                // A new handler instance serves each request, so the instance fields are not
                // shared between requests.
                return false;
            }
        }
    }
}
