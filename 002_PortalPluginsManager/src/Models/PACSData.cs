/*
 * Holds the results of one card read as public auto-properties with no logic: card number, PACS
 * values, raw data, bit counts and detected card types, so every value is whatever the caller
 * assigns.
 */
using PortalPluginsManager.HID;

namespace PortalPluginsManager.Models
{

    public class PACSData
    {
        public string CID_FC { get; set; }
        public string CardNumber { get; set; }
        public string PACS { get; set; }
        public string rawPacsDataHex { get; set; }
        public string rawPacsDataNumberFullParity { get; set; }
        /// <summary>
        /// PACSLength, PACSUnusedBits, rawBits and reversedBytes are plain ints with no range
        /// checks here; each starts at 0 until set.
        /// </summary>
        public int PACSLength { get; set; }
        public int PACSUnusedBits { get; set; }
        public string PACSMessage { get; set; }
        public PortalCardTypes Portal_Card_Type { get; set; }
        public CardBitLengthCheckEnum DetectedCardType { get; set; }
        public int rawBits { get; set; }

        public ReadType readType { get; set; }

        public CardType cardType { get; set; }

        public int reversedBytes { get; set; }
    }
}
