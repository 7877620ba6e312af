// Stand-in for the Plugin.InputKit.Shared.Controls.Entry that AddStoryPage.xaml names: a Xamarin.Forms Entry.
namespace Plugin.InputKit.Shared.Controls
{
    public class Entry : Xamarin.Forms.Entry
    {
    }
}
