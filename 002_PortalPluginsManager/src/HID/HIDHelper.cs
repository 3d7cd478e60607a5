/*
 * Defines a three-value context scope enum and card format names tied to bit lengths.
 */
using System.ComponentModel;

namespace PortalPluginsManager.HID
{
    public enum SCardContextScope
    {
        User = 0,
        Terminal = 1,
        System = 2,
    }

    public enum CardBitLengthCheckEnum
    {
        [Description("26")] H10301_26BIT = 26,
        [Description("37")] H10302_37BIT = 37,
        /// <summary>
        /// Shares the Description "37" with H10302_37BIT but needs a distinct numeric value.
        /// </summary>
        [Description("37")] H10302_H10304_37BIT = 372,
        [Description("35")] C1K_35BIT = 35,
        [Description("48")] C1K_48BIT = 48,
        [Description("5")] UNKNOWN = 5
    }
}
