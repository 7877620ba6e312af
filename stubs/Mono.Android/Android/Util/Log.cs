// Stand-in for Android.Util.Log: logcat, written to the debug output.
namespace Android.Util
{
    // MainActivity imports this namespace; none of its members is called.
    public static class Log
    {
    }
}
