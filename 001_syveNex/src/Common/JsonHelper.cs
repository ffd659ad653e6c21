/*
 * Turns a whole DataTable into a JSON string with a single Json.NET call; a null table gives the
 * text null.
 */
using System.Data;
using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// JSON帮助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// DataTable转JSON数组：每行一个对象，列名为键，如 [{"id":1,"name":"a"}]；DBNull写为null
        /// </summary>
        public static string DataTableToJSON(DataTable dt)
        {
            return JsonConvert.SerializeObject(dt);
        }
    }
}
