// Stand-in for Xamarin.Essentials.DeviceDisplay: a fixed phone-sized main display (there is no device).
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        // 1080 x 2340 pixels at density 2.75, i.e. about 393 x 851 device-independent units.
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
