/*
 * Static helpers let the plugin manager write to the Windows event log, convert hex, read and
 * write appSettings, locate and validate plugin folders, talk to a serial card reader, run
 * fingerprint, camera and card-reader capture dialogs, send print jobs to a local helper process
 * over TCP, and call an extension library by reflection. Most paths begin with
 * setOrGetSettingElseCreateWithDefaults and GetPortalPath, which resolve settings and folders.
 * Failures are mostly caught, logged through LogException and turned into placeholder or status
 * strings. Shared static state includes one COMPortManager for every serial command, template
 * fields reused across enrolments, and mfingerIndex, used by enrollMorpho, enrollMorphoWave and
 * enrollAllavan alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Management;
using System.Diagnostics;
using PortalPluginsManager.Models;
using AForge.Video.DirectShow;
using System.Web.Script.Serialization;
using System.Configuration;
using System.Text;
using PortalPluginsManager.language;
using System.Data;
using System.Net.Sockets;
using PortalPluginsManager.Printing;
using PortalPluginsManager.Forms.ControlID;
using NITGEN.SDK.NBioBSP;
using System.Globalization;
using PortalPluginsManager.Forms.wave;
using PortalPluginsManager.Forms.allavan;
using System.Runtime.CompilerServices;
using System.Numerics;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// All members are static, so each field below exists once per process and every caller, on any
    /// thread, reads and changes the same value.
    /// </summary>
    internal static class PluginHelpers
    {
        /// <summary>
        /// The one serial port wrapper shared by openPort, cmdSynchronise and readTagFromMDEImprox.
        /// Each command reconfigures it through openPort, uses it and closes it, so two commands
        /// running at once would share one port object and one DataStream buffer.
        /// </summary>
        private static COMPortManager comm = new COMPortManager();
        public static string brand = "portal";
        public static bool isStatusLoaded = false;
        public static bool isDevMode = false;
        public static string isDevModeValidationType = StringConstants.VALID;
        public static int printJobRetryWaitInSeconds = 5;
        /// <summary>
        /// Used by printCard and printTest both as the timeout text sent inside the print job and,
        /// multiplied by 60, as the send and receive timeout argument; with the default of 1 that
        /// argument is 60.
        /// </summary>
        public static int PrintJobTimeoutInMinutes = 1;
        public static bool hasMDEDriverInstallerBeenRunYet = false;

        /// <summary>
        /// Native functions bound from SerialCommDll.dll at their first call; if the DLL cannot be
        /// found on the normal Windows DLL search path, that call throws DllNotFoundException.
        /// </summary>
        [DllImport("SerialCommDll.dll")]
        public static extern IntPtr readTagFromMDE();

        [DllImport("SerialCommDll.dll")]
        public static extern void configureMDE();

        /// <summary>
        /// Writes one entry to the Windows event log under the source named by
        /// Translations.PluginManager, creating the source when it is missing. The language fills
        /// caller and lineNumber from the call site, so callers pass only the first three
        /// arguments; both become a prefix such as "cmdSynchronise (line: 42)." placed before Info.
        /// </summary>
        public static void LogException(string ErrorDescription, string Info, EventLogEntryType evltype, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            string strSource = Translations.PluginManager;
            // The prefix is added before the length cap, so it counts toward the 10,000 characters
            // kept.
            Info = caller + " (line: " + lineNumber + ")." + Environment.NewLine + Info;
            // After the prefix Info is never empty, so only the length test matters here; a
            // 12,000-character text is cut to its first 10,000 characters.
            if (!String.IsNullOrEmpty(Info) && Info.Length > 10000)
            {
                Info = Info.Substring(0, 10000).ToString();
            }

            // SourceExists searches every event log, including ones the process may not be allowed
            // to read, so it and CreateEventSource can throw; that case is sent to the catch
            // below.
            try
            {
                //first, find or create...
                if (!EventLog.SourceExists(strSource))
                {
                    EventLog.CreateEventSource(strSource, strSource);
                }
            }
            catch
            {
                //if not, it means the name already exsits so remove it
                EventLog[] eventLogs = EventLog.GetEventLogs();
                // Every log whose name's first four characters contain the first four characters
                // of the source name is cleared, deleted, and the source is created again with
                // itself as the log name.
                foreach (EventLog oLog in eventLogs)
                {
                    if (oLog.Log.Substring(0, 4).ToString().Contains(strSource.Substring(0, 4)))
                    {
                        oLog.Clear();
                        EventLog.Delete(oLog.Log);
                        EventLog.CreateEventSource(strSource, strSource);
                    }
                }
            }


            //after our naming mess, we are able to either write to the event log
            EventLog log = new EventLog();
            log.Source = strSource;
            // The entry starts with two blank lines, then ErrorDescription (in this class usually
            // the current time), a line break and the prefixed Info; evltype sets the entry level.
            log.WriteEntry(Environment.NewLine + Environment.NewLine + ErrorDescription + Environment.NewLine + Info, evltype);
        }

        /// <summary>
        /// Turns each byte into two upper-case hex digits with no separator, so {0x0A, 0xFF} gives
        /// "0AFF". The builder is sized to exactly twice the byte count, and an empty array gives
        /// an empty string.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Reverses ByteArrayToString: every two characters are parsed as one base-16 byte, so
        /// "0AFF" gives {10, 255}, and lower-case digits are accepted too. The length must be even:
        /// with "ABC" the final Substring(2, 2) runs past the end and throws
        /// ArgumentOutOfRangeException, and a pair that is not hex throws FormatException.
        /// </summary>
        public static byte[] StringToByteArray(String hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Returns a new 2048-byte buffer holding ba at the front and byte 32, the ASCII space,
        /// everywhere else; input longer than 2048 bytes is cut. A 3-byte input gives those 3 bytes
        /// followed by 2045 spaces.
        /// </summary>
        public static byte[] ConvertByteArrLen(byte[] ba)
        {
            byte[] resizedArr = new byte[2048];

            // The whole buffer is filled with spaces first so BlockCopy only has to overwrite the
            // front; a new array would otherwise hold zeros in the tail.
            for (int i = 0; i < resizedArr.Length; i++)
            {
                resizedArr[i] = 32;
            }

            Buffer.BlockCopy(ba, 0, resizedArr, 0, Math.Min(ba.Length, 2048));
            return resizedArr;
        }

        /// <summary>
        /// Checks if plugin directories exist.
        /// </summary>
        public static bool DirectoriesExist(string pluginType)
        {
            //Check drivers directory exists
            bool dir = false;

            // GetPortalPath also saves the install path setting on every call, so this existence
            // check writes the config file as a side effect.
            string brandPluginPath = GetPortalPath(pluginType);

            try
            {
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(brandPluginPath);
                dir = d.Exists;

                if (!d.Exists)
                {
                    // When the folder is missing and its path contains the lower-case text
                    // "morpho", a second folder with that text replaced by "Idemia" is tried, so
                    // either folder counts as present. The match is case-sensitive: a path holding
                    // "Morpho" gets no second try.
                    if (brandPluginPath.Contains("morpho"))
                    {
                        string idemiaDir = brandPluginPath.Replace("morpho", "Idemia");
                        System.IO.DirectoryInfo di2 = new System.IO.DirectoryInfo(idemiaDir);
                        dir = di2.Exists;
                    }
                }
            }
            catch
            {
                // Any failure, such as an invalid path character or an access error, is reported
                // as a missing folder.
                dir = false;
            }
            return dir;
        }

        /// <summary>
        /// Returns the folder that holds filename: the first subdirectory under rootpath, at any
        /// depth, that contains it, or rootpath when no subdirectory does. rootpath comes back both
        /// when the file sits only in the root and when it is found nowhere, so the result alone
        /// does not separate those cases. A subdirectory match replaces the root even when the root
        /// also holds the file.
        /// </summary>
        public static string FileExists(string rootpath, string filename)
        {
            string path = rootpath;
            if (File.Exists(Path.Combine(rootpath, filename)))
                path = rootpath;

            // AllDirectories lists the whole tree before the loop starts; an unreadable subfolder
            // makes GetDirectories throw, and this method does not catch it.
            foreach (string subdir in Directory.GetDirectories(rootpath, "*", System.IO.SearchOption.AllDirectories))
            {
                if (File.Exists(Path.Combine(subdir, filename)))
                {
                    path = subdir;
                    break;
                }
            }
            return path;
        }

        /// <summary>
        /// True when filename exists in directory or in any subdirectory beneath it. Exceptions are
        /// swallowed and keep the value found so far: a hit in the root followed by a failure while
        /// listing subfolders still returns true, while a failure before any hit returns false.
        /// </summary>
        public static bool doesFileExist(string directory, string filename)
        {
            bool exists = false;

            try
            {
                if (File.Exists(Path.Combine(directory, filename)))
                    exists = true;

                // The loop does not stop at the first hit; it only ever sets the flag to true, so
                // extra matches change nothing.
                foreach (string subdir in Directory.GetDirectories(directory, "*", System.IO.SearchOption.AllDirectories))
                {
                    if (File.Exists(Path.Combine(subdir, filename)))
                        exists = true;
                }
            }
            catch
            {

            }

            return exists;
        }

        /// <summary>
        /// True when stringCompare contains any comma-separated entry of csvString. Entries are not
        /// trimmed, so "COM, USB" tests for " USB" with its leading space, and the test is
        /// case-sensitive. An empty entry, as in "a,,b" or after a trailing comma, matches every
        /// string, because Contains of an empty string is true.
        /// </summary>
        public static bool ContainsAny(string stringCompare, string csvString)
        {
            string[] arrayValues = csvString.Split(',');
            foreach (string s in arrayValues)
            {
                if (stringCompare.Contains(s))
                    return true;
            }

            return false;
        }

        // One call at a time: the status window's timer and the WebSocket commands use the settings
        // file from their own threads, and a read during another call's save finds it half written.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string setOrGetSettingElseCreateWithDefaults(string key, bool isSet = false, string setValue = null)
        {
            string value = null;

            // The file is read on every call: RefreshSection does not reload the cached section
            // on every runtime, and a stale cache would hide keys added or saved since.
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;

            // A missing key is always added and saved: with isSet its value is setValue, otherwise
            // the default from AppSettingsDefaults, so the first read of any key creates it in the
            // config file. An existing key is overwritten when isSet is true and only read
            // otherwise.
            if (settings[key] == null)
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                if (isSet)
                {
                    config.AppSettings.Settings.Add(key, setValue);
                    value = setValue;
                }
                else
                {
                    // A default looked up for an unknown key is stored and returned as is,
                    // whatever AppSettingsDefaults gives back.
                    string defaultKeyValue = AppSettingsDefaults.getAppSettingKeyDefaultValue(key);

                    config.AppSettings.Settings.Add(key, defaultKeyValue);
                    value = defaultKeyValue;
                }
                
                // Save writes only modified sections; RefreshSection then drops the cached
                // appSettings so readers using ConfigurationManager.AppSettings see the new key.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            else
            {
                if (isSet)
                {
                    var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    // The old value is replaced and saved, and the method returns setValue itself
                    // rather than reading the file back.
                    config.AppSettings.Settings[key].Value = setValue;
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");

                    value = setValue;
                }
                else
                {
                    // A read of an existing key writes nothing to disk.
                    value = settings[key].Value;
                }
            }

            return value;
        }

        public static string GetPortalPath(string pluginType)
        {
            string pluginPath = StringConstants.getBrandApplicationInstallationPath() + @"\" + pluginType + @"\";

            // The install root is the folder of the running assembly with a trailing backslash.
            // Passing isSet true stores it under ApplicationInstallationPath on every call and
            // returns it, so that setting mirrors where the executable runs from and every call
            // saves the config file.
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            pluginPath = setOrGetSettingElseCreateWithDefaults("ApplicationInstallationPath", true, appPath);

            // CLIENT_ROOT_PATH returns the root itself. Each listed plugin type appends its own
            // constant as a subfolder with a trailing backslash: for a type whose constant is
            // "abc", C:\App\ becomes C:\App\abc\. Any other type gets the root unchanged.
            if (pluginType == StringConstants.CLIENT_ROOT_PATH)
            {
                return pluginPath;
            }
            else if (pluginType == StringConstants.COMMAND_MDE)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_MDE + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_MORPHO)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_MORPHO + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_IDEMIA)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_IDEMIA + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_SUPREMA)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_SUPREMA + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_NITGEN)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_NITGEN + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_PRINT)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_PRINT + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_OMNIKEY)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_OMNIKEY + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_MAGSTRIPE)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_MAGSTRIPE + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_EXTENSION)
            {
                // The extension folder is where GetPluginValidation and loadExtensionAndExecute
                // look for the extension DLL.
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_EXTENSION + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_CAMERA)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_CAMERA + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_ALLAVAN)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_ALLAVAN + @"\");
            }
            else if (pluginType == StringConstants.COMMAND_CONTROLID)
            {
                pluginPath = Path.Combine(pluginPath, StringConstants.COMMAND_CONTROLID + @"\");
            }

            return pluginPath;
        }

        public static string GetPluginValidation(string pluginType)
        {
            // Starts empty, so a pluginType not matched below returns "", which is neither VALID
            // nor NOT_VALID.
            string validationType = "";

            // For folder-based plugins, validity only means the plugin's folder exists under the
            // install root, or its morpho-to-Idemia variant; no file inside it is checked.
            if (pluginType == StringConstants.COMMAND_MDE)
            {
                if (DirectoriesExist(StringConstants.COMMAND_MDE))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_MORPHO)
            {
                if (DirectoriesExist(StringConstants.COMMAND_MORPHO))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_IDEMIA)
            {
                if (DirectoriesExist(StringConstants.COMMAND_IDEMIA))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_NITGEN)
            {
                if (DirectoriesExist(StringConstants.COMMAND_NITGEN))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_SUPREMA)
            {
                if (DirectoriesExist(StringConstants.COMMAND_SUPREMA))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_PRINT)
            {
                if (DirectoriesExist(StringConstants.COMMAND_PRINT))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_OMNIKEY)
            {
                if (DirectoriesExist(StringConstants.COMMAND_OMNIKEY))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_MAGSTRIPE)
            {
                if (DirectoriesExist(StringConstants.COMMAND_MAGSTRIPE))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_EXTENSION)
            {
                // The extension counts as valid only when a DLL named by the
                // Plugin_Extension_Assembly_Filename setting plus ".dll" is found in the extension
                // folder or any folder beneath it; reading that setting creates it with its
                // default when absent.
                bool extensionFileExists = PluginHelpers.doesFileExist(GetPortalPath(StringConstants.COMMAND_EXTENSION), PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false, null) + ".dll");

                if (extensionFileExists)
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_CAMERA)
            {
                if (DirectoriesExist(StringConstants.COMMAND_CAMERA))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_ALLAVAN)
            {
                if (DirectoriesExist(StringConstants.COMMAND_ALLAVAN))
                {
                    validationType = StringConstants.VALID;
                }
                else
                {
                    validationType = StringConstants.NOT_VALID;
                }
            }
            else if (pluginType == StringConstants.COMMAND_CONTROLID)
            {
                /* NOTE: Control ID readers are always reported as valid here.
                 */
                validationType = StringConstants.VALID;
            }

            return validationType;
        }

        /// <summary>
        /// Splits input of the form "a:b;c:d" at ';' and then at ':'. The chosen half is returned
        /// only when the part after its colon is not "0"; otherwise, and for any type other than 0
        /// or 1, the result is "0:0". For "X:5;Y:0", type 0 gives "X:5" and type 1 gives "0:0".
        /// </summary>
        public static string readtagType(string decodeThisValue, int type)
        //0 = only type, 1 = only number
        {

            char[] splitType = { ';' };
            char[] splitTypeInner = { ':' };
            string returnValueTagType = "0:0";

            String[] parts = decodeThisValue.Split(splitType);

            string typePart = parts[0];

            // Input without a ';', or a half without a ':', makes these index lookups throw
            // IndexOutOfRangeException, since each needs a second element.
            string numberPart = parts[1];

            String[] splitFirst = typePart.Split(splitTypeInner);
            String[] splitLast = numberPart.Split(splitTypeInner);

            if (type == 0)
            {
                // Only the first two colon fields are used, so "X:5:7" yields "X:5".
                if (splitFirst[1].ToString() != "0")
                {
                    returnValueTagType = splitFirst[0].ToString() + ":" + splitFirst[1].ToString();
                }

            }
            else if (type == 1)
            {
                if (splitLast[1].ToString() != "0")
                {
                    returnValueTagType = splitLast[0].ToString() + ":" + splitLast[1].ToString();
                }

            }

            return returnValueTagType;
        }

        /// <summary>
        /// Returns the text between the first and second ':' of tagFull, so "X:123" gives "123".
        /// Without a ':' the lookup at index 1 throws IndexOutOfRangeException; the initial "0" is
        /// always replaced.
        /// </summary>
        public static string returntagNumber(string tagFull)
        {
            char[] splitTag = { ':' };

            string tagNumber = "0";
            String[] tagNumberOnly = tagFull.Split(splitTag);
            tagNumber = tagNumberOnly[1].ToString();

            return tagNumber;
        }

        /// <summary>
        /// Returns the text before the first ':'; a string with no colon comes back whole.
        /// </summary>
        public static string returntagType(string tagFull)
        {
            char[] splitTag = { ':' };

            string tagType = "0";
            String[] tagTypeOnly = tagFull.Split(splitTag);
            tagType = tagTypeOnly[0].ToString();

            return tagType;
        }

        /// <summary>
        /// Sends the CMD_SYNCHRONISATION_MESSAGE command on the mDE serial comm port.
        /// </summary>
        public static void cmdSynchronise()
        {
            try
            {
                // The wait budget comes from CardReadWriteTimeoutInMilliseconds; a value that is
                // not a number throws here, and the catch below only logs it.
                int cardCaptureTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("CardReadWriteTimeoutInMilliseconds", false, null));

                // openPort chooses and opens the port; when no matching device is listed or it
                // fails to open, nothing is sent and nothing is logged.
                if (openPort())
                {
                    // Old bytes are dropped so the end-of-reply test below only sees the answer to
                    // this command.
                    comm.flushBuffers();
                    // The frame is CMD_HEADER, the length field "0001", the command, then a CRC
                    // computed over exactly those three parts, ended by CR LF.
                    var cmdCRC = ImproxCommandsAndResponses.getCRC(ImproxCommandsAndResponses.CMD_HEADER + "0001" + ImproxCommandsAndResponses.CMD_SYNCHRONISATION_MESSAGE);

                    comm.WriteData(ImproxCommandsAndResponses.CMD_HEADER + "0001" + ImproxCommandsAndResponses.CMD_SYNCHRONISATION_MESSAGE + cmdCRC + "\r\n");
                    bool doneReading = false;
                    // The body runs at least once, so a setting of 0 or less still allows one
                    // pass; with 3000, at most 30 passes run, about 3 seconds of waiting.
                    do
                    {
                        // A reply counts as complete once the stream is non-empty and ends with
                        // CR; its content is only logged, not checked.
                        if (comm.DataStream.ToString().Length > 0 && comm.DataStream.ToString().EndsWith("\r"))
                        {
                            cardCaptureTimeoutInMilliseconds = 0;
                            doneReading = true;
                            LogException(DateTime.Now.ToString(), "MDE read, CMD sync done. " + comm.DataStream.ToString(), EventLogEntryType.Information);
                        }

                        // Each pass sleeps 100 ms and counts 100 ms off the setting.
                        cardCaptureTimeoutInMilliseconds -= 100;
                        System.Threading.Thread.Sleep(100);
                    }
                    while (!doneReading && cardCaptureTimeoutInMilliseconds > 0);

                    // The port is closed whether or not a reply came, so each call opens it
                    // afresh.
                    comm.ClosePort();

                    // A timeout is logged at Information level, the same level as a success.
                    if (!doneReading)
                    {
                        LogException(DateTime.Now.ToString(), "MDE read, CMD Sync Failed.", EventLogEntryType.Information);
                    }
                }
            }
            catch (Exception ce)
            {
                // Every exception, from a bad timeout setting to a port error, is logged and
                // swallowed, so the caller gets no sign of success or failure.
                LogException(DateTime.Now.ToString(), ce.Message, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Send the mDE command for new card read mode (we are not in buffer mode).
        /// </summary>
        public static Tuple<string, PortalCardTypes> readTagFromMDEImprox()
        {
            // Stays null unless a reply with a non-zero tag type is parsed, so null covers
            // timeout, no port, an empty type field and an error alike.
            Tuple<string,PortalCardTypes> cardStringAndTypeRead = null;

            try
            {
                // A separate setting, CardCaptureTimeoutInMilliseconds, bounds this wait; it is
                // consumed in 500 ms steps below, so 10000 allows 20 passes.
                int cardCaptureTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", false, null));

                if (openPort())
                {
                    bool doneReading = false;

                    comm.flushBuffers();

                    // Same frame layout as in cmdSynchronise, with length field "0002" and the tag
                    // request command.
                    var cmdCRC = ImproxCommandsAndResponses.getCRC(ImproxCommandsAndResponses.CMD_HEADER + "0002" + ImproxCommandsAndResponses.CMD_REQUEST_TAG_ID);
                    comm.WriteData(ImproxCommandsAndResponses.CMD_HEADER + "0002" + ImproxCommandsAndResponses.CMD_REQUEST_TAG_ID + cmdCRC + "\r\n");

                    string tagType = string.Empty;
                    string tagCode = string.Empty;
                    do
                    {
                        // The first CR-terminated reply ends the loop even when no tag type can be
                        // parsed from it.
                        if (comm.DataStream.ToString().Length > 0 && comm.DataStream.ToString().EndsWith("\r"))
                        {
                            cardCaptureTimeoutInMilliseconds = 0;
                            doneReading = true;

                            // Two hex digits at offset 16 of the reply give the card type; leading
                            // zeros are trimmed, so "0A" becomes "A" and "00" becomes empty, which
                            // skips decoding and the beep. A reply shorter than 18 characters
                            // throws ArgumentOutOfRangeException, handled by the catch.
                            tagType = comm.DataStream.ToString().Substring(16, 2).TrimStart('0');

                            if (tagType.Length > 0)
                            {
                                // The trimmed text is parsed as hex, "A" giving 10, and cast to
                                // PortalCardTypes; the cast accepts any number, so a value with no
                                // named member is passed on to getTagcodeIndexLength as is.
                                PortalCardTypes cardTypeRead = (PortalCardTypes)int.Parse(tagType, System.Globalization.NumberStyles.HexNumber);
                                Tuple<int, int> cardCodeIndexAndLength = ImproxCommandsAndResponses.getTagcodeIndexLength(cardTypeRead);
                                // getTagcodeIndexLength gives the start index and length of the
                                // card code for that type inside the same reply string.
                                tagCode = comm.DataStream.ToString().Substring(cardCodeIndexAndLength.Item1, cardCodeIndexAndLength.Item2);

                                // An odd count of hex digits gets a leading 0 so every byte has
                                // two digits, e.g. "1F4" becomes "01F4".
                                if (HexEncoding.IsOdd(tagCode.Length))
                                {
                                    tagCode = "0" + tagCode;
                                }

                                var tagCodeBytes = HexEncoding.stringToBytes(tagCode);
                                // BigInteger reads its byte array least significant byte first, so
                                // on little-endian machines the order of the bytes from
                                // stringToBytes is flipped before the conversion.
                                if (BitConverter.IsLittleEndian)
                                    Array.Reverse(tagCodeBytes);

                                // The extra zero byte keeps the value non-negative: {0xF4} alone
                                // would read as -12, while {0xF4, 0x00} gives 244, and {0xF4,
                                // 0x01, 0x00} gives 500. The decimal text of this number is what
                                // the caller receives.
                                BigInteger reverseNumber = new BigInteger(tagCodeBytes.Concat(new byte[1]).ToArray());

                                cardStringAndTypeRead = new Tuple<string, PortalCardTypes>(reverseNumber.ToString(), cardTypeRead);

                                // The green-LED success signal is sent only after a tag has been
                                // decoded.
                                comm.WriteData("@" + ImproxCommandsAndResponses.MDE_RS_LONG_BEEP_GREEN_LED_OK + "\r\n");
                            }
                        }

                        // Each pass sleeps 500 ms and counts 500 ms off the setting.
                        cardCaptureTimeoutInMilliseconds -= 500;
                        System.Threading.Thread.Sleep(500);
                    }
                    while (!doneReading && cardCaptureTimeoutInMilliseconds > 0);

                    // The port is closed after a read or a timeout alike; on timeout null is
                    // returned without a log entry.
                    comm.ClosePort();
                }
            }
            catch (Exception eRead)
            {
                LogException(DateTime.Now.ToString(), eRead.Message, EventLogEntryType.Information);
                // On any exception during the read, the reader is sent the red-LED failure signal
                // while its port is open, the port is closed, and null is returned.
                if (comm.IsOpen)
                    comm.WriteData("@" + ImproxCommandsAndResponses.MDE_RS_LONG_BEEP_RED_LED_FAIL + "\r\n");
                comm.ClosePort();
            }

            return cardStringAndTypeRead;
        }

        /// <summary>
        /// Finds a port whose description contains any name from MDE_Comm_Devices_Names and opens
        /// it at 38400 baud, 8 data bits, no parity and one stop bit. The loop does not break, so
        /// when several ports match, the last one listed wins; the setting is read again for every
        /// port.
        /// </summary>
        private static bool openPort()
        {
            string portFound = null;

            foreach (COMPortInfo comPort in COMPortInfo.GetCOMPortsInfo())
            {
                if (ContainsAny(comPort.Description, setOrGetSettingElseCreateWithDefaults("MDE_Comm_Devices_Names", false, null)))
                {
                    Console.WriteLine("port: " + comPort.Name);
                    portFound = comPort.Name;
                }
            }

            if (portFound != null)
            {
                Console.WriteLine("port found");
                // These values are set on the shared comm object before opening, replacing
                // whatever an earlier call left there.
                comm.PortName = portFound;
                comm.Parity = "None";
                comm.StopBits = "One";
                comm.DataBits = "8";
                comm.BaudRate = "38400";

                return comm.OpenPort();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shared loop counter: enrollMorpho and enrollAllavan reset it to 0, while
        /// enrollMorphoWave only reads it, so there its value is whatever the last enrolment left,
        /// e.g. 2 after a completed DEFAULT run of enrollMorpho.
        /// </summary>
        private static int mfingerIndex = 0;
        /// <summary>
        /// Template slots numbered by finger: in the wave modes slots 7 to 10 take right-hand
        /// captures and slots 4 down to 1 take left-hand ones, while the default mode uses slots 1
        /// and 2. They keep their values between calls until the next reset.
        /// </summary>
        private static string MorphoTemplate1 = "";
        private static string MorphoTemplate2 = "";
        private static string MorphoTemplate3 = "";
        private static string MorphoTemplate4 = "";
        private static string MorphoTemplate7 = "";
        private static string MorphoTemplate8 = "";
        private static string MorphoTemplate9 = "";
        private static string MorphoTemplate10 = "";

        /// <summary>
        /// Shows one wave capture dialog and, if it yields a template, stores it in the slot chosen
        /// by mfingerIndex: 0 goes to MorphoTemplate4, 1 to MorphoTemplate3, 2 to MorphoTemplate2,
        /// 3 to MorphoTemplate1, and any other value stores nothing.
        /// </summary>
        public static string enrollMorphoWave(string TemplateFormatType, bool Consolidation, int LiveQualityThreshold, string CoderAlgorithmType, bool JuvenileMode, bool AcceptBadQualityEnrollment, bool compressed, int compressedSize, BiometricFingerPosition fingerEnroll, BioEnrollDevice morphoEnrollDevice)
        {
            using (frmMorphoWaveCapture frmMW = new frmMorphoWaveCapture(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, BioEnrollDevice.WAVE_RIGHT))
            {
                frmMW.ShowDialog();

                if (!string.IsNullOrEmpty(frmMW.MorphoTemplate))
                {
                    if (mfingerIndex == 0)
                    {
                        MorphoTemplate4 = frmMW.MorphoTemplate;
                    }
                    else if (mfingerIndex == 1)
                    {
                        MorphoTemplate3 = frmMW.MorphoTemplate;
                    }
                    else if (mfingerIndex == 2)
                    {
                        MorphoTemplate2 = frmMW.MorphoTemplate;
                    }
                    else if (mfingerIndex == 3)
                    {
                        MorphoTemplate1 = frmMW.MorphoTemplate;
                    }
                }
                else
                {
                    return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER;";
                }

            }

            return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER;";
        }

        /// <summary>
        /// Shortcut for the overload below with UNKNOWN_FINGER, which gives the two-capture flow
        /// with DEFAULT and the per-finger flow with a wave device.
        /// </summary>
        public static string enrollMorpho(string TemplateFormatType, bool Consolidation, int LiveQualityThreshold, string CoderAlgorithmType, bool JuvenileMode, bool AcceptBadQualityEnrollment, bool compressed, int compressedSize, BioEnrollDevice morphoEnrollDevice)
        {
            return enrollMorpho(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, BiometricFingerPosition.UNKNOWN_FINGER, morphoEnrollDevice);
        }

        /// <summary>
        /// All templates and the shared finger index are reset first. Values from an earlier
        /// enrolment, including one by enrollAllavan, would otherwise leak into this result.
        /// </summary>
        public static string enrollMorpho(string TemplateFormatType, bool Consolidation, int LiveQualityThreshold, string CoderAlgorithmType, bool JuvenileMode, bool AcceptBadQualityEnrollment, bool compressed, int compressedSize, BiometricFingerPosition fingerEnroll, BioEnrollDevice morphoEnrollDevice)
        {
            MorphoTemplate7 = null;
            MorphoTemplate8 = null;
            MorphoTemplate9 = null;
            MorphoTemplate10 = null;
            MorphoTemplate4 = null;
            MorphoTemplate3 = null;
            MorphoTemplate2 = null;
            MorphoTemplate1 = null;

            mfingerIndex = 0;

            // DEFAULT with no named finger runs two captures of unspecified fingers and returns
            // "Number=1" followed by the first template text and "Number=2" followed by the
            // second, each template appended directly after its number.
            if (fingerEnroll == BiometricFingerPosition.UNKNOWN_FINGER && morphoEnrollDevice == BioEnrollDevice.DEFAULT)
            {
                while (mfingerIndex < 2)
                {
                    using (MorphoCaptureForm frmMorphoCaptureDefault = new MorphoCaptureForm(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, fingerEnroll, morphoEnrollDevice))
                    {
                        frmMorphoCaptureDefault.ShowDialog();

                        // An empty template, for instance from a closed dialog, ends enrolment at
                        // once with an empty-template record naming the device; templates captured
                        // earlier in the loop are dropped from the result.
                        if (!string.IsNullOrEmpty(frmMorphoCaptureDefault.MorphoTemplate))
                        {
                            if (mfingerIndex == 0)
                            {
                                MorphoTemplate1 = frmMorphoCaptureDefault.MorphoTemplate;
                            }
                            else if (mfingerIndex == 1)
                            {
                                MorphoTemplate2 = frmMorphoCaptureDefault.MorphoTemplate;
                            }
                        }
                        else
                        {
                            return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER:enrollForDeviceType=" + morphoEnrollDevice + ";";
                        }
                    }

                    mfingerIndex++;
                }

                return "Number=1" + MorphoTemplate1 + "Number=2" + MorphoTemplate2;
            }
            else
            {
                // The wave branches step mfingerIndex through getFingerToEnrollByIndex, open one
                // capture form per finger and store each result by slot; an index that maps to no
                // finger is skipped without a dialog.
                if(morphoEnrollDevice == BioEnrollDevice.WAVE_RIGHT)
                {
                    while (mfingerIndex < 4)
                    {
                        BiometricFingerPosition fingerToEnrollNextAccordingToIndex = getFingerToEnrollByIndex(mfingerIndex, morphoEnrollDevice);

                        if (fingerToEnrollNextAccordingToIndex != BiometricFingerPosition.UNKNOWN_FINGER)
                        { 
                            using (MorphoCaptureForm frmMCY = new MorphoCaptureForm(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, fingerToEnrollNextAccordingToIndex, morphoEnrollDevice))
                            {
                                frmMCY.ShowDialog();

                                if (!string.IsNullOrEmpty(frmMCY.MorphoTemplate))
                                {
                                    // Right-hand order index, middle, ring, little fills slots 7,
                                    // 8, 9 and 10.
                                    if (mfingerIndex == 0)
                                    {
                                        MorphoTemplate7 = frmMCY.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 1)
                                    {
                                        MorphoTemplate8 = frmMCY.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 2)
                                    {
                                        MorphoTemplate9 = frmMCY.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 3)
                                    {
                                        MorphoTemplate10 = frmMCY.MorphoTemplate;
                                    }
                                }
                                else
                                {
                                    return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER:enrollForDeviceType=" + morphoEnrollDevice + ";";
                                }
                            }
                        }

                        mfingerIndex++;
                    }

                    // The result lists the four records in slot order 7 to 10, each led by its
                    // number.
                    return "Number=7" + MorphoTemplate7 + "Number=8" + MorphoTemplate8 + "Number=9" + MorphoTemplate9 + "Number=10" + MorphoTemplate10;
                }
                else if (morphoEnrollDevice == BioEnrollDevice.WAVE_LEFT)
                {
                    while (mfingerIndex < 4)
                    {
                        BiometricFingerPosition fingerToEnrollNextAccordingToIndex = getFingerToEnrollByIndex(mfingerIndex, morphoEnrollDevice);

                        if (fingerToEnrollNextAccordingToIndex != BiometricFingerPosition.UNKNOWN_FINGER)
                        {
                            using (MorphoCaptureForm frmMCX = new MorphoCaptureForm(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, fingerToEnrollNextAccordingToIndex, morphoEnrollDevice))
                            {
                                frmMCX.ShowDialog();

                                if (!string.IsNullOrEmpty(frmMCX.MorphoTemplate))
                                {
                                    // Left-hand order index, middle, ring, little fills slots 4,
                                    // 3, 2 and 1, which is also the order of the result below.
                                    if (mfingerIndex == 0)
                                    {
                                        MorphoTemplate4 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 1)
                                    {
                                        MorphoTemplate3 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 2)
                                    {
                                        MorphoTemplate2 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 3)
                                    {
                                        MorphoTemplate1 = frmMCX.MorphoTemplate;
                                    }
                                }
                                else
                                {
                                    return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER:enrollForDeviceType=" + morphoEnrollDevice + ";";
                                }
                            }
                        }

                        mfingerIndex++;
                    }

                    return "Number=4" + MorphoTemplate4 + "Number=3" + MorphoTemplate3 + "Number=2" + MorphoTemplate2 + "Number=1" + MorphoTemplate1;
                }
                else if (morphoEnrollDevice == BioEnrollDevice.WAVE_BOTH)
                {
                    // Eight passes: indexes 0 to 3 are right fingers stored in slots 7 to 10 and
                    // indexes 4 to 7 are left fingers stored in slots 4 down to 1; the two if
                    // chains below never both match one index.
                    while (mfingerIndex < 8)
                    {
                        BiometricFingerPosition fingerToEnrollNextAccordingToIndex = getFingerToEnrollByIndex(mfingerIndex, morphoEnrollDevice);

                        if(fingerToEnrollNextAccordingToIndex != BiometricFingerPosition.UNKNOWN_FINGER)
                        { 
                            using (MorphoCaptureForm frmMCX = new MorphoCaptureForm(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, fingerToEnrollNextAccordingToIndex, morphoEnrollDevice))
                            {
                                frmMCX.ShowDialog();

                                if (!string.IsNullOrEmpty(frmMCX.MorphoTemplate))
                                {
                                    if (mfingerIndex == 0)
                                    {
                                        MorphoTemplate7 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 1)
                                    {
                                        MorphoTemplate8 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 2)
                                    {
                                        MorphoTemplate9 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 3)
                                    {
                                        MorphoTemplate10 = frmMCX.MorphoTemplate;
                                    }

                                    if (mfingerIndex == 4)
                                    {
                                        MorphoTemplate4 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 5)
                                    {
                                        MorphoTemplate3 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 6)
                                    {
                                        MorphoTemplate2 = frmMCX.MorphoTemplate;
                                    }
                                    else if (mfingerIndex == 7)
                                    {
                                        MorphoTemplate1 = frmMCX.MorphoTemplate;
                                    }
                                }
                                else
                                {
                                    return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER:enrollForDeviceType=" + morphoEnrollDevice + ";";
                                }
                            }
                        }

                        mfingerIndex++;
                    }
                    // Output order is right index to little as 7 to 10, then left index to little
                    // as 4 to 1.
                    return "Number=7" + MorphoTemplate7 + "Number=8" + MorphoTemplate8 + "Number=9" + MorphoTemplate9 + "Number=10" + MorphoTemplate10 + "Number=4" + MorphoTemplate4 + "Number=3" + MorphoTemplate3 + "Number=2" + MorphoTemplate2 + "Number=1" + MorphoTemplate1;
                }
                else if (fingerEnroll != BiometricFingerPosition.UNKNOWN_FINGER && morphoEnrollDevice == BioEnrollDevice.SINGLE)
                {
                    using (MorphoCaptureForm frmMCX = new MorphoCaptureForm(TemplateFormatType, Consolidation, LiveQualityThreshold, CoderAlgorithmType, JuvenileMode, AcceptBadQualityEnrollment, compressed, compressedSize, fingerEnroll, morphoEnrollDevice))
                    {
                        frmMCX.ShowDialog();

                        if (!string.IsNullOrEmpty(frmMCX.MorphoTemplate))
                        {
                            return "Number=1" + frmMCX.MorphoTemplate;
                        }
                        else
                        {
                            return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=UNKNOWN_FINGER:enrollForDeviceType=" + morphoEnrollDevice + ";";
                        }
                    }
                }
                else
                {
                    // Every other combination, such as DEFAULT with a named finger or SINGLE with
                    // UNKNOWN_FINGER, opens no dialog and returns an empty-template record
                    // carrying the finger and device names.
                    return "Number=1:data=0:formatType=PKCOMPV2:templateQuality=0:finger=" + fingerEnroll + ":enrollForDeviceType=" + morphoEnrollDevice + ";";
                }
            }
        }

        /// <summary>
        /// Maps a loop index to a finger for a device. WAVE_RIGHT maps 0 to 3 to right index,
        /// middle, ring and little; WAVE_LEFT maps 0 to 3 to the left fingers in the same order;
        /// WAVE_BOTH maps 0 to 3 to the right hand and 4 to 7 to the left. Anything unmapped gives
        /// UNKNOWN_FINGER, which the callers treat as a skip.
        /// </summary>
        private static BiometricFingerPosition getFingerToEnrollByIndex(int incrementingIndex, BioEnrollDevice showScannerToUse)
        {
            if (showScannerToUse == BioEnrollDevice.WAVE_RIGHT || showScannerToUse == BioEnrollDevice.WAVE_BOTH)
            {
                if (incrementingIndex == 0)
                    return BiometricFingerPosition.RIGHT_INDEX;
                else if (incrementingIndex == 1)
                {
                    return BiometricFingerPosition.RIGHT_MIDDLE;
                }
                else if (incrementingIndex == 2)
                {
                    return BiometricFingerPosition.RIGHT_RING;
                }
                else if (incrementingIndex == 3)
                {
                    return BiometricFingerPosition.RIGHT_LITTLE;
                }
            }
            // && binds tighter than ||, so this reads (not LEFT and not RIGHT) or BOTH: it is
            // false only for WAVE_LEFT and WAVE_RIGHT, so DEFAULT, SINGLE and WAVE_BOTH all get
            // left fingers at indexes 4 to 7.
            if (showScannerToUse != BioEnrollDevice.WAVE_LEFT && showScannerToUse != BioEnrollDevice.WAVE_RIGHT || showScannerToUse == BioEnrollDevice.WAVE_BOTH)
            {
                if (incrementingIndex == 4)
                {
                    return BiometricFingerPosition.LEFT_INDEX;
                }
                else if (incrementingIndex == 5)
                {
                    return BiometricFingerPosition.LEFT_MIDDLE;
                }
                else if (incrementingIndex == 6)
                {
                    return BiometricFingerPosition.LEFT_RING;
                }
                else if (incrementingIndex == 7)
                {
                    return BiometricFingerPosition.LEFT_LITTLE;
                }
            }
            if (showScannerToUse == BioEnrollDevice.WAVE_LEFT)
            {
                if (incrementingIndex == 0)
                {
                    return BiometricFingerPosition.LEFT_INDEX;
                }
                else if (incrementingIndex == 1)
                {
                    return BiometricFingerPosition.LEFT_MIDDLE;
                }
                else if (incrementingIndex == 2)
                {
                    return BiometricFingerPosition.LEFT_RING;
                }
                else if (incrementingIndex == 3)
                {
                    return BiometricFingerPosition.LEFT_LITTLE;
                }
            }

            return BiometricFingerPosition.UNKNOWN_FINGER;
        }

        /// <summary>
        /// One hex template per finger, filled by enrollNitgen and read by concatNitgen; an empty
        /// string means that finger was not captured.
        /// </summary>
        private static string NitgenTemplateLeftPinky = "";
        private static string NitgenTemplateLeftRing = "";
        private static string NitgenTemplateLeftMiddle = "";
        private static string NitgenTemplateLeftIndex = "";
        private static string NitgenTemplateLeftThumb = "";

        private static string NitgenTemplateRightPinky = "";
        private static string NitgenTemplateRightRing = "";
        private static string NitgenTemplateRightMiddle = "";
        private static string NitgenTemplateRightIndex = "";
        private static string NitgenTemplateRightThumb = "";

        /// <summary>
        /// Loads NGStar.dll from PortalNitgenPath, opens the first available device, applies the
        /// four quality and security values, runs one enrolment and stores each captured finger's
        /// template as hex. The return is always concatNitgen's ten-record string, with data=0 for
        /// every finger not captured, including when loading or enrolment fails.
        /// </summary>
        public static String enrollNitgen(string PortalNitgenPath, string SecurityLevel, string EnrollQuality, string VerifyQuality, string IdentifyQuality)
        {
            // Cleared first so a failed enrolment returns ten empty records rather than templates
            // left from an earlier call.
            NitgenTemplateLeftPinky = "";
            NitgenTemplateLeftRing = "";
            NitgenTemplateLeftMiddle = "";
            NitgenTemplateLeftIndex = "";
            NitgenTemplateLeftThumb = "";

            NitgenTemplateRightPinky = "";
            NitgenTemplateRightRing = "";
            NitgenTemplateRightMiddle = "";
            NitgenTemplateRightIndex = "";
            NitgenTemplateRightThumb = "";

            // SetDllDirectory adds PortalNitgenPath to the DLL search path so NGStar.dll and the
            // libraries it depends on resolve from there; a false result skips enrolment entirely.
            bool directoryExist = DLLImportHelper.SetDllDirectory(PortalNitgenPath);
            if (directoryExist)
            {
                IntPtr hModule = DLLImportHelper.LoadLibrary("NGStar.dll");
                // A zero handle means the library did not load; the error number is logged and the
                // empty ten-record result returned.
                if (hModule == IntPtr.Zero)
                {
                    LogException(DateTime.Now.ToString(), "P/Invoke marshal failed with Error - " + Marshal.GetLastWin32Error(), EventLogEntryType.Information);
                }
                else
                {
                    short nDevice = NBioAPI.Type.DEVICE_ID.NONE;

                    uint ret;
                    NBioAPI.Type.HFIR hEnrolledFIR = null;
                    NBioAPI.Export.EXPORT_DATA ExportData;

                    NBioAPI.Type.INIT_INFO_0 InitInfo = new NBioAPI.Type.INIT_INFO_0();
                    NBioAPI.Type.INIT_INFO_0 tmpInitInfo = new NBioAPI.Type.INIT_INFO_0();

                    NBioAPI.Type.VERSION NBioBSPVersion = new NBioAPI.Type.VERSION();
                    NBioAPI NBioBSP = new NBioAPI();

                    NBioAPI.Export exportEngine = new NBioAPI.Export(NBioBSP);

                    short autoDevice = NBioAPI.Type.DEVICE_ID.AUTO;
                    // Any device open under NONE is closed, then AUTO opens whatever device is
                    // attached; ret keeps that result for the check further down, after the
                    // settings are applied.
                    NBioBSP.CloseDevice(nDevice);
                    ret = NBioBSP.OpenDevice(autoDevice);

                    // The device defaults are read and logged before being changed, so the log
                    // shows both the old and the new values.
                    NBioBSP.GetInitInfo(out InitInfo);
                    NBioBSP.GetVersion(out NBioBSPVersion);

                    LogException(DateTime.Now.ToString(), "Nitgen SDK Version: " + NBioBSPVersion.Major + "." + NBioBSPVersion.Minor + Environment.NewLine + "Nitgen Default Device Info:" + Environment.NewLine + "MaxFingersForEnroll: " + InitInfo.MaxFingersForEnroll + Environment.NewLine + "SamplesPerFinger: " + InitInfo.SamplesPerFinger + Environment.NewLine + "StructureType: " + InitInfo.StructureType + Environment.NewLine + "VerifyImageQuality: " + InitInfo.VerifyImageQuality + Environment.NewLine + "IdentifyImageQuality: " + InitInfo.IdentifyImageQuality + Environment.NewLine + "DefaultTimeout: " + InitInfo.DefaultTimeout + Environment.NewLine + "EnrollImageQuality: " + InitInfo.EnrollImageQuality + Environment.NewLine + "SecurityLevel: " + InitInfo.SecurityLevel, EventLogEntryType.Information);

                    // tmpInitInfo starts from InitInfo and only SecurityLevel and the three
                    // image-quality fields are replaced. Convert.ToUInt32 throws FormatException
                    // for text that is not a number and OverflowException for "-1"; these calls
                    // sit outside the try below, so such an exception reaches the caller.
                    tmpInitInfo = InitInfo;
                    tmpInitInfo.SecurityLevel = Convert.ToUInt32(SecurityLevel);
                    tmpInitInfo.EnrollImageQuality = Convert.ToUInt32(EnrollQuality);
                    tmpInitInfo.VerifyImageQuality = Convert.ToUInt32(VerifyQuality);
                    tmpInitInfo.IdentifyImageQuality = Convert.ToUInt32(IdentifyQuality);
                    NBioBSP.SetInitInfo(tmpInitInfo);

                    LogException(DateTime.Now.ToString(), "New Nitgen Device Info:" + Environment.NewLine + "SecurityLevel: " + SecurityLevel + Environment.NewLine + "EnrollImageQuality: " + EnrollQuality + Environment.NewLine + "VerifyImageQuality: " + VerifyQuality + Environment.NewLine + "IdentifyImageQuality: " + IdentifyQuality, EventLogEntryType.Information);
                    try
                    {
                        // The open result is only checked here, so with no device attached the
                        // settings above are still applied before the error is logged.
                        if (ret == NBioAPI.Error.NONE) //  = non zero when no device attached
                        {
                            nDevice = autoDevice;

                            // Capture and enroll template.
                            ret = NBioBSP.Enroll(ref hEnrolledFIR, out hEnrolledFIR, null, 10000, null, null);
                            // Only a successful Enroll leads to export; any other code is logged
                            // with the SDK's error text and the templates stay empty.
                            if (ret == NBioAPI.Error.NONE)
                            {
                                ret = exportEngine.NBioBSPToFDx(hEnrolledFIR, out ExportData, NBioAPI.Type.MINCONV_DATA_TYPE.MINCONV_TYPE_FDAC);
                                // FingerNum gives how many finger entries the export holds, and
                                // the loop visits each of them once.
                                int len = ExportData.FingerNum;
                                for (int i = 0; i < len; i++)
                                {
                                    // FingerID picks the field: 1 to 5 are right thumb, index,
                                    // middle, ring and little, and 6 to 10 the left hand in the
                                    // same order. Only the first template sample of each finger is
                                    // kept, as upper-case hex; an ID outside 1 to 10 is ignored.
                                    if (ExportData.FingerData[i].FingerID.Equals(1))
                                    {
                                        NitgenTemplateRightThumb = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(2))
                                    {
                                        NitgenTemplateRightIndex = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(3))
                                    {
                                        NitgenTemplateRightMiddle = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(4))
                                    {
                                        NitgenTemplateRightRing = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(5))
                                    {
                                        NitgenTemplateRightPinky = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(6))
                                    {
                                        NitgenTemplateLeftThumb = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(7))
                                    {
                                        NitgenTemplateLeftIndex = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(8))
                                    {
                                        NitgenTemplateLeftMiddle = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(9))
                                    {
                                        NitgenTemplateLeftRing = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                    if (ExportData.FingerData[i].FingerID.Equals(10))
                                    {
                                        NitgenTemplateLeftPinky = ByteArrayToString(ExportData.FingerData[i].Template[0].Data);
                                    }
                                }
                            }
                            else
                            {
                                LogException(DateTime.Now.ToString(), "An error occurred during Nitgen enrolment." + Environment.NewLine + NBioAPI.Error.GetErrorDescription(ret), EventLogEntryType.Information);
                            }
                        }
                        else
                        {
                            LogException(DateTime.Now.ToString(), "An error occurred during Nitgen enrolment." + Environment.NewLine + NBioAPI.Error.GetErrorDescription(ret), EventLogEntryType.Information);
                        }
                    }
                    catch (Exception nE)
                    {
                        // An exception is logged with the description for code 0 and the exception
                        // message; templates stored before it are still returned.
                        LogException(DateTime.Now.ToString(), "An error occurred during Nitgen enrolment." + Environment.NewLine + NBioAPI.Error.GetErrorDescription(0) + Environment.NewLine + nE.Message, EventLogEntryType.Information);
                    }
                }
            }
            return concatNitgen();
        }

        /// <summary>
        /// Builds ten records in fixed order from Number=1 right thumb to Number=10 left little,
        /// each "Number=n:data=HEX:templateQuality=0:finger=NAME;" with data=0 for a missing
        /// finger, so the number always equals the FingerID used above. With only the right index
        /// captured as "AB", the output is a data=0 record for RIGHT_THUMB, then
        /// "Number=2:data=AB:templateQuality=0:finger=RIGHT_INDEX;", then eight data=0 records.
        /// </summary>
        public static string concatNitgen()
        {
            StringBuilder concatNitgenTemplate = new StringBuilder();

            if (!string.IsNullOrEmpty(NitgenTemplateRightThumb))
            {
                concatNitgenTemplate.Append("Number=1:data=" + NitgenTemplateRightThumb + ":templateQuality=0:finger=RIGHT_THUMB;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=1:data=0:templateQuality=0:finger=RIGHT_THUMB;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateRightIndex))
            {
                concatNitgenTemplate.Append("Number=2:data=" + NitgenTemplateRightIndex + ":templateQuality=0:finger=RIGHT_INDEX;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=2:data=0:templateQuality=0:finger=RIGHT_INDEX;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateRightMiddle))
            {
                concatNitgenTemplate.Append("Number=3:data=" + NitgenTemplateRightMiddle + ":templateQuality=0:finger=RIGHT_MIDDLE;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=3:data=0:templateQuality=0:finger=RIGHT_MIDDLE;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateRightRing))
            {
                concatNitgenTemplate.Append("Number=4:data=" + NitgenTemplateRightRing + ":templateQuality=0:finger=RIGHT_RING;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=4:data=0:templateQuality=0:finger=RIGHT_RING;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateRightPinky))
            {
                concatNitgenTemplate.Append("Number=5:data=" + NitgenTemplateRightPinky + ":templateQuality=0:finger=RIGHT_LITTLE;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=5:data=0:templateQuality=0:finger=RIGHT_LITTLE;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateLeftThumb))
            {
                concatNitgenTemplate.Append("Number=6:data=" + NitgenTemplateLeftThumb + ":templateQuality=0:finger=LEFT_THUMB;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=6:data=0:templateQuality=0:finger=LEFT_THUMB;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateLeftIndex))
            {
                concatNitgenTemplate.Append("Number=7:data=" + NitgenTemplateLeftIndex + ":templateQuality=0:finger=LEFT_INDEX;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=7:data=0:templateQuality=0:finger=LEFT_INDEX;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateLeftMiddle))
            {
                concatNitgenTemplate.Append("Number=8:data=" + NitgenTemplateLeftMiddle + ":templateQuality=0:finger=LEFT_MIDDLE;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=8:data=0:templateQuality=0:finger=LEFT_MIDDLE;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateLeftRing))
            {
                concatNitgenTemplate.Append("Number=9:data=" + NitgenTemplateLeftRing + ":templateQuality=0:finger=LEFT_RING;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=9:data=0:templateQuality=0:finger=LEFT_RING;");
            }

            if (!string.IsNullOrEmpty(NitgenTemplateLeftPinky))
            {
                concatNitgenTemplate.Append("Number=10:data=" + NitgenTemplateLeftPinky + ":templateQuality=0:finger=LEFT_LITTLE;");
            }
            else
            {
                concatNitgenTemplate.Append("Number=10:data=0:templateQuality=0:finger=LEFT_LITTLE;");
            }

            return concatNitgenTemplate.ToString();
        }

        /// <summary>
        /// With UNKNOWN_FINGER two captures run and are numbered 1 and 2; with a named finger one
        /// capture is numbered by the finger's enum value. The form's template text is appended
        /// straight after the number. An empty template at any step returns a placeholder that
        /// starts with ":data=0" and has no Number field, dropping earlier captures.
        /// </summary>
        public static String enrollSuprema(int TemplateFormat, BiometricFingerPosition fingerEnroll)
        {
            if (fingerEnroll == BiometricFingerPosition.UNKNOWN_FINGER)
            {
                StringBuilder supremaEnrollTemplates = new StringBuilder();

                int fingerCount = 2;
                for (int i = 0; i < fingerCount; i++)
                {
                    using (SupremaCaptureForm frm = new SupremaCaptureForm(TemplateFormat, fingerEnroll))
                    {
                        frm.ShowDialog();

                        if (!string.IsNullOrEmpty(frm.SupremaTemplate))
                        {
                            // The parentheses make i + 1 an addition before string concatenation;
                            // without them i = 0 would produce "Number=01".
                            supremaEnrollTemplates.Append("Number=" + (i + 1) + frm.SupremaTemplate);
                        }
                        else
                        {
                            return ":data=0:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=0:finger=UNKNOWN_FINGER;";
                        }
                    }
                }

                return supremaEnrollTemplates.ToString();
            }
            else
            {
                using (SupremaCaptureForm frm = new SupremaCaptureForm(TemplateFormat, fingerEnroll))
                {
                    frm.ShowDialog();

                    if (!string.IsNullOrEmpty(frm.SupremaTemplate))
                    {
                        // The cast writes the enum's numeric value, not its name.
                        return "Number=" + (int)fingerEnroll + frm.SupremaTemplate; 
                    }
                    else
                    {
                        return ":data=0:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=0:finger=UNKNOWN_FINGER;";
                    }
                }
            }
        }

        /// <summary>
        /// Overload for callers without tag data; tagCode and tagType default to "0", which also
        /// show up in the returned status.
        /// </summary>
        public static string printCard(string masterId, string tagId, string cardId)
        {
            return printCard(masterId, tagId, cardId, "0", "0");
        }

        /// <summary>
        /// Sends one print job as JSON to the card printing application over a local TCP socket,
        /// starting that application when no matching java process runs, and returns its reply or a
        /// failure JSON. When the print folder or Card Printing.exe is missing, nothing is
        /// attempted and the initial failed status is returned.
        /// </summary>
        public static string printCard(string masterId, string tagId, string cardId, string tagCode, string tagType)
        {
            cardPrinting printData = new cardPrinting();
            printData.enrollType = StringConstants.COMMAND_PRINT;
            printData.masterId = masterId;
            printData.tagId = tagId;
            printData.cardId = cardId;
            printData.printerName = setOrGetSettingElseCreateWithDefaults("PrinterName", false, null);
            // The driver name of the configured printer is looked up by PrintersHelper and sent as
            // printerType next to the printer name.
            printData.printerType = PrintersHelper.GetDriverName(setOrGetSettingElseCreateWithDefaults("PrinterName", false, null)); //ZDesign or ZEBRA or FARGO or MAGICARD or Custom
            printData.timeout = PrintJobTimeoutInMinutes.ToString(); // wait for these minutes for the printing to get done
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            // JavaScriptSerializer writes the public members of cardPrinting as JSON, and the
            // bytes sent are its UTF-8 encoding.
            string data = jsSerializer.Serialize(printData);
            byte[] dataByte = System.Text.Encoding.UTF8.GetBytes(data);
            // Default result when the job never gets a reply: a hand-built JSON with status set to
            // the translated failed text and the three ids inserted as given.
            string status = "{\"enrollType\":\"print\",\"masterId\":\"" + masterId + "\",\"tagCode\":\"" + tagCode + "\",\"tagType\":\"" + tagType + "\",\"status\":\"" + Translations.failed + "\"}";

            TcpClient client = null;
            Socket socket = null;
            int connected = 0;
            // Up to 12 connection tries, with a 10-second sleep after each failure, give the
            // application about 120 seconds to start listening.
            int maxPrintRetries = 12;
            string printApplicationPath = PluginHelpers.GetPortalPath(StringConstants.COMMAND_PRINT);
            if (PluginHelpers.DirectoriesExist(StringConstants.COMMAND_PRINT) && PluginHelpers.doesFileExist(printApplicationPath, "Card Printing.exe"))
            {
                // WMI lists the process IDs of javaw.exe instances whose command line holds both
                // LIKE fragments; any match means the printing application is already running.
                string Query = "SELECT ProcessId FROM Win32_Process WHERE Name = 'javaw.exe' AND CommandLine LIKE '%net.privetra%' AND CommandLine LIKE '%PortalCardMain%'";

                List<Process> processes = null;
                using (ManagementObjectCollection results = new ManagementObjectSearcher(Query).Get())
                    processes = results.Cast<ManagementObject>().Select(mo => Process.GetProcessById((int)(uint)mo["ProcessId"])).ToList();

                // Kept because the reply is post-processed differently when the application was
                // already running.
                bool launchCardPrintingApp = processes.Count == 0;

                try
                {
                    if (launchCardPrintingApp)
                    {
                        // Started elevated from the bin subfolder of the print folder; the loop
                        // below then waits for it to accept connections.
                        ProcessHelper.RunAsAdmin(printApplicationPath + "bin\\Card Printing.exe", "Card Printing");
                    }

                    do
                    {
                        try
                        {
                            client = new TcpClient("127.0.0.1", Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("PrintingPort", false, null)));
                            socket = client.Client;
                            connected = 1;
                            maxPrintRetries = 0;
                        }
                        catch
                        {
                            connected = 0;
                            maxPrintRetries--;
                            System.Threading.Thread.Sleep(10000);
                        }
                    }
                    while (connected == 0 && maxPrintRetries > 0);

                    try
                    {
                        // Send and Receive both get PrintJobTimeoutInMinutes * 60 as their timeout
                        // argument, 60 with the default value.
                        SocketHelper.Send(socket, dataByte, 0, dataByte.Length, PrintJobTimeoutInMinutes * 60);
                    }
                    catch (Exception ePSend)
                    {
                        // A failed send sets the no-response status but still falls through to the
                        // receive, and a later successful receive replaces that status.
                        status = "{\"enrollType\":\"print\",\"masterId\":\"" + masterId + "\",\"tagCode\":\"" + tagCode + "\",\"tagType\":\"" + tagType + "\",\"status\":\"" + Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingApp + "\"}";
                        LogException(Translations.PluginManager, "Printing failed: " + ePSend.StackTrace.ToString(), EventLogEntryType.Information);
                    }

                    // At most 1024 bytes are read into this buffer; unused bytes stay zero and the
                    // NUL characters they decode to are removed.
                    byte[] bytes = new byte[1024];
                    try
                    {
                        SocketHelper.Receive(socket, bytes, 0, bytes.Length, PrintJobTimeoutInMinutes * 60);
                        status = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length).Replace("\0", "");
                        if (!launchCardPrintingApp)
                        {
                            // When the application was already running, the fragment
                            // 'null':'null', is removed from its reply.
                            status = status.Replace("'null':'null',", "");
                        }
                        LogException(Translations.PluginManager, "PrintJobReply: " + status, EventLogEntryType.Information);
                    }
                    catch (Exception ePRec)
                    {
                        status = "{\"enrollType\":\"print\",\"masterId\":\"" + masterId + "\",\"tagCode\":\"" + tagCode + "\",\"tagType\":\"" + tagType + "\",\"status\":\"" + Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingApp + "\"}";
                        LogException(Translations.PluginManager, "Printing failed: " + ePRec.StackTrace.ToString(), EventLogEntryType.Information);
                    }
                }
                catch (Exception ePrint)
                {
                    status = "{\"enrollType\":\"print\",\"masterId\":\"" + masterId + "\",\"tagCode\":\"" + tagCode + "\",\"tagType\":\"" + tagType + "\",\"status\":\"" + Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingApp + "\"}";
                    LogException(Translations.PluginManager, "Printing failed: " + ePrint.StackTrace.ToString(), EventLogEntryType.Information);
                }
            }

            // Makes sure the caller gets a tagCode field. Replace acts on every '}', so a reply
            // {'status':'ok'} with tagCode "7" becomes {'status':'ok',"tagCode":"7"}, and each
            // closing brace of a nested object would get the field too.
            if (!status.Contains("tagCode"))
            {
                status = status.Replace("}".Trim(), ",\"tagCode\":\"" + tagCode + "\"}");
            }
            // tagType is inserted only before the exact text ,'status': with single quotes; the
            // hand-built statuses above use double quotes and already carry tagType, so only a
            // reply with that single-quoted key is changed, and a reply without it stays without
            // tagType.
            if (!status.Contains("tagType"))
            {
                status = status.Replace(",'status':".Trim(), ",\"tagType\":\"" + tagType + "\",'status':");
            }

            return status;
        }

        /// <summary>
        /// Sends the same job as printCard with enrollType "printDebug" and returns the raw reply.
        /// It allows only 3 connection tries, about 30 seconds, turns errors into plain translated
        /// text naming masterId instead of JSON, and skips the tagCode and tagType patching and the
        /// 'null':'null' removal.
        /// </summary>
        public static string printTest(string masterId, string tagId, string cardId)
        {
            cardPrinting printData = new cardPrinting();
            printData.enrollType = "printDebug";
            printData.masterId = masterId;
            printData.tagId = tagId;
            printData.cardId = cardId;
            printData.printerName = setOrGetSettingElseCreateWithDefaults("PrinterName", false, null);
            printData.printerType = PrintersHelper.GetDriverName(setOrGetSettingElseCreateWithDefaults("PrinterName", false, null)); //ZDesign or ZEBRA or FARGO or MAGICARD or Custom
            printData.timeout = PrintJobTimeoutInMinutes.ToString(); // wait for these minutes for the printing to get done
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            string data = jsSerializer.Serialize(printData);
            byte[] dataByte = System.Text.Encoding.UTF8.GetBytes(data);

            // Returned as is when the print folder or executable is missing: a JSON no-response
            // status with tagCode and tagType of "0".
            string status = "{\"enrollType\":\"printDebug\",\"masterId\":\"" + masterId + "\",\"tagCode\":\"0\",\"tagType\":\"0\",\"status\":\"" + Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingApp + "\"}";

            TcpClient client = null;
            Socket socket = null;

            int connected = 0;
            int maxPrintRetries = 3;

            string printApplicationPath = PluginHelpers.GetPortalPath(StringConstants.COMMAND_PRINT);

            if (PluginHelpers.DirectoriesExist(StringConstants.COMMAND_PRINT) && PluginHelpers.doesFileExist(printApplicationPath, "Card Printing.exe"))
            {
                string Query = "SELECT ProcessId FROM Win32_Process WHERE Name = 'javaw.exe' AND CommandLine LIKE '%net.privetra%' AND CommandLine LIKE '%PortalCardMain%'";

                List<Process> processes = null;
                using (ManagementObjectCollection results = new ManagementObjectSearcher(Query).Get())
                    processes = results.Cast<ManagementObject>().Select(mo => Process.GetProcessById((int)(uint)mo["ProcessId"])).ToList();

                try
                {
                    // The running-process check is used only here, since this reply gets no
                    // post-processing.
                    if (processes.Count == 0)
                    {
                        ProcessHelper.RunAsAdmin(printApplicationPath + "bin\\Card Printing.exe", "Card Printing");
                    }

                    do
                    {
                        try
                        {
                            client = new TcpClient("127.0.0.1", Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("PrintingPort", false, null)));
                            socket = client.Client;
                            connected = 1;
                            maxPrintRetries = 0;
                        }
                        catch
                        {
                            connected = 0;
                            maxPrintRetries--;
                            System.Threading.Thread.Sleep(10000);
                        }
                    }
                    while (connected == 0 && maxPrintRetries > 0);

                    try
                    {
                        SocketHelper.Send(socket, dataByte, 0, dataByte.Length, PrintJobTimeoutInMinutes * 60);
                    }
                    catch
                    {
                        status = Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingAppForMasterId + ": " + masterId;
                    }

                    byte[] bytes = new byte[1024];
                    try
                    {
                        SocketHelper.Receive(socket, bytes, 0, bytes.Length, PrintJobTimeoutInMinutes * 60);
                        status = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length).Replace("\0", "");
                    }
                    catch
                    {
                        status = Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingAppForMasterId + ": " + masterId;
                    }
                }
                catch
                {
                    status = Translations.Error + " - " + Translations.PrintScanJobResult_NoResponseFromCardPrintingAppForMasterId + ": " + masterId;
                }
            }

            return status;
        }

        /// <summary>
        /// Shortcut that asks the dialog to eject the card after reading.
        /// </summary>
        internal static PACSData readTagFromFargoOmnikey(SagemTemplateTLVData CardDataToWrite)
        {
            return readTagFromFargoOmnikey(true, CardDataToWrite);
        }

        /// <summary>
        /// Opens the capture dialog in Fargo mode; passing CardDataToWrite switches it to
        /// programming mode and hands the data over. The dialog's pacsData is returned whether or
        /// not its PACS text was filled, so callers tell a read from no read by checking PACS.
        /// </summary>
        internal static PACSData readTagFromFargoOmnikey(bool eject, SagemTemplateTLVData CardDataToWrite)
        {
            PACSData returnRawDataIfPresent = new PACSData();

            bool isProgrammingCard = false;
            if (CardDataToWrite != null)
            {
                isProgrammingCard = true;
            }

            // The positional flags go to frmFargoHIDCapture unchanged; only the fifth,
            // isProgrammingCard, and the named eject and isFargo depend on this call.
            using (frmFargoHIDCapture frmHID = new frmFargoHIDCapture(false, false, false, false, isProgrammingCard, false, false, true, false, eject: eject, isFargo: true))
            {
                if (CardDataToWrite != null)
                {
                    frmHID.CardDataToWrite = CardDataToWrite;
                }

                frmHID.ShowDialog();

                if (!string.IsNullOrEmpty(frmHID.pacsData.PACS))
                {
                    returnRawDataIfPresent = frmHID.pacsData;
                }
                else
                {
                    returnRawDataIfPresent = frmHID.pacsData;
                }
            }

            return returnRawDataIfPresent;
        }

        /// <summary>
        /// Shortcut with isFargo false.
        /// </summary>
        internal static PACSData readTagFromOmnikeyDevice(SagemTemplateTLVData CardDataToWrite, bool standardWiegand)
        {
            return readTagFromOmnikeyDevice(false, CardDataToWrite, standardWiegand);
        }

        /// <summary>
        /// Same flow as readTagFromFargoOmnikey, but isFargo and standardWiegand come from the
        /// caller and eject keeps the form's default.
        /// </summary>
        internal static PACSData readTagFromOmnikeyDevice(bool isFargo, SagemTemplateTLVData CardDataToWrite, bool standardWiegand)
        {
            PACSData returnRawDataIfPresent = new PACSData();

            bool isProgrammingCard = false;
            if (CardDataToWrite != null)
            {
                isProgrammingCard = true;
            }

            using (frmFargoHIDCapture frmHID = new frmFargoHIDCapture(false, false, false, false, isProgrammingCard, false, false, true, false, isFargo: isFargo, standardWiegand: standardWiegand))
            {
                if (CardDataToWrite != null)
                {
                    frmHID.CardDataToWrite = CardDataToWrite;
                }

                frmHID.ShowDialog();

                returnRawDataIfPresent = frmHID.pacsData;
            }

            return returnRawDataIfPresent;
        }

        /// <summary>
        /// Runs the extension library's entry method with json and returns its result as text. The
        /// assembly file, class and method names come from three settings, and the type looked up
        /// is "file name.class name", so the class must sit in a namespace named like the DLL file
        /// without ".dll". On null json or any failure the prepared NOT_VALID response is returned
        /// and the cause logged as an Error entry.
        /// </summary>
        public static string loadExtensionAndExecute(string json)
        {
            extension_response_enroll_data[] enrollDataArr = new extension_response_enroll_data[] {
                new extension_response_enroll_data{type = Translations.Error }
            };

            extension_response responseData = new extension_response();
            responseData.type = StringConstants.EXT_VALIDATION_REQUEST;
            responseData.validatePlugin = StringConstants.NOT_VALID;
            responseData.enrollData = enrollDataArr;

            JavaScriptSerializer jsSerializerResponse = new JavaScriptSerializer();
            // The fallback response is serialized up front so every early exit returns the same
            // JSON: type EXT_VALIDATION_REQUEST, validatePlugin NOT_VALID and one enrollData entry
            // typed as the translated Error text.
            string data = jsSerializerResponse.Serialize(responseData);

            if (json != null)
            {
                try
                {
                    string extensionAppPath = PluginHelpers.GetPortalPath(StringConstants.COMMAND_EXTENSION);
                    // This presence check searches subfolders too, but the load below uses the
                    // extension folder itself, so LoadFile only opens the DLL when it sits
                    // directly in that folder.
                    bool isExtensionValidated = PluginHelpers.doesFileExist(extensionAppPath, PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false, null) + ".dll");

                    if (isExtensionValidated)
                    {
                        string assemblyPath = Path.Combine(PluginHelpers.GetPortalPath(StringConstants.COMMAND_EXTENSION), setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false, null) + ".dll");

                        string sAssemblyFile = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false, null);
                        string sClassName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_ClassName", false, null);
                        string sMethodName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Class_MethodName", false, null);

                        // LoadFile keeps the assembly loaded in the process until it ends; a later
                        // call with the same path gets the assembly already loaded.
                        Assembly assembly = Assembly.LoadFile(assemblyPath);
                        Type type = assembly.GetType(sAssemblyFile + "." + sClassName);
                        if (type != null)
                        {
                            // GetMethod with the type list matches only a public method taking
                            // exactly one string.
                            var method = type.GetMethod(sMethodName, new Type[] { typeof(string) });
                            if (method != null)
                            {
                                // The second lookup has no parameter types, so an overloaded
                                // method makes it throw AmbiguousMatchException, which the catch
                                // logs. Invoke with a null target works only for a static method;
                                // an instance method makes it throw TargetException.
                                var result = type.GetMethod(sMethodName).Invoke(null, 
                                    new object[] { json }
                                );
                                // A null return makes ToString throw, leaving data as the
                                // fallback; otherwise the method's text replaces it without any
                                // parsing.
                                data = result.ToString();
                            }
                            else
                            {
                                LogException(Translations.PortalPluginsExtension, "Method '" + sMethodName + "' does not exist in Extension library class '" + sAssemblyFile + "." + sClassName + "'.", EventLogEntryType.Error);
                            }
                        }
                        else
                        {
                            LogException(Translations.PortalPluginsExtension, "Class '" + sAssemblyFile + "." + sClassName + "' does not exist in Extension library.", EventLogEntryType.Error);
                        }
                    }
                    else
                    {
                        LogException(Translations.PortalPluginsExtension, "Extension library '" + System.IO.Path.Combine(PluginHelpers.GetPortalPath(StringConstants.COMMAND_EXTENSION), setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false, null) + ".dll") + "' does not exist.", EventLogEntryType.Error);
                    }
                }
                catch (Exception e)
                {
                    LogException(Translations.PortalPluginsExtension, e.Message, EventLogEntryType.Error);
                }
            }

            return data;
        }

        /// <summary>
        /// Shows the webcam dialog and returns its ImageCaptured text, or "data=0" when the dialog
        /// produced nothing.
        /// </summary>
        public static String captureImage()
        {
            using (frmWebCamCapture frmWCC = new frmWebCamCapture())
            {
                frmWCC.ShowDialog();

                if (String.IsNullOrEmpty(frmWCC.ImageCaptured))
                {
                    frmWCC.ImageCaptured = "data=0";
                }
                return frmWCC.ImageCaptured;
            }
        }

        private static string AllavanTemplate1 = "";
        private static string AllavanTemplate2 = "";
        private static string AllavanTemplate3 = "";
        private static string AllavanTemplate4 = "";
        private static string AllavanTemplate5 = "";
        private static string AllavanTemplate6 = "";
        private static string AllavanTemplate7 = "";
        private static string AllavanTemplate8 = "";
        private static string AllavanTemplate9 = "";
        private static string AllavanTemplate10 = "";

        /// <summary>
        /// Resets its template fields and the shared mfingerIndex, so a following enrollMorphoWave
        /// stores into MorphoTemplate4, then shows one capture dialog for the given finger and
        /// device. The form's template text is returned as is; without one, a placeholder with
        /// formatType=6 and the finger's numeric value as Number is returned.
        /// </summary>
        public static string enrollAllavan(int TemplateFormat, BiometricFingerPosition fingerEnroll, BioEnrollDevice enrollDevice)
        {
            AllavanTemplate7 = null;
            AllavanTemplate8 = null;
            AllavanTemplate9 = null;
            AllavanTemplate10 = null;
            AllavanTemplate6 = null;
            AllavanTemplate5 = null;
            AllavanTemplate4 = null;
            AllavanTemplate3 = null;
            AllavanTemplate2 = null;
            AllavanTemplate1 = null;

            mfingerIndex = 0;

            using (frmAllavanCapture frm = new frmAllavanCapture(fingerEnroll, enrollDevice))
            {
                frm.ShowDialog();

                if (!string.IsNullOrEmpty(frm.AllavanTemplate))
                {
                    return frm.AllavanTemplate;
                }
                else
                {
                    return "Number=" + (int)fingerEnroll + ":data=0:formatType=6:templateQuality=0:finger=" + fingerEnroll + ":enrollForDeviceType=" + enrollDevice + ";";
                }
            }
        }

        
        /// <summary>
        /// Shows the capture dialog and returns
        /// "data=TEMPLATE:templateQuality=QUALITY:finger=POSITION" with no Number field and no
        /// trailing ';'. Without a template the placeholder keeps the form's quality value after a
        /// space and leaves Number, finger and device empty. fingerPosition is copied into the text
        /// unchecked; its default is the literal "UNKOWN".
        /// </summary>
        public static String enrollControlID(string fingerPosition = "UNKOWN")
        {
            using (frmControlIDCapture frmCID = new frmControlIDCapture())
            {
                frmCID.ShowDialog();

                if (!string.IsNullOrEmpty(frmCID.controlIdTemplate))
                {
                    return "data=" + frmCID.controlIdTemplate + ":templateQuality=" + frmCID.templatequality + ":finger=" +fingerPosition; 
                }
                else
                {
                    return "Number=:data=0:formatType=6:templateQuality= " + frmCID.templatequality + ":finger=:enrollForDeviceType=;";
                }
            }
        }
    }
}
