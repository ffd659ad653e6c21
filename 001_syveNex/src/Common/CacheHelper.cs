/*
 * Static wrappers over HttpRuntime.Cache, which is shared by every request in the application. A
 * read, an overwrite or a removal by one caller is seen by all the others.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Common
{
    /// <summary>
    /// 缓存帮助类（HttpRuntime.Cache）
    /// </summary>
    public class CacheHelper
    {
        /// <summary>
        /// 取缓存，不存在时返回null
        /// </summary>
        public static object Get(string key)
        {
            return HttpRuntime.Cache.Get(key);
        }

        /// <summary>
        /// 取缓存，不存在或不是T类型时返回default(T)
        /// </summary>
        public static T Get<T>(string key)
        {
            object value = HttpRuntime.Cache.Get(key);
            // A missing key (null) or a value of another type yields default(T) rather than an
            // InvalidCastException. For example, Get<int> on an entry that holds a string returns
            // 0.
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// 写入缓存（覆盖同名项，不过期）
        /// </summary>
        public static void Insert(string key, object value)
        {
            HttpRuntime.Cache.Insert(key, value);
        }

        /// <summary>
        /// 移除一项缓存
        /// </summary>
        public static void RemoveCache(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }

        /// <summary>
        /// 移除全部缓存
        /// </summary>
        public static void RemoveAll()
        {
            // Keys are gathered first, so the removal loop only starts after the cache enumerator
            // has finished walking the entries.
            List<string> keys = new List<string>();
            IDictionaryEnumerator enumerator = HttpRuntime.Cache.GetEnumerator();
            while (enumerator.MoveNext())
            {
                keys.Add((string)enumerator.Key);
            }
            foreach (string key in keys)
            {
                HttpRuntime.Cache.Remove(key);
            }
        }
    }
}
