using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Common
{
    public abstract partial class PageTemplate
    {
        internal static object BoxValue(int a)
        {
            return ResourceHost.StringTable.GetString(a);
        }

        /// <summary>
        /// Physical path of a path given from the site root, with or without a leading '/'.
        /// </summary>
        internal static object MapServerPath(object a)
        {
            return Utils.GetMapPath((string)a);
        }

        internal static void EnsureDirectory(object a)
        {
            if (!Directory.Exists((string)a))
            {
                Directory.CreateDirectory((string)a);
            }
        }

        /// <summary>
        /// Splits on a regular expression, as GetTemplate splits its body into parts.
        /// </summary>
        internal static object SplitText(object a, object b)
        {
            return Regex.Split((string)a, (string)b);
        }

        /// <summary>
        /// Saves one include fragment of a skin as /templates/{name}.html, the folder where the DIY
        /// editor (api/ui.ashx addDIY) keeps the fragments it saves. As addDIY does, each element
        /// marked with data-label becomes a {label:...} tag. A fragment that is already there is
        /// kept, so rebuilding a page does not overwrite what was edited.
        /// </summary>
        private static void BuildUiTag(string name, string html)
        {
            string path = (string)MapServerPath("/templates/" + name + ".html");
            if (File.Exists(path))
            {
                return;
            }
            foreach (Match match in new Regex("<(\\w+)([^>]*?)\\s(data-label)=\"([^\"]*)\"([^>]*)>").Matches(html))
            {
                html = html.Replace(match.Groups[0].ToString(), "{label:" + match.Groups[4].ToString() + "}");
            }
            EnsureDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, html, Encoding.UTF8);
        }

        /// <summary>
        /// True for a plain decimal number (optional minus sign and fraction), false otherwise.
        /// </summary>
        internal static bool IsNumericText(object a)
        {
            return Regex.IsMatch((string)a, "^-?[0-9]+(\\.[0-9]+)?$");
        }

        internal static object ReplaceText(object a, object b, object c)
        {
            return ((string)a).Replace((string)b, (string)c);
        }

        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat(a, b, c);
        }

        internal static object FormatTemplate(object a, object b, object c)
        {
            return string.Format((string)a, b, c);
        }

        internal static object FormatTemplateArgs(object a, object b, object c, object d)
        {
            return string.Format((string)a, b, c, d);
        }

        internal static object FormatOneArg(object a, object b)
        {
            return string.Format((string)a, b);
        }

        internal static bool IsEqualText(object a, object b)
        {
            return (string)a == (string)b;
        }

        internal static bool IsNotEqualText(object a, object b)
        {
            return (string)a != (string)b;
        }

        internal static object TrimText(object a)
        {
            return ((string)a).Trim();
        }

        internal static object JoinThreeValues(object a, object b, object c)
        {
            return string.Concat(a, b, c);
        }

        internal static object ConcatArray(object a)
        {
            return string.Concat((object[])a);
        }

        internal static object ConcatPair(object a, object b)
        {
            return string.Concat(a, b);
        }

        internal static object ConcatText(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }

        internal static object MatchRegex(object a, object b)
        {
            return ((Regex)a).Matches((string)b);
        }

        internal static object GetMatchEnumerator(object a)
        {
            return ((MatchCollection)a).GetEnumerator();
        }

        internal static bool MoveNextItem(object a)
        {
            return ((IEnumerator)a).MoveNext();
        }

        internal static object GetCurrentItem(object a)
        {
            return ((IEnumerator)a).Current;
        }

        internal static void DisposeResource(object a)
        {
            ((IDisposable)a).Dispose();
        }

        internal static object GetGroups(object a)
        {
            return ((Match)a).Groups;
        }

        internal static object GetGroupAt(object a, int b)
        {
            return ((GroupCollection)a)[b];
        }
    }
}
