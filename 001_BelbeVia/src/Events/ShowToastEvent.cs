/*
 * Prism event whose payload is a ToastEventModel, passed through the event aggregator.
 */
using BelbeVia.Models.Infrastructure;
using Prism.Events;

namespace BelbeVia.Events
{
    public class ShowToastEvent : PubSubEvent<ToastEventModel>
    {

    }
}
