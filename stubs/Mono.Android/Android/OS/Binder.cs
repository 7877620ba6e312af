// Stand-in for Android.OS.IBinder/Binder: an identity token (a window's), with no process behind it.
namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}
