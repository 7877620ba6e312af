namespace BelbeVia.Models.Ui
{
    /// <summary>
    /// One kind of notification and whether it goes by push and by email.
    /// </summary>
    public class Settings
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool PushEnabled { get; set; }
        public bool EmailEnabled { get; set; }
    }
}
