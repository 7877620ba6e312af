// Stand-in for Android.Content.Res.Resources and Android.Util.DisplayMetrics: the system dimensions of a phone at density 3.
using System.Collections.Generic;

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        // The system (package "android") dimensions, in dp, with the ids they are looked up by.
        static readonly Dictionary<string, (int Id, float Dp)> dimens = new Dictionary<string, (int, float)>
        {
            ["status_bar_height"] = (0x01050000, 24),
        };

        Resources()
        {
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 3 };

        // 0 when no such resource exists, as on Android.
        public int GetIdentifier(string name, string defType, string defPackage) =>
            defType == "dimen" && defPackage == "android" && dimens.TryGetValue(name, out var d) ? d.Id : 0;

        public int GetDimensionPixelSize(int id)
        {
            foreach (var d in dimens.Values)
                if (d.Id == id)
                    return (int)(d.Dp * DisplayMetrics.Density + 0.5f);
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
    }
}
