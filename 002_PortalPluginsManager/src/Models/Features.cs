namespace PortalPluginsManager.Models
{
    /// <summary>
    /// The replies to getFeatures and getSchema; "%appVersion%" is replaced by the version. Their
    /// content is written by the start issue.
    /// </summary>
    public static class Features
    {
        public static string features = "";
        public static string schema = "";
    }
}
