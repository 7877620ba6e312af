using System.Collections.Generic;

namespace BelbeVia.Models.Infrastructure
{
    /// <summary>
    /// This device's push registration, sent as the body of "v1/accounts/registerdevice".
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
    }
}
