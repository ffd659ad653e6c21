/*
 * Wraps a pooled ServiceStack Redis client behind static add, get, remove and exists calls. A
 * static constructor reads pool sizes and a comma-separated server list from app settings. It
 * builds one PooledRedisClientManager that every method shares. Each call borrows a client, sets a
 * one-second send timeout, runs one command and returns the client to the pool by disposing it.
 * Failures are traced and swallowed, so callers get a default value, false or no effect instead of
 * an exception. When no servers are configured, every call quietly does nothing.
 */
using System;
using ServiceStack.Redis;

namespace Common
{
    /// <summary>
    /// Redis缓存帮助类
    /// </summary>
    public class RedisCacheHelper
    {
        /// <summary>
        /// Stays null when RedisIpAddress is missing or empty; each method checks this before
        /// borrowing a client.
        /// </summary>
        private static readonly PooledRedisClientManager RedisManager;

        /// <summary>
        /// Redis服务器地址列表
        /// </summary>
        private static readonly string[] Servers;

        /// <summary>
        /// Redis最大读连接数
        /// </summary>
        public static int RedisMaxReadPool;

        /// <summary>
        /// Redis最大写连接数
        /// </summary>
        public static int RedisMaxWritePool;

        /// <summary>
        /// Runs once before first use; if either pool setting is missing or not a number, int.Parse
        /// throws and every later use of the class fails with TypeInitializationException.
        /// </summary>
        static RedisCacheHelper()
        {
            // 第一步：读取连接池配置
            RedisMaxReadPool = int.Parse(System.Configuration.ConfigurationManager.AppSettings["RedisMaxReadPool"]);
            RedisMaxWritePool = int.Parse(System.Configuration.ConfigurationManager.AppSettings["RedisMaxWritePool"]);

            // 第二步：读取Redis地址
            var ipAddress = System.Configuration.ConfigurationManager.AppSettings["RedisIpAddress"];

            // 第三步：解析Redis地址
            if (!string.IsNullOrEmpty(ipAddress))
            {
                // Entries are used exactly as written, with no trimming; for example
                // "h1:6379,h2:6379" yields two servers.
                Servers = ipAddress.Split(',');
            }

            // 第四步：创建连接池实例
            if (Servers != null && Servers.Length > 0)
            {
                // The same server list is passed twice, so those hosts back both the read-write
                // and the read-only pools.
                RedisManager = new PooledRedisClientManager(Servers, Servers, new RedisClientManagerConfig
                {
                    // 最大写连接数
                    MaxWritePoolSize = RedisMaxWritePool,
                    // 最大读连接数
                    MaxReadPoolSize = RedisMaxReadPool,
                    // 自动重启
                    AutoStart = true
                });
            }
        }

        #region 添加缓存
        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <typeparam name="T">缓存类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <param name="value">缓存值</param>
        /// <param name="expiry">绝对过期时间</param>
        public static void Add<T>(string key, T value, DateTime expiry)
        {
            // 第一步：校验value
            if (value == null)
            {
                // A null value is skipped entirely, so any existing entry under the key is left
                // untouched.
                return;
            }

            // 第二步：校验超时时间
            if (expiry <= DateTime.Now)
            {
                // An expiry at or before now deletes the key instead of writing, so an older value
                // does not outlive the caller's intent.
                Remove(key);
                return;
            }

            try
            {
                // 第三步：执行添加缓存
                if (RedisManager != null)
                {
                    using (var redisClient = RedisManager.GetClient())
                    {
                        if (redisClient != null)
                        {
                            redisClient.SendTimeout = 1000;
                            // The absolute expiry becomes a time-to-live counted from now; an
                            // expiry of 10:05 requested at 10:00 stores the value for five
                            // minutes.
                            redisClient.Set(key, value, (expiry - DateTime.Now));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, and the caller cannot tell that the write failed.
                System.Diagnostics.Trace.TraceError(string.Format("[Redis] 添加缓存异常, 键：{0}，异常：{1}, 堆栈：{2}", key, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <typeparam name="T">缓存类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <param name="value">缓存值</param>
        /// <param name="slidingExpiration">相对过期时间</param>
        public static void Add<T>(string key, T value, TimeSpan slidingExpiration)
        {
            // 第一步：校验value
            if (value == null)
            {
                return;
            }
            // 第二步：校验超时时间
            if (slidingExpiration.TotalSeconds <= 0)
            {
                // A zero or negative duration removes the key instead of storing it, matching the
                // past-expiry rule in the other overload.
                Remove(key);
                return;
            }

            try
            {
                // 第三步：执行添加缓存
                if (RedisManager != null)
                {
                    using (var redisClient = RedisManager.GetClient())
                    {
                        if (redisClient != null)
                        {
                            redisClient.SendTimeout = 1000;
                            // The duration is stored as a fixed time-to-live from this moment, and
                            // nothing in Get renews it on read.
                            redisClient.Set(key, value, slidingExpiration);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("[Redis] 添加缓存异常, 键：{0}，异常：{1}, 堆栈：{2}", key, ex.Message, ex.StackTrace));
            }
        }
        #endregion

        #region 获取缓存
        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <typeparam name="T">缓存类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <returns></returns>
        public static T Get<T>(string key)
        {
            // 第一步：校验键
            if (string.IsNullOrEmpty(key))
            {
                // A null or empty key returns the default without contacting Redis.
                return default(T);
            }

            T value = default(T);

            try
            {
                // 第二步：执行获取缓存
                if (RedisManager != null)
                {
                    using (var redisClient = RedisManager.GetClient())
                    {
                        if (redisClient != null)
                        {
                            redisClient.SendTimeout = 1000;
                            // A missing key, an absent pool and a failed call all leave
                            // default(T), so a stored default value looks the same as a miss.
                            value = redisClient.Get<T>(key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("[Redis] 获取缓存异常, 键：{0}，异常：{1}, 堆栈：{2}", key, ex.Message, ex.StackTrace));
            }

            return value;
        }
        #endregion

        #region 移除缓存
        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="key">缓存键</param>
        public static void Remove(string key)
        {
            try
            {
                // Unlike Get, this method does not check the key for null or empty before calling
                // the client.
                if (RedisManager != null)
                {
                    using (var redisClient = RedisManager.GetClient())
                    {
                        if (redisClient != null)
                        {
                            redisClient.SendTimeout = 1000;
                            redisClient.Remove(key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("[Redis] 移除缓存异常, 键：{0}，异常：{1}, 堆栈：{2}", key, ex.Message, ex.StackTrace));
            }
        }
        #endregion

        #region 是否存在
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <returns></returns>
        public static bool Exists(string key)
        {
            try
            {
                if (RedisManager != null)
                {
                    using (var redisClient = RedisManager.GetClient())
                    {
                        if (redisClient != null)
                        {
                            redisClient.SendTimeout = 1000;
                            // Returning inside the using block still disposes the client, which
                            // sends it back to the pool.
                            return redisClient.ContainsKey(key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("[Redis] 判断缓存是否存在异常, 键：{0}，异常：{1}, 堆栈：{2}", key, ex.Message, ex.StackTrace));
            }

            // Reached when there is no pool, when the client is null, or when the check threw.
            return false;
        }
        #endregion
    }
}
