/*
 * Builds a page from a UTF-8 template file stored under the site. Each panel comment in the
 * template is rewritten into a placeholder, and custom tags are normalized. The text is then split
 * into parts, and each part goes through RenderTemplate. A call at the top nesting level also
 * writes a generated page file under the build folder. A static constructor compiles the shared
 * Patterns array once, and GetTemplate reads its entries by index.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using HtmlAgilityPack;
using ServiceStack.Text;

namespace Common
{
    /// <summary>
    /// 网站页面转换类
    /// </summary>
    public abstract partial class PageTemplate
    {
        /// <summary>
        /// GetTemplate reads entries 2 and 3 by position, so the order of the pattern list must be
        /// kept.
        /// </summary>
        public static Regex[] Patterns;
        static PageTemplate()
        {
            // Paired tags use a lazy .+?, so each match ends at the nearest closing tag. With
            // RegexOptions.None the dot does not cross a line break, so a paired block must sit on
            // one line to match.
            string[] pattern = new string[] { "{MIVERO:HOME/}", "{MIVERO:HOME_URL/}", "{MIVERO:CHANNEL.*?/}", "{MIVERO:INCLUDE.*?/}", "{MIVERO:LABEL.*?/}", "{MIVERO:ARTICLE.*?/}", "{MIVERO:IMAGE.*?/}", "{MIVERO:PAGE.*?/}", "{MIVERO:DOWN.*?/}",
            "{MIVERO:OPTION.*?/}","{MIVERO:BINDOPTION.*?/}", "{MIVERO:BIND.*?/}", "{MIVERO:LIST.*?}.+?{/MIVERO:LIST}", "{MIVERO:YEAR/}", "{MIVERO:MONTH/}", "{MIVERO:DAY/}",  "{MIVERO:PHOTO.*?}.+?{/MIVERO:PHOTO}",
            "{MIVERO:HTMLTEMPLATE.*?}.+?{/MIVERO:HTMLTEMPLATE}", "{MIVERO:HTML.*?}.+?{/MIVERO:HTML}", "{MIVERO:SECLISTTEMPLATE.*?}.+?{/MIVERO:SECLISTTEMPLATE}", "{MIVERO:BLOGINFO/}",
            "{MIVERO:HTMLPAGE.*?}.+?{/MIVERO:HTMLPAGE}", "{MIVERO:HTMLPAGEONLY.*?}.+?{/MIVERO:HTMLPAGEONLY}", "{MIVERO:READNUM/}", "{MIVERO:CONTENT/}", "{MIVERO:BLOGWELCOME/}", "{MIVERO:BLOGLEFTINFO/}",
            "{MIVERO:BLOGMUSIC/}", "{MIVERO:BLOGVODEO/}", "{MIVERO:BLOGRIGHTINFO/}","{MIVERO:PARENTTITLE/}","{MIVERO:TITLE/}","{MIVERO:LINKS/}","{MIVERO:LINKSDIV/}","{MIVERO:CLASSADVERTISMENT.*?/}","{MIVERO:CLASSADVERTISMENT.*?}.+?{/MIVERO:CLASSADVERTISMENT}",
            (string)BoxValue(112312), (string)BoxValue(112366), (string)BoxValue(112420)};

            RegexOptions options = RegexOptions.None;
            Patterns = new Regex[pattern.Length];
            for (int k = 0; k < pattern.Length; k++)
            {
                Patterns[k] = new Regex(pattern[k], options);
            }

        }
        /// <summary>
        /// 得到模板文件的输出，是解析后的内容
        /// </summary>
        /// <param name="tempPath">模板路径</param>
        /// <param name="templet">模板文件名</param>
        /// <param name="fromPage">来源地址</param>
        /// <param name="inherit">最后生成的内容框架</param>
        /// <param name="buildPath">生成路径</param>
        /// <param name="skinName">当前HTML标识</param>
        /// <returns></returns>
        public static string GetTemplate(string sitePath, string tempPath, string skinName, string templet, string fromPage, string inherit, string buildPath, string channelName, string pageSize, int nest)
        {
            // This builder's Capacity is also passed into the written page at the format call
            // below.
            StringBuilder templateString = new StringBuilder(220000);
            string templateFile = HttpContext.Current.Server.MapPath(string.Format((string)BoxValue(112626), sitePath, tempPath, skinName, templet));
            // A value below 1 counts as the top level, the only level that writes a file. Depths
            // above 5 return an empty string, which bounds the nesting passed on to
            // RenderTemplate.
            if (nest < 1)
            {
                nest = 1;
            }
            else if (nest > 5)
            {
                return "";
            }
            // A missing template gives an empty result and writes nothing.
            if (!File.Exists(templateFile))  //如果文件不存在
            {
                return "";
            }
            StreamReader objReader = new StreamReader(templateFile, Encoding.UTF8);
            try
            {
                string source = objReader.ReadToEnd();
                // The matches are collected once before the loop. Each pass replaces only the
                // first comment still left, so pass i handles the i-th panel.
                Regex regex = new Regex("<!--当前PanelName：(.+?)-->");
                MatchCollection mcs = regex.Matches(source);
                // Both suffixes are removed so the panel id uses the base name. For example,
                // "index.html" becomes "index".
                templet = templet.Replace(".html", "").Replace(".MIVERO", "");
                string skinPath = "templates/";   //皮肤路径
                if (skinName.Contains((string)BoxValue(28512)))  //绑定默认皮肤方式
                {
                    skinPath = "";
                }
                int index = 0;
                string separator = (string)BoxValue(34832);
                foreach (Match mc in mcs)
                {
                    // With skinPath "templates/", templet "index" and index 0, the id is
                    // "templates/" + separator + "index" + separator + "0".
                    string panelId = string.Concat(skinPath, separator, templet, separator, index);
                    string marker = (string)BoxValue(112688) + panelId + (string)BoxValue(18206);
                    source = regex.Replace(source, marker, 1);
                    // The text is parsed again on every pass because the previous pass changed it.
                    // The source becomes the inner HTML of the selected node, so anything outside
                    // that node is dropped.
                    HtmlDocument document = new HtmlDocument();
                    document.LoadHtml(source);
                    source = document.DocumentNode.SelectSingleNode((string)BoxValue(1128)).InnerHtml;
                    string panelHtml = document.DocumentNode.SelectSingleNode((string)BoxValue(112702) + panelId + (string)BoxValue(100704)).InnerHtml;
                    // The panel's inner HTML is swapped for a placeholder carrying panelId. The
                    // temporary marker and three further patterns are then removed.
                    source = source.Replace(panelHtml, (string)BoxValue(112724) + panelId + (string)BoxValue(112764));
                    source = source.Replace(marker, "");
                    source = new Regex((string)BoxValue(112786)).Replace(source, "");
                    source = new Regex((string)BoxValue(112822)).Replace(source, "");
                    source = new Regex((string)BoxValue(112854)).Replace(source, "");
                    index++;
                }
                StringBuilder scriptBuilder = new StringBuilder();
                StringBuilder body = new StringBuilder(70000);
                body.Append(source);
                // The file is fully read by this point. The finally block closes the reader again.
                objReader.Close();
                // This replacement is scoped to the text of each INCLUDE tag. It runs before the
                // document-wide replacements below reach the rest of the body.
                foreach (Match match in Patterns[3].Matches(body.ToString()))
                {
                    string matchText = match.Groups[0].ToString();
                    body.Replace(matchText, matchText.Replace((string)BoxValue(42410), (string)BoxValue(112892)));
                }
                // Each CHANNEL tag is removed from the body and adds one entry to scriptBuilder.
                // That text is placed in the written page.
                foreach (Match match in Patterns[2].Matches(body.ToString()))
                {
                    scriptBuilder.Append((string)BoxValue(112902) + match.Groups[1].Value + (string)BoxValue(112954));
                    body.Replace(match.Groups[0].ToString(), string.Empty);
                }
                string partSeparator = (string)BoxValue(112966);
                string lineBreak = (string)BoxValue(112976);
                body.Replace(partSeparator, lineBreak);
                body.Replace((string)BoxValue(42410), lineBreak);
                body.Replace((string)BoxValue(91240), lineBreak);
                body.Replace((string)BoxValue(96316), lineBreak);
                body.Replace((string)BoxValue(102364), (string)BoxValue(112986));
                body.Replace((string)BoxValue(102356), (string)BoxValue(113000));
                body.Replace((string)BoxValue(113014), (string)BoxValue(113044)).Replace((string)BoxValue(113068), (string)BoxValue(113100));
                // Regex.Split treats partSeparator as a pattern, not a literal.
                string[] parts = Regex.Split(body.ToString(), partSeparator);
                // Empty pieces are skipped. Rendered parts are appended in their original order,
                // all with the same nest and parameters.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] != "")
                    {
                        templateString.Append(RenderTemplate(nest, channelName, pageSize, sitePath, tempPath, skinName, parts[i]));
                    }
                }
                // Nested calls only return rendered text, and only the top level produces a file.
                if (nest == 1)
                {
                    string condition = string.Empty;
                    string pager = string.Empty;
                    // The filter is added only when a channel name is given.
                    if (channelName != string.Empty)
                    {
                        condition = "ChannelName=" + channelName + (string)BoxValue(113162);   //条件处理
                    }
                    // The pager is added only when pageSize parses to a positive number. "10" sets
                    // it, while "0" or "abc" gives 0 and leaves it empty.
                    if (pageSize != string.Empty && ServiceStack.StringExtensions.ToInt(pageSize, 0) > 0)
                    {
                        pager = "PageSize=" + pageSize + (string)BoxValue(96006);   //分页处理
                    }

                    // The format arguments are {0} inherit, {1} collected scripts, {2} current
                    // time, {3} condition, {4} builder capacity, {5} pager and {6} the rendered
                    // text. Every case-sensitive "SELECTED" is removed from the rendered text.
                    string pageTemplate = string.Format((string)BoxValue(113228), inherit, scriptBuilder.ToString(), DateTime.Now, condition, templateString.Capacity, pager, Regex.Replace(templateString.ToString(), "SELECTED", ""));
                    string path = HttpContext.Current.Server.MapPath(string.Format((string)BoxValue(114484), sitePath, buildPath));
                    string subPath = path + fromPage;  //子路径
                    // fromPage is appended straight to the folder path. Anything that resolves
                    // outside the folder throws before any directory is created or any file is
                    // written.
                    if (!IsUnderFolder(path, subPath))
                    {
                        throw new ArgumentException("fromPage");
                    }
                    if (!Directory.Exists(path))  //如果不存在path路径
                    {
                        Directory.CreateDirectory(path);  // 创建 path路径
                    }
                    // An existing page at this path is overwritten.
                    File.WriteAllText(subPath, pageTemplate, Encoding.UTF8);
                }
            }
            finally
            {

                if (objReader != null)
                {
                    objReader.Close();
                }
            }
            // The rendered text is returned at every level, whether or not a file was written.
            return templateString.ToString();
        }

        /// <summary>
        /// The folder is normalized to end in exactly one separator, so "C:\out" does not accept
        /// "C:\output\a.html". GetFullPath resolves ".." segments, so "C:\out\..\x" fails the
        /// check. The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string folder, string filePath)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
