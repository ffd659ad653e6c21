using HtmlAgilityPack;
using System;
using System.Text;
using System.Text.RegularExpressions;
using Common;
using System.IO;


namespace Common
{
    public abstract partial class PageTemplate
    {
        /// <summary>
        /// Builds one skin template: returns its assembled markup, and for the top-level call (nest
        /// 1) also writes the finished page to buildPath plus fromPage. A missing template file or
        /// a nest deeper than 5 yields an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetTemplate_ui(string sitePath, string tempPath, string skinName, string templet, string fromPage, string inherit, string buildPath, string channelName, string pageSize, int nest)
        {
            StringBuilder templateString = new StringBuilder(220000);
            string path = (string)MapServerPath(sitePath + tempPath + "TT/" + skinName + "/" + templet);
            if (!File.Exists(path))
            {
                return "";
            }
            // Zero or negative nest counts as the top-level call, so only the first call writes a
            // page file.
            if (nest > 0)
            {
                if (nest > 5)
                {
                    return "";
                }
            }
            else
            {
                nest = 1;
            }
            StreamReader streamReader = new StreamReader(path, Encoding.UTF8);
            try
            {
                EnsureDirectory(MapServerPath(BoxValue(117876)));
                string source = streamReader.ReadToEnd();
                Regex regex = new Regex("<(ws_include|WS_INCLUDE)[0-9a-zA-Z\\s_=\\.'\"]*/>");
                MatchCollection matchCollection = regex.Matches(source);
                string pageName = templet.Replace(".html", "").Replace(".htm", "");
                string fragmentPrefix = "ws_include_";
                // Skins whose name contains "__super_" name their fragments with one underscore
                // fewer, so both forms must stay in step with whatever loads the fragments.
                if (skinName.Contains("__super_"))
                {
                    fragmentPrefix = "ws_include";
                }
                int fragmentIndex = 0;
                // Each match replaces only the first remaining include tag, so the tags are
                // numbered in document order: page "index.html" gives fragments
                // ws_include__index_0, ws_include__index_1 and so on.
                foreach (Match match in matchCollection)
                {
                    string fragmentName = fragmentPrefix + "_" + pageName + "_" + fragmentIndex;
                    source = regex.Replace(source, (string)BoxValue(112688) + fragmentName + (string)BoxValue(117906) + fragmentName + (string)BoxValue(117930), 1);
                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(source);
                    // The source is reparsed after every replacement, so the lookup of the new
                    // wrapper always sees the current markup.
                    source = htmlDocument.DocumentNode.SelectSingleNode((string)BoxValue(1128)).InnerHtml;
                    string innerHtml = htmlDocument.DocumentNode.SelectSingleNode((string)BoxValue(112702) + fragmentName + (string)BoxValue(100704)).InnerHtml;
                    BuildUiTag(fragmentName, innerHtml);
                    // Every occurrence of the same inner markup is swapped for the include
                    // directive, not only this one.
                    source = source.Replace(innerHtml, "<#include page=\"" + fragmentName + ".html\"/>");
                    fragmentIndex++;
                }
                StringBuilder scriptBuilder = new StringBuilder();
                StringBuilder body = new StringBuilder(70000);
                body.Append(source);
                streamReader.Close();
                // The replacements edit the builder while the matches come from a snapshot taken
                // before the loop.
                foreach (Match match in Patterns[3].Matches(body.ToString()))
                {
                    body.Replace(match.Groups[0].ToString(), match.Groups[0].ToString().Replace((string)BoxValue(42410), (string)BoxValue(112892)));
                }
                // Each matched section is recorded in scriptBuilder and removed from the body;
                // the recorded list goes into the page header.
                foreach (Match match in Patterns[2].Matches(body.ToString()))
                {
                    scriptBuilder.Append(string.Concat(BoxValue(112902), match.Groups[1], BoxValue(112954)));
                    body.Replace(match.Groups[0].ToString(), string.Empty);
                }
                body.Replace((string)BoxValue(112966), (string)BoxValue(112976));
                body.Replace((string)BoxValue(42410), (string)BoxValue(112976));
                body.Replace((string)BoxValue(91240), (string)BoxValue(112976));
                body.Replace((string)BoxValue(96316), (string)BoxValue(112976));
                body.Replace((string)BoxValue(102364), (string)BoxValue(112986));
                body.Replace((string)BoxValue(102356), (string)BoxValue(113000));
                body.Replace((string)BoxValue(113014), (string)BoxValue(113044)).Replace((string)BoxValue(113068), (string)BoxValue(113100));
                // The body is split on the same marker the replacements above produce, and each
                // non-empty piece is built by a nested overload.
                string[] parts = (string[])SplitText(body.ToString(), BoxValue(112966));
                int index = 0;
                for (; index < parts.Length; index++)
                {
                    if (!parts[index].Equals(""))
                    {
                        templateString.Append(RenderUiTemplate(nest, channelName, pageSize, sitePath, tempPath, skinName, parts[index]));
                    }
                }
                // Nested calls stop here and leave page writing to the top level.
                if (nest != 1)
                {
                    return templateString.ToString();
                }
                string condition = string.Empty;
                string pager = string.Empty;
                if (channelName != string.Empty)
                {
                    condition = $" channelname=\"{channelName}\"";
                }
                if (pageSize != string.Empty)
                {
                    int result;
                    // The pagesize attribute is written only for a positive integer; any other
                    // value leaves it out.
                    if (int.TryParse(pageSize, out result) && result > 0)
                    {
                        pager = $" pagesize=\"{pageSize}\"";
                    }
                }
                string contents = string.Format((string)BoxValue(117968), inherit, scriptBuilder.ToString(), DateTime.Now, condition, templateString.Capacity, pager, Regex.Replace(templateString.ToString(), (string)BoxValue(114406), ""));
                string buildFolder = (string)MapServerPath(string.Format((string)BoxValue(114484), sitePath, buildPath));
                string pagePath = buildFolder + fromPage;
                // The output directory is created on demand before the file is written as UTF-8.
                if (!Directory.Exists(buildFolder))
                {
                    Directory.CreateDirectory(buildFolder);
                }
                File.WriteAllText(pagePath, contents, Encoding.UTF8);
                return templateString.ToString();
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                }
            }
        }
    }
}
