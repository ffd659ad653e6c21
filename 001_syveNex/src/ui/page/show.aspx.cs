/*
 * Builds an article page. On Init it loads the article named in the query string from the cached
 * content table and swaps its stored content for a per-article template. It then rewrites the
 * title, SEO title and thumbnail, and can add keyword links, all on the shared model field. The
 * other methods read that model together with the inherited dtcontent and dtcategory tables. They
 * produce photo lists, custom fields, previous and next links, related city, service and tag
 * links, a breadcrumb and related content, so ShowArticle must run before any of them. All literal
 * text comes from LookupText by index, and the linkurl overloads choose the URL form from
 * requestCity, requestType and the current city spelling.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Collections.Generic;
using Common;
using DBUtility;
using Newtonsoft.Json;

namespace ui.page
{
    public class ArticlePage : BasePage
    {
        /// <summary>
        /// Set from the query string in ShowArticle and reused by get_prevandnext_article as the
        /// current article number.
        /// </summary>
        protected int id;
        /// <summary>
        /// Null until ShowArticle assigns the first matching row, and every helper below
        /// dereferences it.
        /// </summary>
        protected model.s_content model;

        protected override void ShowPage()
        {
            // Only subscribes the handler, so this must run before the page raises Init or the
            // article is never loaded.
            this.Init += new EventHandler(ShowArticle);
        }

        private void ShowArticle(object sender, EventArgs e)
        {
            string template, pic, strOrder, categoryName, title, seotitle, content;
            List<model.s_content> modelList;
            DataRow[] dr;
            DataTable dt;
            DataTable dtlink;
            string linkWord, linkUrl;

            id = KRequest.GetQueryInt(LookupText(1884));
            strOrder = CityInitial();
            catid = KRequest.GetQueryInt(LookupText(11846));

            modelList = new List<model.s_content>();
            modelList.Add(model);
            topid = label.Gettopid(catid, dtcategory);
            categoryName = label.Getcatname(catid, dtcategory);

            // The filter is a fixed prefix followed by the numeric id, and rows are ordered by the
            // inherited orderBySql; an empty match sends the client to a fixed redirect target.
            dr = dtcontent.Select(LookupText(1898) + id, orderBySql);
            if (dr.Length == 0)
            {
                this.Response.Redirect(LookupText(37282) + Utils.UrlEncode(LookupText(37314)));
            }

            // The template comes from a separate database query keyed by the same id, and the code
            // reads the first row of the first table directly, so that query has to return a row.
            template = DbHelperSQL.Query(LookupText(37330) + id).Tables[0].Rows[0][LookupText(7894)].ToString();
            // Replace changes every occurrence of the marker, each becoming imgurl wrapped in two
            // fixed pieces of text.
            template = template.Replace(LookupText(36742), LookupText(36770) + imgurl + LookupText(36784));

            if (dr.Length == 0)
            {
                HttpContext.Current.Response.Redirect(LookupText(37282) + Utils.UrlEncode(LookupText(37556)));
                return;
            }

            // The selected rows are copied into their own table so ModelHandler can fill a list,
            // and only the first model is kept.
            dt = RowsToTable(dr);
            modelList = new Common.ModelHandler<model.s_content>().FillModel(dt);
            model = modelList[0];
            // yuantitle keeps the stored title before the city name and strOrder are added, and
            // the SEO title and related-link methods start from it.
            model.yuantitle = model.title;

            title = model.title;
            pic = model.thumb;
            // Example: cityname "A", stored title "T" and strOrder "O" give the displayed title
            // "ATO".
            if (!string.IsNullOrEmpty(cityname))
            {
                title = cityname + title;
            }
            if (!string.IsNullOrEmpty(strOrder))
            {
                title = title + strOrder;
            }
            // A thumb is prefixed with imgurl only when there is one and it lacks the marker text.
            // This keeps a thumb that already carries it from being prefixed a second time.
            if (!string.IsNullOrEmpty(pic) && !pic.Contains(LookupText(8424)))
            {
                model.thumb = imgurl + pic;
            }
            model.title = title;

            // In both branches the stored content is replaced by the template; only when
            // requestCity equals the LookupText(932) text is a fixed fragment containing the id
            // appended.
            if (requestCity == LookupText(932))
            {
                model.content = template + LookupText(37428) + id + LookupText(37486);
            }
            else
            {
                model.content = template;
            }
            model.catname = categoryName;

            // The stored seotitle wins when present. Otherwise preendword is put before the plain
            // title when preendWordtype is 0 and after it for any other type. Example: title "T"
            // and word "P" give "PT" or "TP".
            seotitle = model.yuantitle;
            if (!string.IsNullOrEmpty(model.seotitle))
            {
                seotitle = model.seotitle;
            }
            else if (!string.IsNullOrEmpty(model.preendword))
            {
                if (model.preendWordtype == 0)
                {
                    seotitle = model.preendword + seotitle;
                }
                else
                {
                    seotitle = seotitle + model.preendword;
                }
            }
            if (!string.IsNullOrEmpty(cityname))
            {
                seotitle = cityname + LookupText(36734) + seotitle;
            }
            // A fixed separator and the site's company text are appended in every case, after the
            // optional city prefix.
            model.seotitle = seotitle + LookupText(29414) + BasePage.site.order_company;

            content = model.content;
            // Keyword linking runs only when neilian is exactly 1 and there is content; otherwise
            // the content set above is final.
            if (model.neilian != 1 || string.IsNullOrEmpty(content))
            {
                return;
            }

            // Each cached row supplies a keyword and its URL, and rows are applied in table order.
            dtlink = syveNex.Core.DataCache.cachetodt(LookupText(37528));
            int iCount = 0;
            while (iCount < dtlink.Rows.Count)
            {
                linkWord = dtlink.Rows[iCount][LookupText(2878)].ToString();
                linkUrl = dtlink.Rows[iCount][LookupText(1932)].ToString();
                // This is checked before each keyword row. The loop stops once the content holds
                // two or more occurrences of the marker, so later keywords are not linked after
                // that point.
                if (CountOccurrences(content, LookupText(34972)) >= 2)
                {
                    break;
                }
                // Rows with an empty URL, or whose keyword is absent from the current content, are
                // skipped; each replacement feeds the next iteration's content.
                if (!string.IsNullOrEmpty(linkUrl) && content.Contains(linkWord))
                {
                    content = Utils.GetInnertLink(content, linkWord, linkWord, linkUrl, LookupText(37540), 1);
                }
                iCount++;
            }
            // Only reached on the linking path, which writes the linked text back to the model.
            model.content = content;
        }

        private static int CountOccurrences(string text, string word)
        {
            // Counts by removing every occurrence and dividing the lost length by the word length.
            // Example: "abXabYab" with "ab" leaves "XY", so (8 - 2) / 2 = 3.
            if (text.Contains(word))
            {
                string rest = text.Replace(word, "");
                return (text.Length - rest.Length) / word.Length;
            }
            return 0;
        }

        #region 解析别名函数
        protected DataTable get_article_photos()
        {
            // With no photos the table is returned without any column; otherwise it has one column
            // and one row per image.
            DataTable result = new DataTable();
            string photos = model.photos;
            string[] arrphotos;
            if (string.IsNullOrEmpty(photos))
            {
                return result;
            }
            result.Columns.Add(LookupText(37598), Type.GetType(LookupText(13036)));
            // Without the separator marker the whole value is treated as one image, giving a
            // single row prefixed with imgurl.
            if (!photos.Contains(LookupText(2472)))
            {
                result.Rows.Add(new object[0]);
                result.Rows[0][LookupText(37598)] = imgurl + photos;
                return result;
            }

            // Each comma-separated piece becomes one row, prefixed with imgurl, in the original
            // order.
            arrphotos = photos.Split(',');
            for (int i = 0; i < arrphotos.Length; i++)
            {
                result.Rows.Add(new object[0]);
                result.Rows[i][LookupText(37598)] = imgurl + arrphotos[i];
            }
            return result;
        }

        protected DataTable get_article_fields()
        {
            DataTable result = new DataTable();
            string field = "";
            string itemvalue = "";
            result.Columns.Add(LookupText(26716), Type.GetType(LookupText(13036)));
            result.Columns.Add(LookupText(20364), Type.GetType(LookupText(13036)));
            result.Columns.Add(LookupText(37628), Type.GetType(LookupText(13036)));
            // The cached model-fields table maps stored column names to the label placed in the
            // first result column.
            DataTable ModelFieldsTable = syveNex.Core.DataCache.cachetodt(LookupText(32424));

            // The stored fields text is wrapped in fixed text before being parsed as a JSON table,
            // and anything of two characters or fewer yields the empty three-column table.
            field = LookupText(34702) + model.fields + LookupText(34708);
            if (string.IsNullOrEmpty(field) || field.Length <= 2)
            {
                return result;
            }

            // Only the first row of the parsed table is read, and each of its columns becomes one
            // result row.
            DataTable jsonTable = JsonConvert.DeserializeObject<DataTable>(field);

            foreach (DataColumn item in jsonTable.Columns)
            {
                string columnName = item.ColumnName;
                DataRow[] drTemp = ModelFieldsTable.Select(LookupText(37654) + columnName + LookupText(1878), "");
                // The last matching row sets itemvalue. When no row matches, itemvalue is empty.
                itemvalue = "";
                for (int j = 0; j < drTemp.Length; j++)
                {
                    itemvalue = drTemp[j][LookupText(26716)].ToString();
                }
                // Each result row holds the looked-up label, the JSON column name and that
                // column's value from the first JSON row.
                DataRow dr = result.NewRow();
                dr[0] = itemvalue;
                dr[1] = columnName;
                dr[2] = jsonTable.Rows[0][item.ColumnName].ToString();
                result.Rows.Add(dr);
            }
            return result;
        }

        protected string get_prevandnext_article(int type, string defaultvalue)
        {
            // A type of -1 picks one comparison and sort order, and any other value picks the
            // other pair.
            string nextOrPrevious = type == -1 ? LookupText(37684) : LookupText(34966);
            string categoryFilter = LookupText(37690) + model.catid;
            string sortOrder = type == -1 ? LookupText(1786) : LookupText(23284);

            // Candidates are limited to the current article's category, and the filter compares
            // against the current id.
            DataRow[] dr = dtcontent.Select(LookupText(37716) + nextOrPrevious + id + categoryFilter, sortOrder);
            if (dr == null || dr.Length == 0)
            {
                return defaultvalue;
            }
            // Only the first row under the chosen sort is linked, and its text column becomes the
            // link text.
            return LookupText(37726)
                + linkurl(1, model.catid.ToString(), Convert.ToString(dr[0][LookupText(1884)]))
                + LookupText(35550)
                + dr[0][LookupText(2878)]
                + LookupText(34972);
        }

        /// <summary>
        /// 相关城市
        /// </summary>
        public string relatedcity(int _key)
        {
            // Builds one link per configured city that does not already appear in the plain title;
            // _key 1 inserts an extra fixed fragment into each link.
            string title = model.yuantitle;
            int articleId = model.id;
            StringBuilder cat = new StringBuilder();
            string[] chengshiarray = chengshi.Split(',');
            // The spelled list is split separately, so its indexes line up with chengshiarray only
            // if the conversion keeps the same comma-separated parts.
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(chengshi).ToLower().Split(',');

            // One listed city gets a fixed spelling in place of the converted one.
            if (chengshi.Contains(LookupText(34838)))
            {
                int index = Array.IndexOf(chengshiarray, LookupText(34838));
                cityPinyins[index] = LookupText(34846);
            }

            title = Utils.NoHTML(title);
            string restTitle = title;
            // Each pass starts again from title, so only the last matching city is removed.
            // Example: list "X,Y" and title "XYa" give "Ya", then "Xa".
            for (int i = 0; i <= chengshiarray.Length - 1; i++)
            {
                if (title.Contains(chengshiarray[i]))
                {
                    restTitle = title.Replace(chengshiarray[i], "");
                }
            }

            for (int i = 0; i <= chengshiarray.Length - 1; i++)
            {
                if (title.Contains(chengshiarray[i]))
                {
                    continue;
                }
                cat.Append(LookupText(37726) + cityPinyins[i] + LookupText(34832) + articleId + LookupText(37748));
                if (_key == 1)
                {
                    cat.Append(LookupText(34932));
                }
                cat.Append(LookupText(34966) + chengshiarray[i] + restTitle);
                cat.Append(LookupText(34972));
            }

            return cat.ToString();
        }

        /// <summary>
        /// 相关科室
        /// </summary>
        public string relatedservice(int _key)
        {
            // Builds service links for the current city from exterwrods, using the title with one
            // city name removed as the link text base.
            string title = model.yuantitle;
            // Link suffixes are characters counted up from the first code point of this text.
            int firstChar = char.ConvertToUtf32(LookupText(920), 0);
            string cityPinyin = citypinyin();
            int articleId = model.id;
            StringBuilder cat = new StringBuilder();
            string[] chengshiarray = chengshi.Split(',');
            string[] cityPinyins = ChineseToSpell.ConvertToAllSpell(chengshi).ToLower().Split(',');

            if (chengshi.Contains(LookupText(34838)))
            {
                int cityIndex = Array.IndexOf(chengshiarray, LookupText(34838));
                cityPinyins[cityIndex] = LookupText(34846);
            }

            // If the current city spelling is not listed, index is -1, so the links carry no city
            // name and no city path.
            int index = Array.IndexOf(cityPinyins, cityPinyin);
            string restTitle = title;
            for (int i = 0; i <= chengshiarray.Length - 1; i++)
            {
                if (title.Contains(chengshiarray[i]))
                {
                    restTitle = title.Replace(chengshiarray[i], "");
                }
            }

            string cityName = "";
            string cityPath = "";
            if (index > -1)
            {
                cityName = chengshiarray[index];
                cityPath = cityPinyin + LookupText(34832);
            }

            // An empty exterwrods returns an empty string, and a value without the separator
            // marker yields exactly one link without a suffix character.
            if (!exterwrods.Contains(LookupText(2472)))
            {
                if (string.IsNullOrEmpty(exterwrods))
                {
                    return cat.ToString();
                }
                cat.Append(LookupText(37726) + cityPath + articleId + LookupText(37796));
                if (_key == 1)
                {
                    cat.Append(LookupText(34932));
                }
                cat.Append(LookupText(34966) + cityName + restTitle + exterwrods);
                cat.Append(LookupText(34972));
                return cat.ToString();
            }

            string[] exterwordsarray = exterwrods.Split(',');
            for (int i = 0; i <= exterwordsarray.Length - 1; i++)
            {
                // The i-th word gets the character firstChar + i, so the third word uses firstChar
                // + 2.
                string linkword = char.ConvertFromUtf32(firstChar + i);
                cat.Append(LookupText(37726) + cityPath + articleId + LookupText(34832) + linkword + LookupText(37748));
                if (_key == 1)
                {
                    cat.Append(LookupText(34932));
                }
                cat.Append(LookupText(34966) + cityName + restTitle + exterwordsarray[i]);
                cat.Append(LookupText(34972));
            }
            return cat.ToString();
        }

        /// <summary>
        /// 相关字词
        /// </summary>
        public string relatedwords(int _key)
        {
            string tags = model.tags;
            StringBuilder cat = new StringBuilder();
            // Tags without the separator marker, including a single tag, produce no links at all.
            if (string.IsNullOrEmpty(tags) || !tags.Contains(LookupText(2472)))
            {
                return cat.ToString();
            }
            string[] exterwordsarray = tags.Split(',');
            for (int i = 0; i <= exterwordsarray.Length - 1; i++)
            {
                cat.Append(LookupText(37848) + Utils.UrlEncode(exterwordsarray[i]) + LookupText(37748));
                if (_key == 1)
                {
                    cat.Append(LookupText(34932));
                }
                cat.Append(LookupText(34966) + exterwordsarray[i]);
                cat.Append(LookupText(34972));
            }
            return cat.ToString();
        }

        /// <summary>
        /// 导航
        /// </summary>
        public string navigation(int _key)
        {
            // Produces a breadcrumb: a fixed home entry, then the category's ancestors from the
            // outermost down, then the category itself, all formatted with a cityPath chosen from
            // requestCity and requestType.
            string temp = string.Empty;
            string cityPath = "";
            if (requestCity == LookupText(932))
            {
                cityPath = LookupText(32462);
            }
            if (requestType == LookupText(970))
            {
                cityPath = cityPath + LookupText(34770);
            }
            temp = temp + string.Format(LookupText(36802), cityPath);

            string path = string.Empty;
            int categoryId = model.catid;
            DataRow[] dr = dtcategory.Select(LookupText(36890) + categoryId + LookupText(1878));
            // An unknown category returns only the home entry.
            if (dr == null || dr.Length == 0)
            {
                return temp;
            }

            string parentId = dr[0][LookupText(8404)].ToString();
            // The walk climbs parent ids until one equals the LookupText(1892) text or has no row,
            // and each ancestor is prepended, so the outermost ancestor ends up first.
            while (parentId != LookupText(1892))
            {
                DataRow[] parentRows = dtcategory.Select(LookupText(36890) + parentId + LookupText(1878));
                if (parentRows == null || parentRows.Length == 0)
                {
                    break;
                }
                DataRow parent = parentRows[0];
                string parentName = parent[LookupText(8352)].ToString();
                string parentUrl = LookupText(1128) + parent[LookupText(1932)].ToString() + LookupText(1128);
                path = string.Format(LookupText(37886), parentUrl, parentName, cityPath) + path;
                parentId = parentRows[0][LookupText(8404)].ToString();
            }

            // Four characters are cut at the last occurrence of the LookupText(36986) text, which
            // lies in the entry closest to the current category.
            int index = path.LastIndexOf(LookupText(36986));
            if (index > -1)
            {
                path = path.Remove(index, 4);
            }
            temp = temp + path;
            temp = temp + string.Format(LookupText(36998),
                LookupText(1128) + dr[0][LookupText(1932)].ToString() + LookupText(1128),
                dr[0][LookupText(8352)].ToString(),
                cityPath);
            return temp;
        }

        /// <summary>
        /// 相关内容调用
        /// </summary>
        protected DataTable get_related_content(int modelid, int top)
        {
            // A top of 0 becomes 10, and the result is cut to that many rows by label.SelectTop.
            if (top == 0)
            {
                top = 10;
            }
            string labelsql = "";
            // The filter combines the model id argument with the article's coreword, inserted
            // three times into fixed text.
            labelsql = LookupText(37088) + modelid
                + LookupText(37112) + model.coreword
                + LookupText(37160) + model.coreword
                + LookupText(37202) + model.coreword
                + LookupText(37250);

            DataRow[] datas = dtcontent.Select(labelsql, LookupText(22482));
            DataTable result = dtcontent.Clone();

            for (int i = 0; i < datas.Length; i++)
            {
                DataRow dr = datas[i];
                string thumb = dr[LookupText(20386)].ToString();
                // dr belongs to dtcontent itself, so the imgurl prefix is written into the shared
                // table before the row is copied into the clone.
                if (!thumb.Contains(LookupText(8424)) && !string.IsNullOrEmpty(thumb))
                {
                    dr[LookupText(20386)] = imgurl + thumb;
                }
                result.ImportRow(dr);
            }
            return label.SelectTop(top, result);
        }

        private DataTable RowsToTable(DataRow[] rows)
        {
            // Returns null for no rows; otherwise it returns a table with the source schema
            // holding copies of the rows.
            if (rows == null || rows.Length == 0)
            {
                return null;
            }
            DataTable result = rows[0].Table.Clone();
            for (int i = 0; i < rows.Length; i++)
            {
                result.ImportRow(rows[i]);
            }
            return result;
        }

        #endregion

        #region 获取相关地区,生成该二级城市地区,本身连接地层级生成生成+城市
        /// <summary>
        /// Builds a category URL. With requestCity equal to the LookupText(932) text it uses one
        /// suffix, extended further when requestType matches; otherwise it uses a plain form.
        /// </summary>
        public string linkurl(int city, int catid)
        {
            string urlstring = "";
            string cityPinyin = citypinyin();
            if (requestCity == LookupText(932))
            {
                urlstring = LookupText(1128) + catid + LookupText(34754);
                if (requestType == LookupText(970))
                {
                    urlstring = urlstring + LookupText(34770);
                }
            }
            else
            {
                urlstring = LookupText(1128) + catid + LookupText(1128);
            }

            // When city is 1 and a city spelling exists, this form replaces whatever was built
            // above.
            if (city == 1 && !string.IsNullOrEmpty(cityPinyin))
            {
                urlstring = LookupText(1128) + catid + LookupText(1128) + cityPinyin + LookupText(34782);
            }
            return urlstring;
        }
        #endregion

        #region 获取相关地区,生成该二级城市地区,本身连接地层级生成生成+城市
        /// <summary>
        /// Same choice as the category overload, but the URL also carries the article id.
        /// </summary>
        public string linkurl(int city, int catid, int id)
        {
            string urlstring = "";
            string cityPinyin = citypinyin();
            if (requestCity == LookupText(932))
            {
                urlstring = LookupText(1128) + catid + LookupText(1128) + id + LookupText(34808);
                if (requestType == LookupText(970))
                {
                    urlstring = urlstring + LookupText(34770);
                }
            }
            else
            {
                urlstring = LookupText(1128) + catid + LookupText(1128) + id + LookupText(1262);
            }

            if (city == 1 && !string.IsNullOrEmpty(cityPinyin))
            {
                // The city form puts the city spelling between the category and the id and ignores
                // requestType.
                urlstring = LookupText(1128) + catid + LookupText(1128) + cityPinyin + LookupText(34832) + id + LookupText(1262);
            }
            return urlstring;
        }
        #endregion

        private new static string LookupText(int index)
        {
            // Hides the inherited member of the same name and reads the entry at the given index
            // from ResourceHost.StringTable; the as cast yields null if that entry is not a
            // string.
            return ResourceHost.StringTable.GetString(index) as string;
        }
    }
}
