// Stand-in for Android.Runtime: the JNI bridge and binding helpers, with no JVM behind them.
using System;
using System.Collections.Concurrent;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Resource ids of library projects need no rebasing here.
        public static void UpdateIdValues()
        {
        }
    }

    public static class JNIEnv
    {
        static readonly ConcurrentDictionary<string, IntPtr> ids = new ConcurrentDictionary<string, IntPtr>();
        static readonly ConcurrentDictionary<(IntPtr, IntPtr), int> intFields = new ConcurrentDictionary<(IntPtr, IntPtr), int>();

        static int next;

        static IntPtr Id(string key) => ids.GetOrAdd(key, _ => new IntPtr(System.Threading.Interlocked.Increment(ref next)));

        public static IntPtr FindClass(Type type) => Id("class:" + type.FullName);

        public static IntPtr GetFieldID(IntPtr jclass, string name, string sig) => Id("field:" + jclass + ":" + name + ":" + sig);

        /// <summary>
        /// Values are only stored in a table keyed by object and field; no Java object changes.
        /// </summary>
        public static void SetField(IntPtr jobject, IntPtr jfieldID, int val) => intFields[(jobject, jfieldID)] = val;
    }
}
