using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace SiteTests
{
    internal static class RedisSettings
    {
        /// <summary>
        /// Common.RedisCacheHelper reads its settings (App.config) once, in its type initializer. Outside a
        /// site, once a test starts System.Web's HttpRuntime (CacheHelper, cookies), Mono answers appSettings
        /// from System.Web's own configuration, which holds none of them; so they are read when the test
        /// assembly loads, before any test runs.
        /// </summary>
        [ModuleInitializer]
        internal static void Read()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Common.RedisCacheHelper).TypeHandle);
        }
    }
}
