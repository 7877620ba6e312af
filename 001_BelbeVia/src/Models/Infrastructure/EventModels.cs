namespace BelbeVia.Models.Infrastructure
{
    public class NotificationPermissionEventModel
    {
        public bool PermissionGranted { get; set; }
    }

    /// <summary>
    /// Which challenge tab to open, and whether the completed count was the one tapped.
    /// </summary>
    public class ChallengeStatsTapped
    {
        public int Index { get; set; }
        public bool CompletedTapped { get; set; }
    }
}
