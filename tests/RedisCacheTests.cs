/*
 * Exercises RedisCacheHelper directly, without the site: values stored with an absolute or a
 * sliding expiry, a key that is removed, a key re-added with an expiry already past, and a key
 * never stored. All tests share one server but use distinct test: keys, so their results do not
 * depend on the order they run in.
 */
using System;
using System.Threading;
using Common;
using Xunit;

namespace SiteTests
{
    /// <summary>RedisCacheHelper against the redis-server on 127.0.0.1:6391 that tests/run.sh starts (App.config).</summary>
    public class RedisCacheTests
    {
        [Fact]
        public void AddGetExistsRemoveAndExpiry()
        {
            RedisCacheHelper.Add("test:absolute", new[] { 1, 2 }, DateTime.Now.AddMilliseconds(700));
            RedisCacheHelper.Add("test:sliding", "b", TimeSpan.FromMilliseconds(700));
            RedisCacheHelper.Add("test:kept", "c", TimeSpan.FromMinutes(1));
            Assert.Equal(new[] { 1, 2 }, RedisCacheHelper.Get<int[]>("test:absolute"));
            Assert.Equal("b", RedisCacheHelper.Get<string>("test:sliding"));
            Assert.True(RedisCacheHelper.Exists("test:kept"));

            RedisCacheHelper.Remove("test:kept");
            Assert.False(RedisCacheHelper.Exists("test:kept"));
            // Both short-lived keys were given 700 ms, so after 1000 ms they must be gone, with
            // 300 ms to spare.
            Thread.Sleep(1000);
            Assert.False(RedisCacheHelper.Exists("test:absolute"));
            Assert.False(RedisCacheHelper.Exists("test:sliding"));
        }

        [Fact]
        public void AddWithAPastExpiryRemovesTheKey()
        {
            RedisCacheHelper.Add("test:past", "a", TimeSpan.FromMinutes(1));
            // Re-adding an existing key with a deadline one second ago must drop the key rather
            // than keep the old value.
            RedisCacheHelper.Add("test:past", "b", DateTime.Now.AddSeconds(-1));
            Assert.False(RedisCacheHelper.Exists("test:past"));
        }

        [Fact]
        public void GetOfAMissingKeyGivesTheDefault()
        {
            Assert.Null(RedisCacheHelper.Get<string>("test:missing"));
            // For a value type the default is 0, not null.
            Assert.Equal(0, RedisCacheHelper.Get<int>("test:missing"));
        }
    }
}
