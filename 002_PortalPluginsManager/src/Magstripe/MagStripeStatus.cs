/*
 * Gives each encoder state a number that places it in the error, ready or busy band, and
 * getStatusText turns a state into the short English text shown for it.
 */
namespace PortalPluginsManager.Magstripe
{
    /// <summary>
    /// State of the magstripe encoder. Values up to 20 are errors, 21 to 40 ready states, above 40
    /// busy states; frmMagstripe colours its status box by these bands.
    /// </summary>
    public class MagStripeStatus
    {
        /// <summary>
        /// The numbers are compared as bands, so a new state must take a free value in the right
        /// band: 2, 3 and 9 to 20 are free for errors, 27 to 40 for ready states, and 46 and up for
        /// busy states.
        /// </summary>
        public enum magStripeStatus
        {
            // Errors (20 or less). Zero is the state before the first initialisation.
            NotInitialized = 0,
            InitError = 1,
            NoCard = 4,
            ReadError = 5,
            WriteError = 6,
            EraseError = 7,
            CoercivityError = 8,

            // Ready (21 to 40)
            Ready = 21,
            ReadOK = 22,
            WriteOK = 23,
            EraseOK = 24,
            HighCoercivity = 25,
            LowCoercivity = 26,

            // Busy (above 40)
            Initializing = 41,
            WaitingForCardRead = 42,
            WaitingForCardWrite = 43,
            WaitingForCardErase = 44,
            SettingCoercivity = 45
        }

        /// <summary>
        /// Every named state has its own phrase; the waiting states tell the user to swipe, while
        /// the OK states only confirm.
        /// </summary>
        public static string getStatusText(magStripeStatus status)
        {
            switch (status)
            {
                case magStripeStatus.NotInitialized: return "Not initialized";
                case magStripeStatus.InitError: return "Initialization error";
                case magStripeStatus.NoCard: return "No card swiped";
                case magStripeStatus.ReadError: return "Read error";
                case magStripeStatus.WriteError: return "Write error";
                case magStripeStatus.EraseError: return "Erase error";
                case magStripeStatus.CoercivityError: return "Coercivity not set";
                case magStripeStatus.Ready: return "Ready";
                case magStripeStatus.ReadOK: return "Read OK";
                case magStripeStatus.WriteOK: return "Write OK";
                case magStripeStatus.EraseOK: return "Erase OK";
                case magStripeStatus.HighCoercivity: return "High coercivity";
                case magStripeStatus.LowCoercivity: return "Low coercivity";
                case magStripeStatus.Initializing: return "Initializing";
                case magStripeStatus.WaitingForCardRead: return "Swipe card to read";
                case magStripeStatus.WaitingForCardWrite: return "Swipe card to write";
                case magStripeStatus.WaitingForCardErase: return "Swipe card to erase";
                case magStripeStatus.SettingCoercivity: return "Setting coercivity";
                // A value with no name, such as (magStripeStatus)3, falls through to ToString,
                // which gives the digits "3".
                default: return status.ToString();
            }
        }
    }
}
