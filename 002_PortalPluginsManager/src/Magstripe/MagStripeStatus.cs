namespace PortalPluginsManager.Magstripe
{
    /// <summary>
    /// State of the magstripe encoder. Values up to 20 are errors, 21 to 40 ready states, above 40
    /// busy states.
    /// </summary>
    public class MagStripeStatus
    {
        public enum magStripeStatus
        {
            InitError = 1
        }

        public static string getStatusText(magStripeStatus status)
        {
            return status.ToString();
        }
    }
}
