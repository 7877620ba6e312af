/*
 * Content list filters; All is value 0, so it is the default.
 */
namespace BelbeVia.Enums
{
    public enum ContentFilterType
    {
        All,
        Popular,
        Relevant,
        Newest,
        ThisWeek
    }
}
