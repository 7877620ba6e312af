namespace BelbeVia.Enums
{
    public enum ChallengeOrderingEnum
    {
        /// <summary>
        /// The name is sent as the challenge list's sort value.
        /// </summary>
        Newest
    }
}
