/*
 * Holds the built-in default for each application setting and looks one up by key. Each setting is
 * a two-element string array, with the key at index 0 and the default at index 1, and all of them
 * are created once when the class is first used. getAppSettingKeyDefaultValue walks an if-chain
 * that compares the key to each array's first element and returns the second element of the first
 * match, or an empty string when nothing matches. Adding a setting means declaring its array and
 * adding a branch; an array without a branch is never returned.
 */
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Models
{
    internal static class AppSettingsDefaults
    {
        /// <summary>
        /// Unlike the others, this key is a GUID-form string rather than a readable name. The
        /// lookup treats it like any other key and returns "1000".
        /// </summary>
        private static string[] AppBrandSetting = { "{CEC01BB8-F665-4BB5-9D7D-817AFA2285FB}", "1000" };
        private static string[] PluginManagerWSPort = { "PluginManagerWSPort", "83" };
        private static string[] PluginManagerWSSPort = { "PluginManagerWSSPort", "84" };
        private static string[] PluginManagerCheck = { "PluginManagerCheck", "300000" };
        private static string[] PluginManagerStatusCheck = { "PluginManagerStatusCheck", "30000" };
        private static string[] MonitorOtherApplications = { "MonitorOtherApplications", "true" };
        private static string[] PrintingPort = { "PrintingPort", "10011" };
        /// <summary>
        /// All defaults are strings that callers must parse. In the InMilliseconds settings, 30000
        /// is 30 seconds, 60000 is one minute and 5000 is five seconds.
        /// </summary>
        private static string[] CardCaptureTimeoutInMilliseconds = { "CardCaptureTimeoutInMilliseconds", "30000" };
        private static string[] FingerCaptureTimeoutInMilliseconds = { "FingerCaptureTimeoutInMilliseconds", "30000" };
        private static string[] PrintJobTimeoutInMilliseconds = { "PrintJobTimeoutInMilliseconds", "60000" };
        /// <summary>
        /// Calls StringConstants.getBrandApplicationInstallationPath() during type initialization,
        /// so the path is read once and kept. If that call throws, the first use of the class fails
        /// with a TypeInitializationException, and the class stays unusable for the rest of the
        /// process.
        /// </summary>
        private static string[] ApplicationInstallationPath = { "ApplicationInstallationPath", StringConstants.getBrandApplicationInstallationPath() };
        /// <summary>
        /// An empty default and an unknown key both come back as "", so the result alone does not
        /// tell a caller whether PrinterName is a known key.
        /// </summary>
        private static string[] PrinterName = { "PrinterName", "" };
        private static string[] OmnikeyName = { "OmnikeyName", "" };
        private static string[] PrintJobRetryInMilliseconds = { "PrintJobRetryInMilliseconds", "5000" };

        /// <summary>
        /// These Omnikey values are hex-digit text returned exactly as written; nothing here parses
        /// or checks them.
        /// </summary>
        private static string[] OMNIKEY_OID_ADF = { "OMNIKEY_OID_ADF", "2A8570811E1000070000020000" };
        private static string[] OMNIKEY_ENC_REF_PROD = { "OMNIKEY_ENC_REF_PROD", "030501" };
        private static string[] OMNIKEY_MAC_REF_PROD = { "OMNIKEY_MAC_REF_PROD", "030502" };
        private static string[] OMNIKEY_AUTH_REF_PROD = { "OMNIKEY_AUTH_REF_PROD", "030503" };
        private static string[] OMNIKEY_WRITE_BUFFER = { "OMNIKEY_WRITE_BUFFER", "100" };
        private static string[] OMNIKEY_MIFARE_TLV_LEGACY_MODE = { "OMNIKEY_MIFARE_TLV_LEGACY_MODE", "true" };
        private static string[] OMNIKEY_DEBUG = { "OMNIKEY_DEBUG", "false" };


        private static string[] Override_PACS_C1K = { "Override_PACS_C1K", "0" };

        private static string[] OmnikeyStandardWiegand = { "OmnikeyStandardWiegand", "true" };

        private static string[] MDE_Use_SerialCommDll = { "MDE_Use_SerialCommDll", "true" };
        /// <summary>
        /// One string holding four comma-separated names. The lookup returns it whole, and any
        /// splitting is left to the caller.
        /// </summary>
        private static string[] MDE_Comm_Devices_Names = { "MDE_Comm_Devices_Names", "MDE,RR,USB to UART,USB Serial Device" };

        private static string[] Printer_MDE_Enrolment = { "Printer_MDE_Enrolment", "false" };
        private static string[] PrinterReaderStation = { "PrinterReaderStation", "MIFARE" };

        // plugin properties
        private static string[] Plugin_Extension_Enabled = { "Plugin_Extension_Enabled", "false" };
        /// <summary>
        /// Every plugin extension field except Enabled defaults to empty, so the lookup gives ""
        /// for name, file, class, method and enroll data unless something else supplies values.
        /// </summary>
        private static string[] Plugin_Extension_Name = { "Plugin_Extension_Name", "" };
        private static string[] Plugin_Extension_Assembly_Filename = { "Plugin_Extension_Assembly_Filename", "" };
        private static string[] Plugin_Extension_Assembly_ClassName = { "Plugin_Extension_Assembly_ClassName", "" };
        private static string[] Plugin_Extension_Assembly_Class_MethodName = { "Plugin_Extension_Assembly_Class_MethodName", "" };
        private static string[] Plugin_Extension_Custom_Enroll_Data = { "Plugin_Extension_Custom_Enroll_Data", "" };

        // Nitgen
        private static string[] NitgenSecurityLevel = { "NitgenSecurityLevel", "5" };
        private static string[] NitgenEnrollQuality = { "NitgenEnrollQuality", "50" };
        private static string[] NitgenVerifyQuality = { "NitgenVerifyQuality", "30" };
        private static string[] NitgenIdentifyQuality = { "NitgenIdentifyQuality", "50" };

        // PKCOMPV2
        private static string[] ForceCompressionPKCOMPV2 = { "ForceCompressionPKCOMPV2", "true" };
        private static string[] ForcedCompressionPKCOMPV2Size = { "ForcedCompressionPKCOMPV2Size", "170" };
        /// <summary>
        /// Computed from the description of the PKCOMPV2 enum member at type initialization, so
        /// this default follows that description text rather than a literal written here.
        /// </summary>
        private static string[] MorphoTemplateType = { "MorphoTemplateType", EnumDescriptionHelper.GetDescriptionFromEnumValue(MorphoFormatEnum.PKCOMPV2) };
        private static string[] devMode = { "devMode", "false" };
        private static string[] devModeValidationType = { "devModeValidationType", "valid" };
        /// <summary>
        /// Uses the same call as ApplicationInstallationPath, so both start with the same path.
        /// They are still separate arrays under separate keys.
        /// </summary>
        private static string[] devApplicationInstalledPath = { "devApplicationInstalledPath", StringConstants.getBrandApplicationInstallationPath() };
        private static string[] IconReloadTime = { "IconReloadTime", "10" };
        private static string[] DefaultCamera = { "DefaultCamera", "" };
        /// <summary>
        /// The only public array here, so other code can read it directly. Arrays are mutable, so
        /// writing to its index 1 would also change what the lookup returns for this key.
        /// </summary>
        public static string[] CardReadWriteTimeoutInMilliseconds = { "CardReadWriteTimeoutInMilliseconds", "30000" };
        private static string[] ReverseMifareCsn = { "ReverseMifareCsn", "false" };
        private static string[] OmnikeyLanReaderAddress = { "OmnikeyLanReaderAddress", "http://192.168.63.99/cjax" };

        /// <summary>
        /// Uses string ==, an ordinal and case-sensitive comparison, so "devmode" does not match
        /// "devMode" and falls through to "". A null key matches nothing. The keys are all
        /// distinct, so branch order affects only how many comparisons run, not the result.
        /// </summary>
        public static string getAppSettingKeyDefaultValue(string key)
        {
            if (key == AppBrandSetting[0]) { return AppBrandSetting[1]; }
            else if (key == PluginManagerWSPort[0]) { return PluginManagerWSPort[1]; }
            else if (key == PluginManagerWSSPort[0]) { return PluginManagerWSSPort[1]; }
            else if (key == PluginManagerCheck[0]) { return PluginManagerCheck[1]; }
            else if (key == PluginManagerStatusCheck[0]) { return PluginManagerStatusCheck[1]; }
            else if (key == MonitorOtherApplications[0]) { return MonitorOtherApplications[1]; }
            else if (key == PrintingPort[0]) { return PrintingPort[1]; }
            else if (key == ApplicationInstallationPath[0]) { return ApplicationInstallationPath[1]; }
            else if (key == PrinterName[0]) { return PrinterName[1]; }
            else if (key == OmnikeyName[0]) { return OmnikeyName[1]; }
            else if (key == OmnikeyStandardWiegand[0]) { return OmnikeyStandardWiegand[1]; }
            else if (key == PrintJobRetryInMilliseconds[0]) { return PrintJobRetryInMilliseconds[1]; }
            else if (key == MDE_Use_SerialCommDll[0]) { return MDE_Use_SerialCommDll[1]; }
            else if (key == MDE_Comm_Devices_Names[0]) { return MDE_Comm_Devices_Names[1]; }
            else if (key == Printer_MDE_Enrolment[0]) { return Printer_MDE_Enrolment[1]; }
            else if (key == PrinterReaderStation[0]) { return PrinterReaderStation[1]; }
            else if (key == Plugin_Extension_Enabled[0]) { return Plugin_Extension_Enabled[1]; }
            else if (key == Plugin_Extension_Name[0]) { return Plugin_Extension_Name[1]; }
            else if (key == Plugin_Extension_Assembly_Filename[0]) { return Plugin_Extension_Assembly_Filename[1]; }
            else if (key == Plugin_Extension_Assembly_ClassName[0]) { return Plugin_Extension_Assembly_ClassName[1]; }
            else if (key == Plugin_Extension_Assembly_Class_MethodName[0]) { return Plugin_Extension_Assembly_Class_MethodName[1]; }
            else if (key == Plugin_Extension_Custom_Enroll_Data[0]) { return Plugin_Extension_Custom_Enroll_Data[1]; }
            else if (key == CardCaptureTimeoutInMilliseconds[0]) { return CardCaptureTimeoutInMilliseconds[1]; }
            else if (key == FingerCaptureTimeoutInMilliseconds[0]) { return FingerCaptureTimeoutInMilliseconds[1]; }
            else if (key == PrintJobTimeoutInMilliseconds[0]) { return PrintJobTimeoutInMilliseconds[1]; }
            else if (key == OMNIKEY_OID_ADF[0]) { return OMNIKEY_OID_ADF[1]; }
            else if (key == OMNIKEY_ENC_REF_PROD[0]) { return OMNIKEY_ENC_REF_PROD[1]; }
            else if (key == OMNIKEY_MAC_REF_PROD[0]) { return OMNIKEY_MAC_REF_PROD[1]; }
            else if (key == OMNIKEY_AUTH_REF_PROD[0]) { return OMNIKEY_AUTH_REF_PROD[1]; }
            else if (key == Override_PACS_C1K[0]) { return Override_PACS_C1K[1]; }
            else if (key == OMNIKEY_MIFARE_TLV_LEGACY_MODE[0]) { return OMNIKEY_MIFARE_TLV_LEGACY_MODE[1]; }
            else if (key == OMNIKEY_WRITE_BUFFER[0]) { return OMNIKEY_WRITE_BUFFER[1]; }
            else if (key == OMNIKEY_DEBUG[0]) { return OMNIKEY_DEBUG[1]; }
            else if (key == NitgenSecurityLevel[0]) { return NitgenSecurityLevel[1]; }
            else if (key == NitgenEnrollQuality[0]) { return NitgenEnrollQuality[1]; }
            else if (key == NitgenVerifyQuality[0]) { return NitgenVerifyQuality[1]; }
            else if (key == NitgenIdentifyQuality[0]) { return NitgenIdentifyQuality[1]; }
            else if (key == ForceCompressionPKCOMPV2[0]) { return ForceCompressionPKCOMPV2[1]; }
            else if (key == ForcedCompressionPKCOMPV2Size[0]) { return ForcedCompressionPKCOMPV2Size[1]; }
            else if (key == devMode[0]) { return devMode[1]; }
            else if (key == devModeValidationType[0]) { return devModeValidationType[1]; }
            else if (key == IconReloadTime[0]) { return IconReloadTime[1]; }
            else if (key == devApplicationInstalledPath[0]) { return devApplicationInstalledPath[1]; }
            else if (key == DefaultCamera[0]) { return DefaultCamera[1]; }
            else if (key == CardReadWriteTimeoutInMilliseconds[0]) { return CardReadWriteTimeoutInMilliseconds[1]; }
            else if (key == MorphoTemplateType[0]) { return MorphoTemplateType[1]; }
            else if (key == ReverseMifareCsn[0]) { return ReverseMifareCsn[1]; }
            else if (key == OmnikeyLanReaderAddress[0]) { return OmnikeyLanReaderAddress[1]; }
            // Reached for any key not listed above, including null.
            return "";
        }
    }
}
