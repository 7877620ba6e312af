/*
 * Maps an integer onto one of six colors in the running application's resource dictionary, cycling
 * through them by remainder.
 */
using Xamarin.Forms;

namespace BelbeVia.Extensions
{
    public static class IntExtensions
    {
        public static Color ToStoryColor(this int id)
        {
            // The remainder picks the key: id 7 gives 1 and storyColor2. In C# a negative id gives
            // a negative remainder, e.g. -1 % 6 is -1, which lands on the gray default.
            switch (id % 6)
            {
                case 0:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor1"];
                case 1:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor2"];
                case 2:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor3"];
                case 3:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor4"];
                case 4:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor5"];
                case 5:
                    return (Color)Prism.PrismApplicationBase.Current.Resources["storyColor6"];
                default:
                    return Color.Gray;
            }
        }
    }
}
