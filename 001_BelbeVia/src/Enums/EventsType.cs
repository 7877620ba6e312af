/*
 * Splits event lists into upcoming (0, the default) and past (1).
 */
namespace BelbeVia.Enums
{
    public enum EventsType
    {
        Upcoming,
        Past
    }
}
