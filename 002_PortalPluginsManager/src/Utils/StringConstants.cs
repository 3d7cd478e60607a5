/*
 * Holds shared string constants for plugin command names, extension request names, validation
 * results and brand identifiers. It also maps the current brand held in PluginHelpers.brand to its
 * installation folder. Each brand array pairs a name at index 0 with a code at index 1, and only
 * index 0 is used here.
 */
using System.Web.Script.Serialization;

namespace PortalPluginsManager.Utils
{
    static class StringConstants
    {
        public static string NOT_VALID = "notvalid";
        public static string VALID = "valid";
        public static string UNPLUGGED = "unplugged";
        public static string COMMAND_CAMERA = "camera";
        public static string COMMAND_PRINT = "print";
        public static string COMMAND_MDE = "mde";
        public static string COMMAND_MORPHO = "morpho";
        public static string COMMAND_IDEMIA = "Idemia";
        public static string COMMAND_NITGEN = "nitgen";
        public static string COMMAND_SUPREMA = "suprema";
        public static string COMMAND_OMNIKEY = "omnikey";
        public static string COMMAND_MAGSTRIPE = "magstripe";
        public static string COMMAND_EXTENSION = "extension";
        public static string COMMAND_ALLAVAN = "allavan";
        public static string COMMAND_CONTROLID = "controlid";
        /// <summary>
        /// Lists every plugin command except COMMAND_VALIDATE_ALL, which is kept apart.
        /// COMMAND_IDEMIA comes last and, unlike the others, is not all lower case, so
        /// case-sensitive comparisons must match it as written.
        /// </summary>
        public static string[] ALL_PLUGINS = { COMMAND_CAMERA, COMMAND_PRINT, COMMAND_MDE, COMMAND_MORPHO, COMMAND_NITGEN, COMMAND_SUPREMA, COMMAND_OMNIKEY, COMMAND_EXTENSION, COMMAND_ALLAVAN, COMMAND_CONTROLID, COMMAND_IDEMIA };
        public static string COMMAND_VALIDATE_ALL = "any";
        public static string EXT_VALIDATION_REQUEST = "validatePlugin";
        public static string EXT_ENROLL_REQUEST = "enroll";
        public static string EXT_GET_SCHEMA_REQUEST = "getSchema";
        public static string EXT_GET_FEATURES_REQUEST = "getFeatures";
        public static string TRUE = "true";
        public static string FALSE = "false";
        public static string DEFAULT = "DEFAULT";
        public static string CLIENT_ROOT_PATH = "rootPath";
        public static string ApplicationBrandSettingName = "{CEC01BB8-F665-4BB5-9D7D-817AFA2285FB}";

        public static string[] BRAND_PORTAL = { "portal", "1000" };
        public static string[] BRAND_CALRARA = { "calrara", "1100" };
        public static string[] BRAND_HID = { "hid", "1010" };
        public static string[] BRAND_RENVETEC = { "renvetec", "1001" };
        public static string[] BRAND_PRIMO = { "primo", "1011" };
        public static string[] BRAND_PMT = { "pmt", "1110" };
        /// <summary>
        /// Compares PluginHelpers.brand with index 0 of each brand array in turn, using ordinal,
        /// case-sensitive string equality, and returns the first matching path. Each path ends in a
        /// backslash, so a file name can be appended directly. For example, "pmt" matches BRAND_PMT
        /// and yields its folder, while "PMT" matches nothing.
        /// </summary>
        public static string getBrandApplicationInstallationPath()
        {
            if (PluginHelpers.brand == BRAND_PORTAL[0])
            {
                return "C:\\Program Files (x86)\\Privetra Technologies\\Access Portal\\Plugin Manager\\";
            }
            else if (PluginHelpers.brand == BRAND_CALRARA[0])
            {
                return "C:\\Program Files (x86)\\CALRARA\\CALRARA Plugin Manager\\";
            }
            else if (PluginHelpers.brand == BRAND_HID[0])
            {
                return "C:\\Program Files (x86)\\HID Global\\HID Plugin Manager\\";
            }
            else if (PluginHelpers.brand == BRAND_RENVETEC[0])
            {
                return "C:\\Program Files (x86)\\RENVETEC Belderia\\Renvetec Belderia Plugin Manager\\";
            }
            else if (PluginHelpers.brand == BRAND_PRIMO[0])
            {
                return "C:\\Program Files\\Privetra Technologies\\Privetra Technologies Primo\\Plugin Manager\\";
            }
            else if (PluginHelpers.brand == BRAND_PMT[0])
            {
                return "C:\\Program Files\\BririRa\\BririRa Plugin Manager\\";
            }
            // Reached when the brand is null, empty or unknown. Callers then get null instead of a
            // path and must check for it before building file paths.
            return null;
        }
    }
}
