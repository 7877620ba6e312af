// Stand-in for Xamarin.CommunityToolkit's Extensions and ObjectModel namespaces, which BelbeVia imports but takes nothing from.
namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    internal static class NamespaceMarker
    {
    }
}
