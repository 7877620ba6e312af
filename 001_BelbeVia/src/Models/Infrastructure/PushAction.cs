/*
 * Two push action identifiers, ActionA (0) and ActionB (1).
 */
namespace BelbeVia.Models.Infrastructure
{
    public enum PushAction
    {
        ActionA,
        ActionB
    }
}
