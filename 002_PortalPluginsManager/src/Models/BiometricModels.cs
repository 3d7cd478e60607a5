/*
 * Declares enums for biometric template formats, coder versions, finger positions, print jobs and
 * enrol devices; they hold no logic, so each member matters only by its number or Description
 * text.
 */
using System;
using System.ComponentModel;

namespace PortalPluginsManager.Models
{
    /// <summary>
    /// Template format types of Suprema scanners
    /// </summary>
    public enum SupremaFormatEnum
    {
        /// <summary>
        /// UFM_TEMPLATE_TYPE_SUPREMA = 2001
        /// </summary>
        UFM_TEMPLATE_TYPE_SUPREMA = 2001,

        /// <summary>
        /// UFM_TEMPLATE_TYPE_ISO19794_2 = 2002,
        /// </summary>
        UFM_TEMPLATE_TYPE_ISO19794_2,

        /// <summary>
        /// UFM_TEMPLATE_TYPE_ANSI378 = 2003
        /// </summary>
        UFM_TEMPLATE_TYPE_ANSI378
    }

    /// <summary>
    /// Description repeats each member name; values are implicit, 0 for CFV up to 8 for PKLITE, so
    /// inserting a member renumbers those after it.
    /// </summary>
    public enum MorphoFormatEnum
    {
        [Description("CFV")]
        CFV,

        [Description("PKMAT")]
        PKMAT,

        [Description("PKCOMPV2")]
        PKCOMPV2,

        [Description("ANSI_378")]
        ANSI_378,

        [Description("ISO_19794_2_FMR")]
        ISO_19794_2_FMR,

        [Description("ISO_19794_2_Card_Format_Normal_Size")]
        ISO_19794_2_Card_Format_Normal_Size,

        [Description("ISO_19794_2_Card_Format_Compact_Size")]
        ISO_19794_2_Card_Format_Compact_Size,

        [Description("PK_FVP")]
        PK_FVP,

        [Description("PKLITE")]
        PKLITE,
    }

    public enum MorphoCoderAlgorithmEnum
    {
        /// <summary>
        /// Explicit numbers keep each coder's value fixed if members are reordered.
        /// </summary>
        V6 = 0, V9 = 1, V10 = 2, EmbeddedCoder = 3
    }

    /// <summary>
    /// Numbers run 1 to 10 from left little to right little, with 0 for unknown; the listing order
    /// is the reverse of the numbering.
    /// </summary>
    public enum BiometricFingerPosition
    {
        [Description("Unknown Finger")]
        UNKNOWN_FINGER = 0,

        [Description("Right Little Finger")]
        RIGHT_LITTLE = 10,

        [Description("Right Ring Finger")]
        RIGHT_RING = 9,

        [Description("Right Middle Finger")]
        RIGHT_MIDDLE = 8,

        [Description("Right Index Finger")]
        RIGHT_INDEX = 7,

        [Description("Right Thumb")]
        RIGHT_THUMB = 6,

        [Description("Left Thumb")]
        LEFT_THUMB = 5,

        [Description("Left Index Finger")]
        LEFT_INDEX = 4,

        [Description("Left Middle Finger")]
        LEFT_MIDDLE = 3,

        [Description("Left Ring Finger")]
        LEFT_RING = 2,

        [Description("Left Little Finger")]
        LEFT_LITTLE = 1
    }

    public enum PrintJobTypeEnum
    {
        CANCEL_JOB,
        SCAN_ONLY,
        SCAN_WAIT,
        PRINT_JOB,
        SCAN_WRITE_ONLY,
        SCAN_WRITE_WAIT,
        SCAN_THEN_PRINT
    }

    public enum FargoPrintJobTypeEnum
    {
        MAGENCODE_ONLY = -2,
        SCAN_ONLY = -1,
        PRINT_ONLY = 0,
        PRINT_SCAN = 0x0001,
        /// <summary>
        /// Takes no explicit value, so it follows PRINT_SCAN and equals 2.
        /// </summary>
        PRINT_MAGENCODE
    }

    /// <summary>
    /// FAILURE is 0, the default of an unset value, so an uninitialised status reads as FAILURE
    /// rather than UNKNOWN.
    /// </summary>
    public enum FargoPrintStatus
    {
        SUCCESS = 1,
        FAILURE = 0,
        UNKNOWN = -1
    }
    
    /// <summary>
    /// SINGLE through MULTIPLE count up from 1.
    /// </summary>
    public enum BioEnrollDevice
    {
        DEFAULT = 0,
        SINGLE,
        WAVE_LEFT,
        WAVE_RIGHT,
        WAVE_BOTH,
        MULTIPLE
    }

    /// <summary>
    /// DUAL is 0 and so the default format.
    /// </summary>
    public enum MDEFormatEnum
    {
        DUAL, LOW_TAG, HIGH_TAG
    }
}
