/*
 * Shared colours, parsed once from hex strings when the class first loads.
 */
using Xamarin.Forms;

namespace BelbeVia.Common
{
    public static class Constants
    {
        public static readonly Color DarkGreen = Color.FromHex("#1B5E20");
    }
}
