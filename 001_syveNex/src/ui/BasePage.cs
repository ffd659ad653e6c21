/*
 * Builds a base ASP.NET page that, while it is being constructed, loads the site settings through
 * bll.basic_order().loadConfig(), copies them onto the static site model, and pulls cached
 * category, content, custom-field and field-definition tables. It then rewrites rows of those
 * tables according to the city found in the request URL and two query values. The constructor
 * calls the virtual ShowPage last, so an override sees every field already set. The other methods
 * read the shared dtcategory and dtcontent tables to return filtered, capped or paged DataTables,
 * prefix relative picture paths with imgurl, build category and item links, and emit HTML
 * fragments. Every city method spells the configured city list in lower-case pinyin and searches
 * the raw URL for each spelling.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
namespace ui
{
    /// <summary>
    /// Every instance does all of its setup in the constructor, before ASP.NET begins the page
    /// lifecycle, so the constructor must reach the request through HttpContext.Current rather than
    /// the page's own Request property.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Runs once per application domain before the first use of the type. It creates the one
        /// shared site object, which every later instance constructor then overwrites field by
        /// field.
        /// </summary>
        static BasePage()
        {
            site = new bll.basic_order().loadConfig();
        }
        public BasePage()
        {
            // The settings are loaded again for each instance, so per-request values come from a
            // fresh load even though the site object they are copied into is shared.
            loadedConfig = new bll.basic_order().loadConfig();
            // These three sort expressions feed DataTable.Select. orderBySql serves
            // single-category, link and ad lookups, orderBySqlkwf serves category lists, and
            // orderBySqldesc serves content lists with order_top rows first.
            orderBySql = "order_displayorder,order_id DESC";
            orderBySqlkwf = "displayorder ASC";
            orderBySqldesc = "order_top DESC, order_displayorder,  order_id DESC";
            chengshi = "";
            exterwrods = "";
            hotwords = "";
            keysearchs = "";
            siteurl = "";
            // AppSettings returns null when a key is absent. imgurl is concatenated in front of
            // relative picture paths with no separator added, so a prefix of 'I' and a path of
            // 'up/a.jpg' give 'Iup/a.jpg'.
            imgurl = ConfigurationManager.AppSettings["imgurl"];
            serviceUrl = ConfigurationManager.AppSettings["wurl"];
            serviceHost = ConfigurationManager.AppSettings["kdn"];
            // These tables come from syveNex.Core.DataCache.cachetodt. The city rewrites further down change
            // rows of dtcategory and dtcontent in place.
            customFieldTable = syveNex.Core.DataCache.cachetodt("diy");
            dtcategory = syveNex.Core.DataCache.cachetodt("basic_ordercategory");
            dtcontent = syveNex.Core.DataCache.cachetodt(LookupText(7894));
            fieldTable = syveNex.Core.DataCache.cachetodt(LookupText(32424));
            cityname = "";
            spareText = "";
            // These two query values are compared later with LookupText(932) and LookupText(970).
            // The comparisons choose the link format and whether contact fields and rows are
            // decorated.
            requestCity = Common.KRequest.GetString(LookupText(920));
            requestType = Common.KRequest.GetString(LookupText(926));
            // chengshi must be set before cityhanzinamek runs further down, because that method
            // splits it to find the city in the URL.
            chengshi = loadedConfig.citylist;
            exterwrods = loadedConfig.exterwrods;
            hotwords = loadedConfig.hotword;
            keysearchs = loadedConfig.keywords;
            siteurl = loadedConfig.order_url;
            site.color = loadedConfig.color;
            // The same two suffixes stripped here are the ones that may be appended again further
            // down. The stored URL is therefore normalised first, so at most one of them ends up
            // on site.order_url.
            site.order_url = siteurl.Replace(LookupText(32440), "").Replace(LookupText(32462), "");
            site.mcolor = loadedConfig.mcolor;
            site.title = loadedConfig.title;
            site.description = loadedConfig.description;
            site.keywords = loadedConfig.keywords;
            // Each suffix is appended first and imgurl is prefixed at the next step. Only
            // logoimage and qrcode get the prefix; mlogoimage keeps the bare configured value plus
            // its suffix.
            site.logoimage = loadedConfig.logo + LookupText(32476);
            site.mlogoimage = loadedConfig.mlogo + LookupText(32570);
            site.qrcode = loadedConfig.erweima + LookupText(32666);
            site.contrctperson = loadedConfig.kcontrctperson;
            site.tel = loadedConfig.ktel;
            site.mobile = loadedConfig.kmobile;
            site.tax = loadedConfig.ktax;
            site.freecall = loadedConfig.kfreecall;
            site.address = loadedConfig.kaddress;
            site.post = loadedConfig.kpost;
            site.email = loadedConfig.kemail;
            site.contrctqq = loadedConfig.kcontrctqq;
            site.cropshopurl = loadedConfig.kcropshopurl;
            site.lnglat = loadedConfig.lnglat;
            site.icp = loadedConfig.kicp;
            site.cnzzcode = loadedConfig.cnzzcode;
            site.copyright = loadedConfig.kcopyright;
            site.order_company = loadedConfig.korder_company;
            site.shape = loadedConfig.shape;
            site.dl_online = loadedConfig.dl_online;
            site.logoimage = imgurl + site.logoimage;
            site.qrcode = imgurl + site.qrcode;
            // site.color loses every occurrence of LookupText(32754). CustomerService later writes
            // this stripped value into its markup.
            site.color = site.color.Replace(LookupText(32754), "");
            // Only the HttpContext-based variant of the city lookup can be used here, because the
            // page's Request property is not yet available while the object is being constructed.
            cityname = cityhanzinamek();
            // City rewriting happens only when some configured city spelling occurs in the URL.
            // Otherwise category and content names are left as they are.
            if (!string.IsNullOrEmpty(cityname))
            {
                for (int i = 0; i < dtcategory.Rows.Count; i++)
                {
                    // Convert.ToInt32 throws on a DBNull or non-numeric order_parent_id, so every
                    // category row must carry a numeric parent.
                    int parentId = Convert.ToInt32(dtcategory.Rows[i]["order_parent_id"]);
                    string name = dtcategory.Rows[i][LookupText(8352)].ToString();
                    // Only direct children of category 2 get the city prefix. Other categories
                    // keep their names.
                    if (parentId == 2)
                    {
                        // RemoveEmptyEntries matters here, because string.Replace throws on an
                        // empty old value and a doubled comma in chengshi would otherwise yield an
                        // empty entry.
                        string[] cities = chengshi.Split(new char[]
                        {
                            ','
                        }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j <= cities.Length - 1; j++)
                        {
                            // All configured cities are stripped before the current one is
                            // prefixed. With chengshi 'Foo,Bar', a URL on Bar and a row named
                            // 'FooShop', the loop gives 'Shop' and the row becomes 'BarShop'. A
                            // row already rewritten in place for another city thus carries a
                            // single city prefix, not two.
                            if (name.Contains(cities[j]))
                            {
                                name = name.Replace(cities[j], "");
                            }
                        }
                        dtcategory.Rows[i][LookupText(8352)] = cityname + name;
                    }
                }
                // The content table gets the same strip-then-prefix treatment on its title column.
                // Again this applies only to rows whose parent is 2.
                for (int i = 0; i < dtcontent.Rows.Count; i++)
                {
                    int parentId = Convert.ToInt32(dtcontent.Rows[i]["order_parent_id"]);
                    string title = dtcontent.Rows[i][LookupText(2878)].ToString();
                    if (parentId == 2)
                    {
                        string[] cities = chengshi.Split(new char[]
                        {
                            ','
                        }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j <= cities.Length - 1; j++)
                        {
                            if (title.Contains(cities[j]))
                            {
                                title = title.Replace(cities[j], "");
                            }
                        }
                        dtcontent.Rows[i][LookupText(2878)] = cityname + title;
                    }
                }
            }
            // This branch runs only when the city query value equals LookupText(932). It changes
            // the site URL, every contact field, and every category and content row.
            if (requestCity == LookupText(932))
            {
                string configuredUrl = loadedConfig.order_url;
                // A suffix is added only when the configured URL lacks LookupText(32760). The type
                // query value then decides which of the two suffixes stripped earlier is put back.
                if (!configuredUrl.Contains(LookupText(32760)))
                {
                    if (requestType == LookupText(970))
                    {
                        site.order_url = configuredUrl + LookupText(32440);
                    }
                    else
                    {
                        site.order_url = configuredUrl + LookupText(32462);
                    }
                }
                // Each contact field is wrapped in the same opening text and a closing text of its
                // own. Values such as color, title and cnzzcode stay unwrapped, and IcpLicense
                // later outputs the wrapped icp.
                site.freecall = LookupText(32772) + site.freecall + LookupText(32790);
                site.contrctperson = LookupText(32772) + site.contrctperson + LookupText(32916);
                site.tel = LookupText(32772) + site.tel + LookupText(33052);
                site.mobile = LookupText(32772) + site.mobile + LookupText(33168);
                site.tax = LookupText(32772) + site.tax + LookupText(33290);
                site.address = LookupText(32772) + site.address + LookupText(33406);
                site.post = LookupText(32772) + site.post + LookupText(33530);
                site.email = LookupText(32772) + site.email + LookupText(33648);
                site.contrctqq = LookupText(32772) + site.contrctqq + LookupText(33768);
                site.cropshopurl = LookupText(32772) + site.cropshopurl + LookupText(33896);
                site.icp = LookupText(32772) + site.icp + LookupText(34028);
                site.copyright = LookupText(32772) + site.copyright + LookupText(34144);
                // Unlike the city rewrite above, this loop applies to every category row
                // regardless of parent. It appends the row's LookupText(34296) column between two
                // fixed texts to the name.
                for (int i = 0; i < dtcategory.Rows.Count; i++)
                {
                    DataRow dataRow = dtcategory.Rows[i];
                    Convert.ToInt32(dataRow["order_parent_id"]);
                    string name = dataRow[LookupText(8352)].ToString() + LookupText(34272) + dataRow[LookupText(34296)] + LookupText(34306);
                    dataRow[LookupText(8352)] = name;
                }
                // Title, thumb and summary of every content row each gain the row's order_type
                // value. Thumb uses a different joining text from the other two. Because this runs
                // after the city rewrite, a parent-2 row receives both changes.
                for (int i = 0; i < dtcontent.Rows.Count; i++)
                {
                    DataRow dataRow = dtcontent.Rows[i];
                    string title = dataRow[LookupText(2878)].ToString() + LookupText(34272) + dataRow["order_type"] + LookupText(34384);
                    string thumb = dataRow[LookupText(20386)].ToString() + LookupText(34458) + dataRow["order_type"] + LookupText(34478);
                    string summary = dataRow[LookupText(20486)].ToString() + LookupText(34272) + dataRow["order_type"] + LookupText(34542);
                    dataRow[LookupText(2878)] = title;
                    dataRow[LookupText(20486)] = summary;
                    dataRow[LookupText(20386)] = thumb;
                }
            }
            // ShowPage is called last so that an override can rely on site, the tables and all
            // string fields being ready.
            ShowPage();
        }
        /// <summary>
        /// Returns an empty string whatever the key and parameters. The overloads taking a city
        /// flag and category id build the links.
        /// </summary>
        public string linkurl(string _key, params object[] _params)
        {
            return string.Empty;
        }
        /// <summary>
        /// Hook for derived pages, called once at the end of the constructor; the base version does
        /// nothing.
        /// </summary>
        protected virtual void ShowPage()
        {
        }
        /// <summary>
        /// Static, so one instance is shared by all pages and requests. Each constructor overwrites
        /// its fields, so a reader sees whatever the most recent constructor wrote.
        /// </summary>
        public static model.basic_order site;
        private model.basic_order loadedConfig;
        public string orderBySql;
        public string orderBySqlkwf;
        public string orderBySqldesc;
        public string chengshi;
        public string exterwrods;
        public string hotwords;
        public string keysearchs;
        public string siteurl;
        public string imgurl;
        public string serviceUrl;
        public string serviceHost;
        private DataTable customFieldTable;
        public DataTable dtcategory;
        public DataTable dtcontent;
        public DataTable fieldTable;
        public string cityname;
        public int topid = 0;
        public int catid = 0;
        public string spareText;
        public string requestCity;
        public string requestType;
        /// <summary>
        /// Reads the category table straight from the cache rather than through dtcategory. It
        /// returns the row with the given id, if any, in a new table with the same schema.
        /// </summary>
        protected DataTable get_category_info(int catid)
        {
            DataTable dataTable;
            dataTable = syveNex.Core.DataCache.cachetodt("basic_ordercategory");
            // The int id is concatenated into the filter, so the expression reads like order_id=5.
            // An unknown id gives an empty result table, not null.
            DataRow[] rows = dataTable.Select("order_id=" + catid, orderBySql);
            DataTable result = dataTable.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string picture = row["order_picture"].ToString();
                string picture2 = row["order_picture2"].ToString();
                // Empty values and values already containing 'http' are left alone. The source row
                // is changed before ImportRow copies it, so the prefix stays on the row in
                // dtcategory. A later call skips that row only because the prefixed value then
                // contains 'http', which holds when imgurl does.
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    row["order_picture"] = imgurl + picture;
                }
                if (!picture2.Contains("http") && !string.IsNullOrEmpty(picture2))
                {
                    row["order_picture2"] = imgurl + picture2;
                }
                result.ImportRow(row);
            }
            return result;
        }
        /// <summary>
        /// Returns all children of parent_id in orderBySqlkwf order with no cap. Pictures are
        /// prefixed as in get_category_info.
        /// </summary>
        protected DataTable get_category_list(int parent_id)
        {
            DataTable dataTable = null;
            DataRow[] rows = dtcategory.Select("order_parent_id=" + parent_id, this.orderBySqlkwf);
            dataTable = dtcategory.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string picture = row["order_picture"].ToString();
                string picture2 = row["order_picture2"].ToString();
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    row["order_picture"] = this.imgurl + picture;
                }
                if (!picture2.Contains("http") && !string.IsNullOrEmpty(picture2))
                {
                    row["order_picture2"] = this.imgurl + picture2;
                }
                dataTable.ImportRow(row);
            }
            return dataTable;
        }
        /// <summary>
        /// A top of 0 becomes 100. Rows are collected and prefixed first, and only then is the
        /// result passed to Common.label.SelectTop, so prefixing touches every matching source row,
        /// not just the ones kept.
        /// </summary>
        protected DataTable get_category_list(int parent_id, int top)
        {
            DataTable dataTable = null;
            if (top == 0)
            {
                top = 100;
            }
            DataRow[] rows = dtcategory.Select("order_parent_id=" + parent_id, orderBySqlkwf);
            dataTable = dtcategory.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow dataRow = rows[i];
                string picture = dataRow["order_picture"].ToString();
                string picture2 = dataRow["order_picture2"].ToString();
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    dataRow["order_picture"] = this.imgurl + picture;
                }
                if (!picture2.Contains("http") && !string.IsNullOrEmpty(picture2))
                {
                    dataRow["order_picture2"] = this.imgurl + picture2;
                }
                dataTable.ImportRow(dataRow);
            }
            dataTable = Common.label.SelectTop(top, dataTable);
            return dataTable;
        }
        /// <summary>
        /// strwhere is joined to the parent filter with ' and '. It must therefore be a non-empty
        /// DataColumn expression, or Select cannot parse the combined filter.
        /// </summary>
        protected DataTable get_category_list(int parent_id, int top, string strwhere)
        {
            DataTable dataTable = null;
            if (top == 0)
            {
                top = 100;
            }
            DataRow[] rows = dtcategory.Select("order_parent_id=" + parent_id + " and " + strwhere, orderBySqlkwf);
            dataTable = dtcategory.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow dataRow = rows[i];
                string picture = dataRow["order_picture"].ToString();
                string picture2 = dataRow["order_picture2"].ToString();
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    dataRow["order_picture"] = this.imgurl + picture;
                }
                if (!picture2.Contains("http") && !string.IsNullOrEmpty(picture2))
                {
                    dataRow["order_picture2"] = this.imgurl + picture2;
                }
                dataTable.ImportRow(dataRow);
            }
            dataTable = Common.label.SelectTop(top, dataTable);
            return dataTable;
        }
        /// <summary>
        /// The orderBySqlkwf parameter hides the field of the same name, so the caller's sort is
        /// used. A top of 0 becomes 10 here, not 100 as in the other overloads. An empty strwhere
        /// falls back to LookupText(34660).
        /// </summary>
        protected DataTable get_category_list(int parent_id, int top, string strwhere, string orderBySqlkwf)
        {
            DataRow[] rows;
            if (top == 0)
            {
                top = 10;
            }
            if (string.IsNullOrEmpty(strwhere))
            {
                strwhere = LookupText(34660);
            }
            // A parent_id of -1 drops the parent condition, so only strwhere filters the whole
            // category table.
            if (parent_id == -1)
            {
                rows = dtcategory.Select(strwhere, orderBySqlkwf);
            }
            else
            {
                rows = dtcategory.Select("order_parent_id=" + parent_id + " and " + strwhere, orderBySqlkwf);
            }
            DataTable dataTable = dtcategory.Clone();

            int k = 0;
            while (k < rows.Length)
            {
                DataRow dataRow = rows[k];
                string picture = dataRow["order_picture"].ToString();
                string picture2 = dataRow["order_picture2"].ToString();
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    dataRow["order_picture"] = this.imgurl + picture;
                }
                if (!picture2.Contains("http") && !string.IsNullOrEmpty(picture2))
                {
                    dataRow["order_picture2"] = this.imgurl + picture2;
                }
                dataTable.ImportRow(dataRow);
                k++;
            }
            dataTable = Common.label.SelectTop(top, dataTable);
            return dataTable;
        }
        /// <summary>
        /// Lists visible content of a category and all its descendants. A top of 0 becomes 10.
        /// </summary>
        protected DataTable get_content_list(int catid, int top)
        {
            if (top == 0)
            {
                top = 10;
            }
            string filter = "";
            string categoryIds = "";
            DataTable categories = syveNex.Core.DataCache.cachetodt("basic_ordercategory");
            // The trailing comma is trimmed from the id list Common.label.GetAllNodes returns. For
            // example, '3,7,9,' becomes the filter order_category in (3,7,9) and order_ishidden=0.
            categoryIds = Common.label.GetAllNodes(catid, categories).TrimEnd(new char[]
            {
                ','
            });
            filter = "order_category in (" + categoryIds + ") and order_ishidden=0";
            DataRow[] rows = this.dtcontent.Select(filter, this.orderBySqldesc);
            DataTable dataTable = this.dtcontent.Clone();
            // fieldNames collects the column name from every field-definition row, and the same
            // loop makes sure those columns exist.
            ArrayList fieldNames = new ArrayList();
            if (this.fieldTable != null)
            {
                for (int i = 0; i < this.fieldTable.Rows.Count; i++)
                {
                    string fieldName = this.fieldTable.Rows[i][LookupText(20364)].ToString();
                    fieldNames.Add(fieldName);
                    if (!dataTable.Columns.Contains(fieldName))
                    {
                        // The columns are needed on both tables. Values are written into the
                        // source rows of dtcontent, and ImportRow then copies them into the clone,
                        // which was made before dtcontent gained them.
                        dataTable.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                    if (!dtcontent.Columns.Contains(fieldName))
                    {
                        dtcontent.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                }
            }
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string thumb = row[LookupText(20386)].ToString();
                string fields = row[LookupText(32424)].ToString();
                // The row's field text is wrapped by two fixed texts so that Json.NET can parse it
                // as a DataTable. Only its first row is read, and every defined field name must
                // appear as a column there or the indexer throws.
                if (!string.IsNullOrEmpty(fields))
                {
                    DataTable fieldValues = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(LookupText(34702) + fields + LookupText(34708));
                    IEnumerator enumerator = fieldNames.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        string item = enumerator.Current.ToString();
                        row[item] = fieldValues.Rows[0][item].ToString();
                    }
                }
                if (!thumb.Contains("http") && !string.IsNullOrEmpty(thumb))
                {
                    row[LookupText(20386)] = this.imgurl + thumb;
                }
                // A row is kept only when the current time is later than its order_addtime. Rows
                // dated now or in the future are left out, and this filter runs before the top
                // cap.
                DateTime dateTime = Common.Utils.StrToDateTime(row["order_addtime"].ToString());
                if (DateTime.Compare(DateTime.Now, dateTime) > 0)
                {
                    dataTable.ImportRow(row);
                }
            }
            dataTable = Common.label.SelectTop(top, dataTable);
            return dataTable;
        }
        /// <summary>
        /// If catid contains LookupText(29414), it is taken as an explicit id list after that text
        /// is replaced by LookupText(2472), with no descendant lookup. Otherwise it must parse as
        /// an int, or Convert.ToInt32 throws, and is expanded through GetAllNodes as in the int
        /// overload.
        /// </summary>
        protected DataTable get_content_list(string catid, int top)
        {
            if (top == 0)
            {
                top = 10;
            }
            string filter = "";
            string categoryIds = "";
            if (catid.Contains(LookupText(29414)))
            {
                categoryIds = catid.Replace(LookupText(29414), LookupText(2472));
                filter = "order_category in (" + categoryIds + ") and order_ishidden=0";
            }
            else
            {
                DataTable categories = syveNex.Core.DataCache.cachetodt("basic_ordercategory");
                categoryIds = Common.label.GetAllNodes(Convert.ToInt32(catid), categories).TrimEnd(new char[]
                {
                    ','
                });
                filter = "order_category in (" + categoryIds + ") and order_ishidden=0";
            }
            DataRow[] rows = dtcontent.Select(filter, orderBySqldesc);
            DataTable dataTable = dtcontent.Clone();
            ArrayList fieldNames = new ArrayList();
            if (this.fieldTable != null)
            {
                for (int i = 0; i < this.fieldTable.Rows.Count; i++)
                {
                    string fieldName = this.fieldTable.Rows[i][LookupText(20364)].ToString();
                    fieldNames.Add(fieldName);
                    if (!dataTable.Columns.Contains(fieldName))
                    {
                        dataTable.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                    if (!dtcontent.Columns.Contains(fieldName))
                    {
                        dtcontent.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                }
            }
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string thumb = row[LookupText(20386)].ToString();
                string fields = row[LookupText(32424)].ToString();
                if (!string.IsNullOrEmpty(fields))
                {
                    DataTable fieldValues = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(LookupText(34702) + fields + LookupText(34708));
                    IEnumerator enumerator = fieldNames.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        string item = enumerator.Current.ToString();
                        row[item] = fieldValues.Rows[0][item].ToString();
                    }
                }
                if (!thumb.Contains("http") && !string.IsNullOrEmpty(thumb))
                {
                    row[LookupText(20386)] = this.imgurl + thumb;
                }
                DateTime dateTime = Common.Utils.StrToDateTime(row["order_addtime"].ToString());
                if (DateTime.Compare(DateTime.Now, dateTime) > 0)
                {
                    dataTable.ImportRow(row);
                }
            }
            dataTable = Common.label.SelectTop(top, dataTable);
            return dataTable;
        }
        /// <summary>
        /// Descendants are expanded against this.dtcategory, not a fresh cache read. The caller
        /// supplies the sort, and a top of 0 becomes 10.
        /// </summary>
        protected DataTable get_content_list(int catid, int top, string strwhere, string orderBySqlkwf)
        {
            string filter = "";
            string categoryIds = "";
            if (top == 0)
            {
                top = 10;
            }
            categoryIds = Common.label.GetAllNodes(catid, this.dtcategory).TrimEnd(new char[]
            {
                ','
            });
            filter = "order_category in (" + categoryIds + ") and order_ishidden=0";
            // An empty strwhere appends LookupText(34714) directly to the filter. A given one is
            // joined through LookupText(34734), so the caller's text must be a valid DataColumn
            // expression.
            if (string.IsNullOrEmpty(strwhere))
            {
                strwhere = LookupText(34714);
                filter = filter + strwhere;
            }
            else
            {
                filter = filter + LookupText(34734) + strwhere;
            }
            DataRow[] rows = this.dtcontent.Select(filter, orderBySqlkwf);
            DataTable dataTable = this.dtcontent.Clone();
            ArrayList fieldNames = new ArrayList();
            if (this.fieldTable != null)
            {
                for (int i = 0; i < this.fieldTable.Rows.Count; i++)
                {
                    string fieldName = this.fieldTable.Rows[i][LookupText(20364)].ToString();
                    fieldNames.Add(fieldName);
                    if (!dataTable.Columns.Contains(fieldName))
                    {
                        dataTable.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                    if (!dtcontent.Columns.Contains(fieldName))
                    {
                        dtcontent.Columns.Add(fieldName, Type.GetType(LookupText(13036)));
                    }
                }
            }
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string thumb = row[LookupText(20386)].ToString();
                string fields = row[LookupText(32424)].ToString();
                if (!string.IsNullOrEmpty(fields))
                {
                    DataTable fieldValues = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(LookupText(34702) + fields + LookupText(34708));
                    IEnumerator enumerator = fieldNames.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        string item = enumerator.Current.ToString();
                        row[item] = fieldValues.Rows[0][item].ToString();
                    }
                }
                if (!thumb.Contains("http") && !string.IsNullOrEmpty(thumb))
                {
                    row[LookupText(20386)] = this.imgurl + thumb;
                }
                DateTime dateTime = Common.Utils.StrToDateTime(row["order_addtime"].ToString());
                if (DateTime.Compare(DateTime.Now, dateTime) > 0)
                {
                    dataTable.ImportRow(row);
                }
            }
            return Common.label.SelectTop(top, dataTable);
        }
        /// <summary>
        /// Returns one page of visible content for a category and its descendants and sets pagelist
        /// to the pager markup. A catid of 0 or less returns an empty table with the content schema
        /// and an empty pager. Unlike get_content_list, custom field columns are not filled here.
        /// </summary>
        protected DataTable get_article_list(int catid, int page_size, int page_index, string strwhere, string orderby, out string pagelist, string _key, params object[] _params)
        {
            string filter = "";
            string categoryIds = "";
            int totalCount = 0;
            DataTable dataTable = this.dtcontent.Clone();
            if (catid <= 0)
            {
                pagelist = "";
                return dataTable;
            }
            categoryIds = Common.label.GetAllNodes(catid, this.dtcategory).TrimEnd(new char[]
            {
                ','
            });
            filter = "order_category in (" + categoryIds + ") and order_ishidden=0";
            // Sorting uses the caller's orderby. The time filter below runs before paging, so
            // totalCount and the pages count only rows already dated in the past.
            DataRow[] rows = this.dtcontent.Select(filter, orderby);
            DataTable visibleRows = this.dtcontent.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                DateTime dateTime = Common.Utils.StrToDateTime(row["order_addtime"].ToString());
                if (DateTime.Compare(DateTime.Now, dateTime) > 0)
                {
                    visibleRows.ImportRow(row);
                }
            }
            totalCount = visibleRows.Rows.Count;
            // GetPagedTable builds new rows, so the thumbnail prefixing that follows changes only
            // the page table and leaves dtcontent untouched. The exception is a page index of 0,
            // where the same table is returned.
            dataTable = this.GetPagedTable(visibleRows, page_index, page_size);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                string thumb = dataTable.Rows[i][LookupText(20386)].ToString();
                if (!thumb.Contains("http") && !string.IsNullOrEmpty(thumb))
                {
                    dataTable.Rows[i][LookupText(20386)] = this.imgurl + thumb;
                }
            }
            string cityPinyin = this.citypinyin();
            // The pager is built from the category id, page size and index, the visible total and
            // the current city spelling, with 8 as the last argument.
            pagelist = Common.Utils.OutPageList(catid, page_size, page_index, totalCount, cityPinyin, 8);
            return dataTable;
        }

        /// <summary>
        /// Pages are 1-based. With PageSize 10, page 2 covers rows 10 to 19. With 25 rows, page 3
        /// gives rows 20 to 24 and page 4 gives an empty table with the same columns. A PageIndex
        /// of 0 returns dt itself, not a copy.
        /// </summary>
        public DataTable GetPagedTable(DataTable dt, int PageIndex, int PageSize)
        {
            DataTable dataTable;
            if (PageIndex == 0)
                return dt;
            // Copy followed by Clear keeps the full schema, including any added columns, without
            // keeping any rows.
            dataTable = dt.Copy();
            dataTable.Clear();
            int start = (PageIndex - 1) * PageSize;
            int end = PageIndex * PageSize;
            if (start >= dt.Rows.Count)
            {
                return dataTable;
            }
            if (end > dt.Rows.Count)
            {
                end = dt.Rows.Count;
            }
            for (int i = start; i <= end - 1; i++)
            {
                // Values are copied column by column by name into rows created from the cleared
                // copy, so each result row belongs to the result table.
                DataRow dataRow = dataTable.NewRow();
                DataRow source = dt.Rows[i];
                IEnumerator enumerator = dt.Columns.GetEnumerator();
                // The explicit try/finally disposes the enumerator when it is disposable, just as
                // a foreach loop would.
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DataColumn dataColumn = (DataColumn)enumerator.Current;
                        dataRow[dataColumn.ColumnName] = source[dataColumn.ColumnName];
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }
        /// <summary>
        /// Returns up to top links whose order_columnid equals catid, with 10 used when top is 0.
        /// When the cached link table is null or empty, it is returned unchanged, so the caller may
        /// receive null.
        /// </summary>
        protected DataTable get_link_list(int catid, int top)
        {
            if (top == 0)
            {
                top = 10;
            }
            DataTable dataTable = syveNex.Core.DataCache.cachetodt("basic_orderlinktype");
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return dataTable;
            }
            DataRow[] rows = dataTable.Select("order_columnid=" + catid, orderBySql);
            DataTable result = dataTable.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                result.ImportRow(rows[i]);
            }
            result = Common.label.SelectTop(top, result);
            return result;
        }
        /// <summary>
        /// 获取广告列表
        /// </summary>
        /// <param name="catid">类别ID</param>
        /// <param name="top">条数</param>
        /// <returns>datatable</returns>
        protected DataTable get_ad_list(int catid, int top)
        {
            if (top == 0)
            {
                top = 10;
            }
            // Unlike get_link_list, the cached ad table is used without a null or empty check.
            // Relative order_picture values are prefixed with imgurl in the cached rows
            // themselves, before they are copied.
            DataTable dataTable = syveNex.Core.DataCache.cachetodt("basic_orderad");
            DataRow[] rows = dataTable.Select("order_columnid=" + catid, orderBySql);
            DataTable result = dataTable.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow row = rows[i];
                string picture = row["order_picture"].ToString();
                if (!picture.Contains("http") && !string.IsNullOrEmpty(picture))
                {
                    row["order_picture"] = imgurl + picture;
                }
                result.ImportRow(row);
            }
            result = Common.label.SelectTop(top, result);
            return result;
        }
        /// <summary>
        /// Turns the int id into a string and defers to the string overload.
        /// </summary>
        public string linkurl(int city, int catid)
        {
            string categoryId = Convert.ToString(catid);
            return this.linkurl(city, categoryId);
        }
        /// <summary>
        /// Builds a category link from the category's wurl column. An unknown id leaves wurl empty
        /// and the parent 0, so the link degrades to forms like '//'. For example, wurl 'news' with
        /// no special query and no city gives '/news/'.
        /// </summary>
        public string linkurl(int city, string catid)
        {
            string url = "";
            string wurl = "";
            int parentId = 0;
            // citypinyin goes through the page's own Request, so this overload works only once the
            // page is handling a request, not from the constructor.
            string cityPinyin = this.citypinyin();
            DataRow[] rows = dtcategory.Select("order_id=" + catid, orderBySqlkwf);
            if (rows.Length != 0)
            {
                parentId = Convert.ToInt32(rows[0]["order_parent_id"].ToString());
                wurl = rows[0]["wurl"].ToString();
            }
            if (requestCity == LookupText(932))
            {
                url = "/" + wurl + LookupText(34754);
                if (requestType == LookupText(970))
                {
                    url = url + LookupText(34770);
                }
            }
            else
            {
                url = "/" + wurl + "/";
            }
            // With city set to 1, a city spelling in the URL and a category whose parent is 2, the
            // whole URL is replaced by '/wurl/' plus the spelling and LookupText(34782). Any
            // suffix added in the branch above is dropped.
            if (city == 1 && !string.IsNullOrEmpty(cityPinyin) && parentId == 2)
            {
                url = string.Concat(new string[]
                {
                    "/",
                    wurl,
                    "/",
                    cityPinyin,
                    LookupText(34782)
                });
            }
            return url;
        }
        public string linkurl(int city, int catid, int id)
        {
            return this.linkurl(city, catid.ToString(), id.ToString());
        }
        /// <summary>
        /// Builds an item link. The default form is '/wurl/id.html', so wurl 'news' with id 12
        /// gives '/news/12.html'.
        /// </summary>
        public string linkurl(int city, string catid, string id)
        {

            string url = "";
            string wurl = "";
            DataRow[] rows = dtcategory.Select("order_id=" + catid, orderBySqlkwf);
            if (rows.Length != 0)
            {
                wurl = rows[0]["wurl"].ToString();
            }
            string cityPinyin = this.citypinyin();
            if (requestCity == LookupText(932))
            {
                url = string.Concat(new string[]
                {
                    "/",
                    wurl,
                    "/",
                    id,
                    LookupText(34808)
                });
                if (requestType == LookupText(970))
                {
                    url = url + LookupText(34770);
                }
            }
            else
            {
                url = string.Concat(new string[]
                {
                    "/",
                    wurl,
                    "/",
                    id,
                    ".html"
                });
            }
            // Unlike the category overload, the city form here does not check the category's
            // parent. Any category gets '/wurl/' plus the spelling, LookupText(34832), the id and
            // '.html' when city is 1 and the URL carries a city.
            if (city == 1 && !string.IsNullOrEmpty(cityPinyin))
            {
                url = string.Concat(new string[]
                {
                    "/",
                    wurl,
                    "/",
                    cityPinyin,
                    LookupText(34832),
                    id,
                    ".html"
                });
            }
            return url;
        }
        /// <summary>
        /// Emits one list entry per configured city, linking to its lower-case spelling. When _key
        /// is 1, an extra empty li follows each link.
        /// </summary>
        public string citylist(int _key)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // cityPinyins[i] is read as the spelling of cities[i], so converting the whole
            // comma-joined string must keep its commas for the indices to line up. Unlike in the
            // constructor, empty entries are not removed here.
            string[] cities = this.chengshi.Split(new char[]
            {
                ','
            });
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(this.chengshi).ToLower().Split(new char[]
            {
                ','
            });
            if (this.chengshi.Contains(LookupText(34838)))
            {
                int cityIndex = Array.IndexOf<string>(cities, LookupText(34838));
                // The name may stand only inside a longer one, which is no entry of its own.
                if (cityIndex >= 0)
                {
                    cityPinyins[cityIndex] = LookupText(34846);
                }
            }
            for (int i = 0; i <= cities.Length - 1; i++)
            {
                stringBuilder.Append(LookupText(34864) + cityPinyins[i] + "/\">" + cities[i] + "</a></li>");
                if (_key == 1)
                {
                    stringBuilder.Append("<li class=\"chengshi\" id=\"city-choice\"></li>");
                }
                stringBuilder.Append(LookupText(34966) + cities[i]);
                stringBuilder.Append(LookupText(34972));
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Emits one entry per comma-separated hot word. A _key of 1 links to '/word/'; any other
        /// value links through siteurl and LookupText(35056).
        /// </summary>
        public string hotword(int _key)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] words = this.hotwords.Split(new char[]
            {
                ','
            });
            for (int i = 0; i <= words.Length - 1; i++)
            {
                if (_key == 1)
                {
                    stringBuilder.Append("<li><a href=\"/" + words[i] + "/\">" + words[i] + "</a></li>");
                }
                else
                {
                    stringBuilder.Append(LookupText(35020) + this.siteurl + LookupText(35056) + words[i] + "</a></li>");
                }
                stringBuilder.Append(LookupText(34966) + words[i]);
                stringBuilder.Append(LookupText(34972));
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Returns the LookupText(7894) column of the first custom-field row whose order_alias is
        /// 'diy_' plus the key, or an empty string when none matches. A single quote in the key
        /// breaks the filter expression.
        /// </summary>
        public string GetCustomField(string _key)
        {
            string result = "";
            DataRow[] rows = customFieldTable.Select("order_alias='diy_" + _key + "'");
            if (rows == null)
            {
                result = "";
            }
            else
            {
                if (rows.Length != 0)
                {
                    result = rows[0][LookupText(7894)].ToString();
                }
            }
            return result;
        }
        /// <summary>
        /// Reads /diy/&lt;key&gt;.html under the application root as UTF-8 text.
        /// </summary>
        public string ReadCustomTemplate(string _key)
        {
            return Common.Utils.FileToString(Common.Utils.GetMapPath("/diy/" + _key + ".html"), Encoding.UTF8);
        }
        /// <summary>
        /// Wraps site.year between imgurl and fixed texts; _key is not used.
        /// </summary>
        public string GetYearLogo(int _key)
        {
            return string.Concat(new string[]
            {
                    LookupText(35122),
                    this.imgurl,
                    LookupText(28702),
                    site.year,
                    LookupText(35266)
            });
        }
        /// <summary>
        /// Searches the cached type table for the first row whose order_type equals
        /// site.order_agenuserid and takes its text and URL from it. With no match, the two
        /// LookupText defaults stay. The text is written into the markup twice.
        /// </summary>
        public string jishuzhichi(int _key)
        {
            string linkText = LookupText(35392);
            string linkUrl = LookupText(35404);
            DataTable dataTable = syveNex.Core.DataCache.cachetodt("basic_orderctype");
            int agentId = site.order_agenuserid;
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if (Convert.ToInt32(dataTable.Rows[i]["order_type"]) == agentId)
                {
                    linkText = dataTable.Rows[i]["order_content"].ToString();
                    linkUrl = dataTable.Rows[i]["wurl"].ToString();
                    break;
                }
            }
            return string.Concat(new string[]
            {
                LookupText(35464),
                linkUrl,
                LookupText(35496),
                linkText,
                LookupText(35550),
                linkText,
                LookupText(34972)
            });
        }
        /// <summary>
        /// Returns fixed opening text followed by a script block that embeds site.cnzzcode as both
        /// the icon id and the script's id parameter.
        /// </summary>
        public string AnalyticsCode(int _key)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(LookupText(35558));
            stringBuilder.Append("\r\n<script type='text/javascript'>");
            // The browser picks the script's protocol from the page's own, and the markup it
            // writes is percent-encoded and decoded by unescape at run time.
            stringBuilder.Append("\r\n var cnzz_protocol = (('https:' == document.location.protocol) ? ' https://' : ' http://');document.write(unescape(\"%3Cspan id='cnzz_stat_icon_" + site.cnzzcode + "'%3E%3C/span%3E%3Cscript src='\" + cnzz_protocol + \"s19.cnzz.com/stat.php%3Fid%3D" + site.cnzzcode + "' type='text/javascript'%3E%3C/script%3E\"));");
            stringBuilder.Append("\r\n</script>");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Outputs site.icp twice. In city mode, the constructor has already wrapped this value in
        /// its prefix and suffix texts.
        /// </summary>
        public string IcpLicense(int _key)
        {
            return string.Concat(new string[]
            {
                LookupText(36220),
                site.icp,
                LookupText(36356),
                site.icp,
                LookupText(34972)
            });
        }
        /// <summary>
        /// The base address is imgurl unless serviceHost equals LookupText(1892), in which case
        /// serviceUrl is used with its trailing slashes trimmed. The site id and the stripped
        /// site.color are then joined into the markup.
        /// </summary>
        public string CustomerService(int _key)
        {
            string baseUrl = this.imgurl;
            if (this.serviceHost == LookupText(1892))
            {
                baseUrl = this.serviceUrl.TrimEnd(new char[]
                {
                    '/'
                });
            }
            return string.Concat(new object[]
            {
                LookupText(36394),
                baseUrl,
                LookupText(28702),
                site.order_id,
                LookupText(36470),
                site.color,
                LookupText(36504)
            });
        }
        public string tongji(int _key)
        {
            string code = LookupText(36530) + Common.Utils.MD5(site.order_id.ToString()) + LookupText(36504);
            return "";
        }
        /// <summary>
        /// Walks hotwords, as hotword does, not keysearchs. The two differ only in the text between
        /// siteurl and the word when _key is not 1.
        /// </summary>
        public string keysearch(int _key)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] words = this.hotwords.Split(new char[]
            {
                ','
            });
            for (int i = 0; i <= words.Length - 1; i++)
            {
                if (_key == 1)
                {
                    stringBuilder.Append("<li><a href=\"/" + words[i] + "/\">" + words[i] + "</a></li>");
                }
                else
                {
                    stringBuilder.Append(LookupText(35020) + this.siteurl + LookupText(36698) + words[i] + "</a></li>");
                }
                stringBuilder.Append(LookupText(34966) + words[i]);
                stringBuilder.Append(LookupText(34972));
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// The loop does not stop at the first hit, so when several spellings occur in the URL the
        /// last one in list order wins. Matching is by substring on the lower-cased raw URL. An
        /// empty entry, as from a trailing comma, matches every URL because Contains('') is true,
        /// and when it is last it leaves the result empty.
        /// </summary>
        public string citypinyin()
        {
            string pinyin = "";
            string rawUrl = this.Request.RawUrl.ToString().ToLower();
            string[] cities = this.chengshi.Split(new char[]
            {
                ','
            });
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(this.chengshi).ToLower().Split(new char[]
            {
                ','
            });
            if (this.chengshi.Contains(LookupText(34838)))
            {
                int cityIndex = Array.IndexOf<string>(cities, LookupText(34838));
                // The name may stand only inside a longer one, which is no entry of its own.
                if (cityIndex >= 0)
                {
                    cityPinyins[cityIndex] = LookupText(34846);
                }
            }
            for (int i = 0; i <= cityPinyins.Length - 1; i++)
            {
                if (rawUrl.Contains(cityPinyins[i]))
                {
                    pinyin = cityPinyins[i];
                }
            }
            return pinyin;
        }
        /// <summary>
        /// Matches like citypinyin but returns the city name at the same index. Because it reads
        /// the page's own Request, it can only be called once the page is handling a request.
        /// </summary>
        public string cityhanziname()
        {
            string name = "";
            string rawUrl = this.Request.RawUrl.ToString().ToLower();
            string[] cities = this.chengshi.Split(new char[]
            {
                ','
            });
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(this.chengshi).ToLower().Split(new char[]
            {
                ','
            });
            if (this.chengshi.Contains(LookupText(34838)))
            {
                int cityIndex = Array.IndexOf<string>(cities, LookupText(34838));
                // The name may stand only inside a longer one, which is no entry of its own.
                if (cityIndex >= 0)
                {
                    cityPinyins[cityIndex] = LookupText(34846);
                }
            }
            for (int i = 0; i <= cityPinyins.Length - 1; i++)
            {
                if (rawUrl.Contains(cityPinyins[i]))
                {
                    name = cities[i];
                }
            }
            return name;
        }
        /// <summary>
        /// Identical to cityhanziname except that it reads the URL through HttpContext.Current.
        /// That makes it the one usable from the constructor.
        /// </summary>
        public string cityhanzinamek()
        {
            string name = "";
            string rawUrl = HttpContext.Current.Request.RawUrl.ToString().ToLower();
            string[] cities = this.chengshi.Split(new char[]
            {
                ','
            });
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(this.chengshi).ToLower().Split(new char[]
            {
                ','
            });
            if (this.chengshi.Contains(LookupText(34838)))
            {
                int cityIndex = Array.IndexOf<string>(cities, LookupText(34838));
                // The name may stand only inside a longer one, which is no entry of its own.
                if (cityIndex >= 0)
                {
                    cityPinyins[cityIndex] = LookupText(34846);
                }
            }
            for (int i = 0; i <= cityPinyins.Length - 1; i++)
            {
                if (rawUrl.Contains(cityPinyins[i]))
                {
                    name = cities[i];
                }
            }
            return name;
        }
        /// <summary>
        /// Returns an entry of exterwrods chosen by the initial query value. The offset is the code
        /// point of its first character minus that of LookupText(920)'s first character. For
        /// example, an initial two code points past that base selects words[2]. An empty query
        /// value or an offset outside the list gives an empty string.
        /// </summary>
        public string CityInitial()
        {
            string result = "";
            string initial = Common.KRequest.GetString(LookupText(36722));
            if (string.IsNullOrEmpty(initial))
            {
                return result;
            }
            int baseChar = char.ConvertToUtf32(LookupText(920), 0);
            int offset = char.ConvertToUtf32(initial, 0) - baseChar;
            // When exterwrods does not contain LookupText(2472), the whole string is returned
            // regardless of the offset. Otherwise it is split on commas and indexed.
            if (!exterwrods.Contains(LookupText(2472)))
            {
                result = exterwrods;
            }
            else
            {
                string[] words = exterwrods.Split(new char[]
                {
                    ','
                });
                if (offset >= 0 && offset < words.Length)
                {
                    result = words[offset];
                }
            }
            return result;
        }
        /// <summary>
        /// Every numeric LookupText id in this class resolves through ResourceHost.StringTable, and
        /// the result is cast to string.
        /// </summary>
        internal static string LookupText(int id)
        {
            return (string)ResourceHost.StringTable.GetString(id);
        }
    }
}
