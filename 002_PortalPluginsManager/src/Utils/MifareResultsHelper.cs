namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// Pairs a card UID string with 1 when its bytes were reversed, else 0; neither value is validated here.
    /// </summary>
    public class MifareResultsHelper
    {
        public string Uuid { get; set; }
        public int ReversedBytes { get; set; }

        public MifareResultsHelper(string uuid, int reversedBytes)
        {
            Uuid = uuid;
            ReversedBytes = reversedBytes;
        }
    }
}
