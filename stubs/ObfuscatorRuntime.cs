// Stand-in for the obfuscator's runtime, which is not part of this program's sources and holds no
// logic of the program. The obfuscated build read its literals from a hidden string pool by number;
// that pool stays hidden (see the README): every id answers an empty string here, and nothing decodes it.
using System;

namespace ResourceHost
{
    public static class StringTable
    {
        public static object GetString(int id)
        {
            return string.Empty;
        }
    }
}

namespace Bootstrap
{
    /// <summary>The obfuscator's start-up hook: nothing to start here.</summary>
    public static class Initializer
    {
        public static void Run()
        {
        }
    }
}

namespace Bootstrapper
{
    /// <summary>The obfuscator's static-initialiser hook: nothing to start here.</summary>
    public static class StaticInitializer
    {
        public static void Run()
        {
        }
    }
}

namespace RuntimeTypeResolver
{
    /// <summary>
    /// The obfuscator resolved metadata tokens of its own build; those tokens name nothing in this
    /// build, so every token answers the type object.
    /// </summary>
    public static class TypeHandleResolver
    {
        public static RuntimeTypeHandle Resolve(int token)
        {
            return typeof(object).TypeHandle;
        }
    }
}

namespace syveNex.api
{
    // The obfuscator's per-instance hooks that two handlers call from their constructors: no work here.
    public partial class OrderHandler3
    {
        internal static void InitializeInstance(object self)
        {
        }
    }

    public partial class message
    {
        internal static void InitializeInstance(object self)
        {
        }
    }
}
