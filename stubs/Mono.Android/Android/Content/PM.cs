// Stand-in for Android.Content.PM: orientation, configuration-change and permission values.
using System;

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    /// <summary>
    /// Lacks Android's Granted and Denied members here.
    /// </summary>
    public enum Permission
    {
    }
}
