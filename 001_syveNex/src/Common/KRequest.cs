/*
 * Static readers for the current request's query string and form fields. They return an empty
 * string or an int default instead of null, and the int variants parse through Utils.StrToInt.
 * Every method reads HttpContext.Current, so they need a request in progress.
 */
using System.Web;

namespace Common
{
    /// <summary>
    /// 读取当前请求的参数（HttpContext.Current.Request）
    /// </summary>
    public class KRequest
    {
        /// <summary>
        /// 查询字符串参数，不存在时返回空字符串
        /// </summary>
        public static string GetQueryString(string name)
        {
            return HttpContext.Current.Request.QueryString[name] ?? "";
        }

        /// <summary>
        /// 表单参数，不存在时返回空字符串
        /// </summary>
        public static string GetFormString(string name)
        {
            return HttpContext.Current.Request.Form[name] ?? "";
        }

        /// <summary>
        /// 先读查询字符串，没有时再读表单，都没有时返回空字符串
        /// </summary>
        public static string GetString(string name)
        {
            // The query string wins even when its value is empty: with ?id= in the URL and id=5 in
            // the form, the result is "". Only a missing key (null) falls through to the form.
            string value = HttpContext.Current.Request.QueryString[name];
            if (value == null)
            {
                value = HttpContext.Current.Request.Form[name];
            }
            return value ?? "";
        }

        /// <summary>
        /// 查询字符串中的整数，不是整数时返回0
        /// </summary>
        public static int GetQueryInt(string name)
        {
            return GetQueryInt(name, 0);
        }

        /// <summary>
        /// 查询字符串中的整数，不是整数时返回defaultValue
        /// </summary>
        public static int GetQueryInt(string name, int defaultValue)
        {
            // Neither a missing parameter nor non-numeric text passes int.TryParse, so both
            // ?page=abc and no page at all give defaultValue.
            return Utils.StrToInt(GetQueryString(name), defaultValue);
        }

        /// <summary>
        /// 表单中的整数，不是整数时返回0
        /// </summary>
        public static int GetFormInt(string name)
        {
            return Utils.StrToInt(GetFormString(name), 0);
        }

        /// <summary>
        /// 查询字符串或表单中的整数（同GetString的顺序），不是整数时返回defaultValue
        /// </summary>
        public static int GetInt(string name, int defaultValue)
        {
            return Utils.StrToInt(GetString(name), defaultValue);
        }
    }
}
