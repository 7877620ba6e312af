using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace BelbeVia.Views
{
    public partial class StoryDetailsPage : BaseContentPage
    {
    }
}
