// Stand-in for Plugin.InputKit.Shared.Commands, a namespace BelbeVia imports but takes nothing from.
namespace Plugin.InputKit.Shared.Commands
{
    internal static class NamespaceMarker
    {
    }
}
