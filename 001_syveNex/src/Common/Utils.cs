/*
 * Static helpers with no instance state. The only shared fields are the precompiled regexes, the
 * list of mobile agent words and one Random, which Number locks because Random is not thread-safe.
 * The text helpers strip HTML or insert links by splitting content with the same tag regex. The
 * request helpers read HttpContext.Current, and writecache maps its path through GetMapPath before
 * it refreshes CacheHelper.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace Common
{
    /// <summary>
    /// 常用工具
    /// </summary>
    public class Utils
    {
        private static readonly Random random = new Random();
        /// <summary>
        /// A tag is any &lt; up to the next &gt;, with no check of what lies between; NoHTML
        /// removes these, and GetInnertLink uses them to separate text from markup.
        /// </summary>
        private static readonly Regex tagPattern = new Regex("<[^>]*>");
        /// <summary>
        /// The lazy .*? together with Singleline removes each script or style element, including
        /// bodies that span several lines. The \1 back-reference makes the closing tag match the
        /// opening name.
        /// </summary>
        private static readonly Regex scriptPattern = new Regex("<(script|style)[^>]*>.*?</\\1\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly string[] mobileAgents = { "android", "iphone", "ipod", "windows phone", "windows ce", "mobile", "symbian", "blackberry", "opera mini", "ucweb", "midp" };

        #region 类型转换
        /// <summary>
        /// 字符串转整数，不是整数时返回defaultValue
        /// </summary>
        public static int StrToInt(string text, int defaultValue)
        {
            int result;
            if (int.TryParse(text, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// 字符串转时间，不是时间时返回当前时间
        /// </summary>
        public static DateTime StrToDateTime(string text)
        {
            DateTime result;
            // DateTime.TryParse follows the current culture. Any failure, null included, returns
            // the moment of the call rather than a fixed value.
            if (DateTime.TryParse(text, out result))
            {
                return result;
            }
            return DateTime.Now;
        }
        #endregion

        #region 字符串
        /// <summary>
        /// 去掉HTML（脚本、样式和标签），&amp;nbsp;换成空格，并去掉首尾空白
        /// </summary>
        public static string NoHTML(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            // Scripts and styles must go first, because the plain tag pass would remove only their
            // tags and leave the code inside as text.
            text = scriptPattern.Replace(text, "");
            text = tagPattern.Replace(text, "");
            return text.Replace("&nbsp;", " ").Trim();
        }

        /// <summary>
        /// 去掉HTML后截取前length个字符
        /// </summary>
        public static string strvalue(string text, int length)
        {
            // Truncation counts UTF-16 characters after stripping, so strvalue("<b>Hello</b>
            // world", 5) gives "Hello".
            text = NoHTML(text);
            if (text.Length > length)
            {
                text = text.Substring(0, length);
            }
            return text;
        }

        /// <summary>
        /// URL编码（UTF-8）
        /// </summary>
        public static string UrlEncode(string text)
        {
            return HttpUtility.UrlEncode(text);
        }

        /// <summary>
        /// URL解码（UTF-8）
        /// </summary>
        public static string UrlDecode(string text)
        {
            return HttpUtility.UrlDecode(text);
        }

        /// <summary>
        /// MD5（UTF-8），32位小写十六进制
        /// </summary>
        public static string MD5(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder hex = new StringBuilder(32);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// digits位随机数字（可以0开头）
        /// </summary>
        public static string Number(int digits)
        {
            StringBuilder number = new StringBuilder(digits);
            // The lock keeps concurrent requests from using the shared Random at once. Each digit
            // is drawn independently from 0–9, so Number(4) may give "0073".
            lock (random)
            {
                for (int i = 0; i < digits; i++)
                {
                    number.Append(random.Next(10));
                }
            }
            return number.ToString();
        }

        /// <summary>
        /// 随机文件名：一个新GUID的MD5（32位小写十六进制）
        /// </summary>
        public static string GetRamCodemd5()
        {
            return MD5(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// 把content中前count处word（不在标签内、不在已有链接内）换成链接
        /// </summary>
        public static string GetInnertLink(string content, string word, string title, string url, string target, int count)
        {
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(word) || count <= 0)
            {
                return content;
            }
            // The link is built once and reused for every replacement, and its text is word
            // itself, so the visible text stays the same.
            string link = "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" title=\"" + HttpUtility.HtmlAttributeEncode(title) + "\""
                + (string.IsNullOrEmpty(target) ? "" : " target=\"" + HttpUtility.HtmlAttributeEncode(target) + "\"") + ">" + word + "</a>";
            StringBuilder result = new StringBuilder(content.Length + link.Length * count);
            bool inLink = false;
            int position = 0;
            // Walks the content tag by tag. Text between tags goes to AppendText with the current
            // inLink state, then the tag is copied unchanged and may flip inLink. This keeps words
            // inside <a>…</a>, and words within tag attributes, from being linked.
            foreach (Match tag in tagPattern.Matches(content))
            {
                AppendText(result, content.Substring(position, tag.Index - position), word, link, inLink, ref count);
                result.Append(tag.Value);
                if (Regex.IsMatch(tag.Value, "^<a[\\s>]", RegexOptions.IgnoreCase))
                {
                    inLink = true;
                }
                else if (Regex.IsMatch(tag.Value, "^</a\\s*>", RegexOptions.IgnoreCase))
                {
                    inLink = false;
                }
                position = tag.Index + tag.Length;
            }
            // The text after the last tag still needs a pass. Because count is passed by ref, the
            // limit is shared by all segments.
            AppendText(result, content.Substring(position), word, link, inLink, ref count);
            return result.ToString();
        }

        private static void AppendText(StringBuilder result, string text, string word, string link, bool inLink, ref int count)
        {
            if (inLink)
            {
                result.Append(text);
                return;
            }
            int start = 0;
            int found;
            // The search is ordinal and case-sensitive, and start moves past each replacement, so
            // an inserted link is never rescanned. With count 2, the text "a x b x c x" and the
            // word "x", two links are inserted and the third x stays plain.
            while (count > 0 && (found = text.IndexOf(word, start, StringComparison.Ordinal)) >= 0)
            {
                result.Append(text, start, found - start);
                result.Append(link);
                start = found + word.Length;
                count--;
            }
            result.Append(text, start, text.Length - start);
        }
        #endregion

        #region 请求
        /// <summary>
        /// 按User-Agent判断是否手机访问
        /// </summary>
        public static bool IsMobileDevice()
        {
            // UserAgent is null when the header is absent. Matching is a lowercase substring test,
            // so any agent containing "mobile" counts.
            string agent = HttpContext.Current.Request.UserAgent;
            if (string.IsNullOrEmpty(agent))
            {
                return false;
            }
            agent = agent.ToLower();
            foreach (string mobile in mobileAgents)
            {
                if (agent.Contains(mobile))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 读Cookie。key为空时取整个值，否则取子键key的值；不存在时返回空字符串
        /// </summary>
        public static string GetCookie(string name, string key)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            if (cookie == null)
            {
                return "";
            }
            // With a key, the cookie is read as name=value pairs and only that sub-value is
            // returned. Both paths URL-decode, so a value written by WriteCookie comes back as it
            // was written.
            string value = string.IsNullOrEmpty(key) ? cookie.Value : cookie[key];
            return value == null ? "" : UrlDecode(value);
        }

        /// <summary>
        /// 写Cookie，minutes分钟后过期（负数即删除）
        /// </summary>
        public static void WriteCookie(string name, string value, int minutes)
        {
            HttpCookie cookie = new HttpCookie(name, UrlEncode(value));
            cookie.Expires = DateTime.Now.AddMinutes(minutes);
            HttpContext.Current.Response.AppendCookie(cookie);
        }
        #endregion

        #region 文件
        /// <summary>
        /// 网站根目录下的路径转物理路径（有无开头的"/"都一样，结尾的"/"保留）。
        /// 不在网站中运行时以当前目录为根
        /// </summary>
        public static string GetMapPath(string path)
        {
            string relative = path.TrimStart('/');
            string fullPath = null;
            if (HostingEnvironment.IsHosted)
            {
                fullPath = HostingEnvironment.MapPath("~/" + relative);
            }
            // Mono answers null outside a request (no HttpContext.Current); the site root is then
            // the application's physical path.
            if (fullPath == null)
            {
                string root = HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : Directory.GetCurrentDirectory();
                // The fallback joins the root with the path after swapping / for the system
                // separator; on Linux, the root /srv/site with "img/a.png" gives
                // /srv/site/img/a.png.
                fullPath = Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
            }
            // Whichever branch produced fullPath, an input ending in / yields a result ending in a
            // separator.
            if (path.EndsWith("/") && !fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullPath += Path.DirectorySeparatorChar;
            }
            return fullPath;
        }

        /// <summary>
        /// 写文本文件（UTF-8，覆盖）
        /// </summary>
        public static void WriteText(string path, string text)
        {
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        /// <summary>
        /// 读文本文件，文件不存在时返回空字符串
        /// </summary>
        public static string FileToString(string path, Encoding encoding)
        {
            // A missing file gives "" instead of FileNotFoundException; other I/O errors still
            // throw.
            if (!File.Exists(path))
            {
                return "";
            }
            return File.ReadAllText(path, encoding);
        }

        /// <summary>
        /// 删除文件夹及其中的全部内容
        /// </summary>
        public static void DelectDir(string path)
        {
            Directory.Delete(path, true);
        }

        /// <summary>
        /// 写数据缓存：JSON写入网站根目录下的 name.ashx，并刷新同名缓存项（syveNex.Core.DataCache.cachetodt 读回）
        /// </summary>
        public static void writecache(string name, string json)
        {
            // The file is written before the cache entry, so if writing throws, the cache keeps
            // its previous value.
            WriteText(GetMapPath("/" + name + ".ashx"), json);
            CacheHelper.Insert(name, json);
        }
        #endregion

        #region 页面
        /// <summary>
        /// 用皮肤skin的模板 /templates/TT/{skin}/{page} 生成页面：page "list.html" 生成
        /// /aspx/{skin}/list.aspx，继承 ui.page.list（show 页继承 ui.page.ArticlePage）
        /// </summary>
        public static void create_ui_tpl(string skin, string page)
        {
            string name = Path.GetFileNameWithoutExtension(page);
            string inherit = name == "show" ? "ui.page.ArticlePage" : "ui.page." + name;
            PageTemplate.GetTemplate_ui("/", "templates/", skin, page, name + ".aspx", inherit, "aspx/" + skin + "/", "", "", 1);
        }

        /// <summary>
        /// 分页链接HTML。第n页的地址为 /list_{catid}_{n}.html（有城市拼音时为 /{cityPinyin}/list_{catid}_{n}.html）；
        /// 当前页前后共显示width个页码，只有一页时返回空字符串
        /// </summary>
        public static string OutPageList(int catid, int pageSize, int pageIndex, int total, string cityPinyin, int width)
        {
            // A pageSize of 0 or less counts as no pages, so the method returns "" instead of
            // dividing by zero.
            int pageCount = pageSize > 0 ? (total + pageSize - 1) / pageSize : 0;
            if (pageCount <= 1)
            {
                return "";
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            if (pageIndex > pageCount)
            {
                pageIndex = pageCount;
            }
            string prefix = "/" + (string.IsNullOrEmpty(cityPinyin) ? "" : cityPinyin + "/") + "list_" + catid + "_";
            // The window starts width/2 before the current page and is capped at the last page,
            // then pulled back so it still spans width pages. With 20 pages, width 5 and page 19,
            // first is 17 and last is 20, so first moves back to 16.
            int first = Math.Max(1, pageIndex - width / 2);
            int last = Math.Min(pageCount, first + width - 1);
            first = Math.Max(1, last - width + 1);

            StringBuilder html = new StringBuilder();
            // On the first and last pages, previous and next become disabled spans, so the pager
            // keeps the same shape.
            html.Append(pageIndex > 1 ? PageLink(prefix, pageIndex - 1, "上一页") : "<span class=\"disabled\">上一页</span>");
            // Page 1 and an ellipsis appear only when the window does not already reach them. With
            // first at 3 the output is 1, ..., 3; with first at 2 it is 1, 2 with no gap.
            if (first > 1)
            {
                html.Append(PageLink(prefix, 1, "1"));
                if (first > 2)
                {
                    html.Append("<span>...</span>");
                }
            }
            for (int i = first; i <= last; i++)
            {
                html.Append(i == pageIndex ? "<span class=\"current\">" + i + "</span>" : PageLink(prefix, i, i.ToString()));
            }
            if (last < pageCount)
            {
                if (last < pageCount - 1)
                {
                    html.Append("<span>...</span>");
                }
                html.Append(PageLink(prefix, pageCount, pageCount.ToString()));
            }
            html.Append(pageIndex < pageCount ? PageLink(prefix, pageIndex + 1, "下一页") : "<span class=\"disabled\">下一页</span>");
            return html.ToString();
        }

        private static string PageLink(string prefix, int page, string text)
        {
            // Every page, page 1 included, uses the numbered form; the prefix /bj/list_3_ with
            // page 2 gives /bj/list_3_2.html.
            return "<a href=\"" + prefix + page + ".html\">" + text + "</a>";
        }
        #endregion
    }
}
