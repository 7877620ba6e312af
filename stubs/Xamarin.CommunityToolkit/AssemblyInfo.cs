// Stand-in for Xamarin.CommunityToolkit's XAML namespace: maps http://xamarin.com/schemas/2020/toolkit to the namespaces of the used types.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
