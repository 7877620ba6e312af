namespace BelbeVia.Models.Infrastructure
{
    /// <summary>
    /// A tapped push notification: its type and the ids of what it points at.
    /// </summary>
    public class NotificationModel
    {
        public string NotificationType { get; set; }
        public string ResourceId { get; set; }
        public string GroupId { get; set; }
    }
}
