// Stand-in for Sharpnado.Tabs' XAML namespace: maps http://sharpnado.com to Sharpnado.Tabs.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]
