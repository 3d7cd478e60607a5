namespace PortalPluginsManager.Models
{
    /// <summary>
    /// The command sent to an extension library; the same shape as the extension's own model.
    /// </summary>
    public class extension_command
    {
        public string type { get; set; }
        public string validatePlugin { get; set; }
        public string enroll { get; set; }
        public string data { get; set; }
    }

    public class extension_response
    {
        public string type { get; set; }
        public string validatePlugin { get; set; }
        public extension_response_enroll_data[] enrollData { get; set; }
    }

    public class extension_response_enroll_data
    {
        public string type { get; set; }
        public string data { get; set; }
        public string finger { get; set; }
        public string templateQuality { get; set; }
        public string card { get; set; }
        public string pin { get; set; }
    }
}
