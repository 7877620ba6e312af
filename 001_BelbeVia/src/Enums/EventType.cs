/*
 * Two event formats, in-person only (0) and virtual only (1), with no combined value.
 */
namespace BelbeVia.Enums
{
    public enum EventType
    {
        InPersonOnly,
        VirtualOnly
    }
}
