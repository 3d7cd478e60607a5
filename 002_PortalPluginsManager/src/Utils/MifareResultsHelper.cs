namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// Pairs a card UID string with an integer flag; neither value is validated here.
    /// </summary>
    public class MifareResultsHelper
    {
        public string Uuid { get; set; }
        public int Flag { get; set; }

        public MifareResultsHelper(string uuid, int flag)
        {
            Uuid = uuid;
            Flag = flag;
        }
    }
}
