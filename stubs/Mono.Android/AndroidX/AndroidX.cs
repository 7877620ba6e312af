// Stand-in for the AndroidX types 002 names: AppCompatActivity, ViewPager and the AndroidX.Core.Content namespace.
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    // MainActivity imports this namespace; none of its members is called.
    public static class ContextCompat
    {
    }
}
