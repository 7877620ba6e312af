namespace BelbeVia.Enums
{
    public enum EventsSortBy
    {
        /// <summary>
        /// The name is sent as the event list's sort value.
        /// </summary>
        Newest
    }
}
