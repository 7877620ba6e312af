// Stand-in for Xamarin.CommunityToolkit.Helpers.XCT: Init has nothing to set up here.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
