/*
 * Turns cached JSON text into a DataTable; when the cache has nothing usable, it reads the text
 * from a file under the site root, caches it, and then parses it.
 */
using Common;
using System;
using System.Data;
using System.Web;

namespace syveNex.Core
{
    public class DataCache
    {
        /// <summary>
        /// 将缓存内容转为DataTable数据,如果无缓存，则创建缓存
        /// </summary>
        /// <param name="cachename"></param>
        /// <returns></returns>
        public static DataTable cachetodt(string cachename)
        {
            string cachestr;
            if (CacheHelper.Get(cachename) != null)
                cachestr = Convert.ToString(CacheHelper.Get(cachename));
            else
                cachestr = "";
            // An entry that exists but converts to an empty string counts as missing, so the file
            // is read and cached again.
            if (cachestr == "")
            {
                cachestr = System.IO.File.ReadAllText(Utils.GetMapPath("/" + cachename + ".ashx"));
                //创建缓存

                CacheHelper.Insert(cachename, cachestr);
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(cachestr);

        }
    }
}
