/*
 * Holds the English user interface texts as public static string fields, one field per text. The
 * fields are neither readonly nor const, so code elsewhere can assign other texts at run time. A
 * field read before any such assignment holds the text set here.
 */
namespace PortalPluginsManager.language
{
    static class Translations
    {
        public static string PluginManager = "Plugin Manager";
        public static string Error = "Error";
        /// <summary>
        /// Same message as the next field, with "for masterId" added at the end.
        /// </summary>
        public static string PrintScanJobResult_NoResponseFromCardPrintingAppForMasterId = "No Response from card printing application for masterId";
        public static string PrintScanJobResult_NoResponseFromCardPrintingApp = "No Response from card printing application";
        public static string failed = "failed";
        public static string Done = "Done";
        public static string PortalPluginsExtension = "Plugin Manager Extension";
        public static string PluginStatus = "Plugin Status";
        public static string ConfigureMDE = "Configure MDE";
        public static string Exit = "Exit";
        public static string PluginStatusManager = "Plugin Status Manager";
        public static string SaveSettings = "Save Settings";
        public static string PrintJobRetry = "Print Job Retry";
        public static string ResetOmnikey = "Reset Omnikey";
        public static string SelectExtension = "Select Extension";
        public static string ExtensionName = "Extension Name";
        public static string ExtensionClass = "Extension Class";
        public static string EnableExtension = "Enable Extension";
        public static string SelectMethod = "Select Method";
        public static string CustomData = "Custom Data";
        public static string ExtensionSettings = "Extension Settings";
        public static string ExtensionDiagnostics = "Extension Diagnostics";
        public static string Extension = "Extension";
    }
}
