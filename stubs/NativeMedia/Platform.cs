// Stand-in for NativeMedia.Platform (Android): the activity hooks MainActivity calls. Android types are taken as object until a Mono.Android stand-in exists.
namespace NativeMedia
{
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        // PickAsync here starts no Android activity, so no activity result is ever its own.
        public static bool CheckCanProcessResult(int requestCode, object resultCode, object data) => false;

        public static void OnActivityResult(int requestCode, object resultCode, object data)
        {
        }
    }
}
