/*
 * Toast severities: Success is 0 and so the default, then Error and Warning.
 */
namespace BelbeVia.Enums
{
    public enum ToastType
    {
        Success,
        Error,
        Warning
    }
}
