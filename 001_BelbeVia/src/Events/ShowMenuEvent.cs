/*
 * Prism event with a bool payload, published and subscribed through the event aggregator.
 */
using Prism.Events;

namespace BelbeVia.Events
{
    public class ShowMenuEvent : PubSubEvent<bool>
    {
    }
}
