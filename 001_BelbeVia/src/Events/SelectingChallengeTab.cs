/*
 * Prism event whose payload is a ChallengeStatsTapped, passed through the event aggregator.
 */
using BelbeVia.Models.Infrastructure;
using Prism.Events;

namespace BelbeVia.Events
{
    public class SelectingChallengeTab : PubSubEvent<ChallengeStatsTapped>
    {
    }
}
