// Stand-in for Xamarin.Essentials.Platform (Android): the activity hooks MainActivity calls. Android types are taken as object until a Mono.Android stand-in exists.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing here needs the activity: no call opens Android UI.
        public static void Init(object activity, object bundle)
        {
        }

        // No call here asks Android for a permission, so no request waits for a result.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
