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
            StringBuilder stringBuilder = new StringBuilder(220000);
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
                string text = streamReader.ReadToEnd();
                Regex regex = new Regex("<(ws_include|WS_INCLUDE)[0-9a-zA-Z\\s_=\\.'\"]*/>");
                MatchCollection matchCollection = regex.Matches(text);
                string text2 = templet.Replace(".html", "").Replace(".htm", "");
                string str = "ws_include_";
                // Skins whose name contains "__super_" name their fragments with one underscore
                // fewer, so both forms must stay in step with whatever loads the fragments.
                if (skinName.Contains("__super_"))
                {
                    str = "ws_include";
                }
                int num = 0;
                // Each match replaces only the first remaining include tag, so the tags are
                // numbered in document order: page "index.html" gives fragments
                // ws_include__index_0, ws_include__index_1 and so on.
                foreach (Match item in matchCollection)
                {
                    string text3 = str + "_" + text2 + "_" + num;
                    text = regex.Replace(text, (string)BoxValue(112688) + text3 + (string)BoxValue(117906) + text3 + (string)BoxValue(117930), 1);
                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.LoadHtml(text);
                    // The text is reparsed after every replacement, so the lookup of the new
                    // wrapper always sees the current markup.
                    text = htmlDocument.DocumentNode.SelectSingleNode((string)BoxValue(1128)).InnerHtml;
                    string innerHtml = htmlDocument.DocumentNode.SelectSingleNode((string)BoxValue(112702) + text3 + (string)BoxValue(100704)).InnerHtml;
                    BuildUiTag(text3, innerHtml);
                    // Every occurrence of the same inner markup is swapped for the include
                    // directive, not only this one.
                    text = text.Replace(innerHtml, "<#include page=\"" + text3 + ".html\"/>");
                    num++;
                }
                StringBuilder stringBuilder2 = new StringBuilder();
                StringBuilder stringBuilder3 = new StringBuilder(70000);
                stringBuilder3.Append(text);
                streamReader.Close();
                // The replacements edit the builder while the matches come from a snapshot taken
                // before the loop.
                foreach (Match item2 in Patterns[3].Matches(stringBuilder3.ToString()))
                {
                    stringBuilder3.Replace(item2.Groups[0].ToString(), item2.Groups[0].ToString().Replace((string)BoxValue(42410), (string)BoxValue(112892)));
                }
                // Each matched section is recorded in stringBuilder2 and removed from the body;
                // the recorded list goes into the page header.
                foreach (Match item3 in Patterns[2].Matches(stringBuilder3.ToString()))
                {
                    stringBuilder2.Append(string.Concat(BoxValue(112902), item3.Groups[1], BoxValue(112954)));
                    stringBuilder3.Replace(item3.Groups[0].ToString(), string.Empty);
                }
                stringBuilder3.Replace((string)BoxValue(112966), (string)BoxValue(112976));
                stringBuilder3.Replace((string)BoxValue(42410), (string)BoxValue(112976));
                stringBuilder3.Replace((string)BoxValue(91240), (string)BoxValue(112976));
                stringBuilder3.Replace((string)BoxValue(96316), (string)BoxValue(112976));
                stringBuilder3.Replace((string)BoxValue(102364), (string)BoxValue(112986));
                stringBuilder3.Replace((string)BoxValue(102356), (string)BoxValue(113000));
                stringBuilder3.Replace((string)BoxValue(113014), (string)BoxValue(113044)).Replace((string)BoxValue(113068), (string)BoxValue(113100));
                // The body is split on the same marker the replacements above produce, and each
                // non-empty piece is built by a nested overload.
                string[] array = (string[])SplitText(stringBuilder3.ToString(), BoxValue(112966));
                int index = 0;
                for (; index < array.Length; index++)
                {
                    if (!array[index].Equals(""))
                    {
                        stringBuilder.Append(RenderTemplate2(nest, channelName, pageSize, sitePath, tempPath, skinName, array[index]));
                    }
                }
                // Nested calls stop here and leave page writing to the top level.
                if (nest != 1)
                {
                    return stringBuilder.ToString();
                }
                string arg = string.Empty;
                string arg2 = string.Empty;
                if (channelName != string.Empty)
                {
                    arg = $" channelname=\"{channelName}\"";
                }
                if (pageSize != string.Empty)
                {
                    int result;
                    // The pagesize attribute is written only for a positive integer; any other
                    // value leaves it out.
                    if (int.TryParse(pageSize, out result) && result > 0)
                    {
                        arg2 = $" pagesize=\"{pageSize}\"";
                    }
                }
                string contents = string.Format((string)BoxValue(117968), inherit, stringBuilder2.ToString(), DateTime.Now, arg, stringBuilder.Capacity, arg2, Regex.Replace(stringBuilder.ToString(), (string)BoxValue(114406), ""));
                string text4 = (string)MapServerPath(string.Format((string)BoxValue(114484), sitePath, buildPath));
                string text5 = text4 + fromPage;
                // The output directory is created on demand before the file is written as UTF-8.
                if (!Directory.Exists(text4))
                {
                    Directory.CreateDirectory(text4);
                }
                File.WriteAllText(text5, contents, Encoding.UTF8);
                return stringBuilder.ToString();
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
