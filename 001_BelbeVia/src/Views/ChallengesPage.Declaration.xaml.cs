using BelbeVia.Common;
using BelbeVia.Helpers;
using BelbeVia.Services;
using BelbeVia.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChallengesPage : BaseContentPage, IDestructible
	{
	}
}
