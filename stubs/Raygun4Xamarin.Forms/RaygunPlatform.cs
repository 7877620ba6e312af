// Stand-in for Raygun4Xamarin.Forms.Android's RaygunPlatform: the activity hook MainActivity calls (the activity is taken as object until a Mono.Android stand-in exists).
namespace Raygun4Xamarin.Forms.Android
{
    public static class RaygunPlatform
    {
        // RaygunClient.Current needs nothing from the activity.
        public static void Configure(object activity)
        {
        }
    }
}
