// Stand-in for Android.OS.Build: the platform version the host reports.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24,
        O = 26,
        Q = 29,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }
}
