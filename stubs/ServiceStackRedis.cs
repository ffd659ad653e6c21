// Stand-in for ServiceStack.Redis, which no registry serves in a version this site can use: only the
// members that Common/RedisCacheHelper.cs calls. It hands every call on to a real Redis server through
// the served StackExchange.Redis client; values are stored as JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public class RedisClientManagerConfig
    {
        public int MaxWritePoolSize { get; set; }
        public int MaxReadPoolSize { get; set; }
        public bool AutoStart { get; set; }
    }

    public interface IRedisClient : IDisposable
    {
        int SendTimeout { get; set; }
        bool Set<T>(string key, T value, TimeSpan expiresIn);
        T Get<T>(string key);
        bool Remove(string key);
        bool ContainsKey(string key);
    }

    /// <summary>One multiplexed connection to the listed servers; each client is a light handle on it.</summary>
    public class PooledRedisClientManager
    {
        private readonly ConfigurationOptions options;
        private readonly Lazy<ConnectionMultiplexer> connection;

        public PooledRedisClientManager(string[] readWriteHosts, string[] readOnlyHosts, RedisClientManagerConfig config)
        {
            options = new ConfigurationOptions { AbortOnConnectFail = false };
            foreach (string host in new HashSet<string>(readWriteHosts))
            {
                options.EndPoints.Add(host.Trim());
            }
            connection = new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(options));
        }

        public IRedisClient GetClient()
        {
            return new RedisClient(connection.Value.GetDatabase());
        }
    }

    public class RedisClient : IRedisClient
    {
        private readonly IDatabase database;

        public RedisClient(IDatabase database)
        {
            this.database = database;
        }

        public int SendTimeout { get; set; }

        public bool Set<T>(string key, T value, TimeSpan expiresIn)
        {
            return database.StringSet(key, JsonConvert.SerializeObject(value), expiresIn);
        }

        public T Get<T>(string key)
        {
            RedisValue value = database.StringGet(key);
            return value.IsNull ? default(T) : JsonConvert.DeserializeObject<T>(value.ToString());
        }

        public bool Remove(string key)
        {
            return database.KeyDelete(key);
        }

        public bool ContainsKey(string key)
        {
            return database.KeyExists(key);
        }

        public void Dispose()
        {
        }
    }
}
