/*
 * Runs the tray-resident manager that answers device commands from browser pages over local
 * WebSocket servers on 127.0.0.1. The constructor reads settings, makes sure a localhost
 * certificate sits in the machine root store, shows the tray icon and starts one plain and one TLS
 * server. Both servers handle messages the same way: the text is repaired into strict JSON, its
 * enrollType is checked against a whitelist, and Parse_Message routes it to the feature,
 * validation or command builders. The reply is sent by a task that is cancelled after a
 * per-command timeout. If a port is taken, the process holding it is looked up and the app exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

using Fleck;

using Microsoft.Win32;

using PortalPluginsManager.Messages;
using PortalPluginsManager.Models;
using PortalPluginsManager.Properties;
using PortalPluginsManager.Utils;

using static PortalPluginsManager.Utils.PluginHelpers;
using static PortalPluginsManager.Utils.ParseHelpers;
using static PortalPluginsManager.Utils.StringConstants;
using static PortalPluginsManager.Messages.MessageHelpers;
using PortalPluginsManager.language;

namespace PortalPluginsManager
{
    #region Main App

    /// <summary>
    /// Owns the tray icon, its reload timer and both socket servers, and all of them are wired up
    /// in the constructor. The static helpers below can also be reached from socket threads.
    /// </summary>
    internal class ProcessIcon : IDisposable
    {
        //Variables
        public int CardCaptureTimeoutInMilliseconds = 15000;
        public int FingerCaptureTimeoutInMilliseconds = 15000;
        public int CardReadWriteTimeoutInMilliseconds = 30000;
        public int PrintJobTimeoutInMilliseconds = 60000;
        /// <summary>
        /// Read as seconds, not milliseconds, when the timer interval is set in the constructor;
        /// the value from settings replaces this default.
        /// </summary>
        public int IconReloadTime = 4000;
        /// <summary>
        /// Static, so the icon is shared by every instance; Display creates a new one only when
        /// this is null.
        /// </summary>
        static NotifyIcon ni;
        // A WinForms timer, so the tray icon is reloaded on the UI thread that owns it.
        System.Windows.Forms.Timer icontimer;
        /// <summary>
        /// Set once Dispose(bool) has run. The icon timer checks it so that it does not show the
        /// icon again after cleanup.
        /// </summary>
        bool disposed;

        #region Settings

        /// <summary>
        /// Loads brand, paths, timeouts and dev-mode flags into instance fields and PluginHelpers
        /// statics. The constructor calls it before the timer and servers, which read these values.
        /// </summary>
        private void getSettings()
        {
            try
            {
                // A brand value that cannot be converted is swallowed by the empty catch below, so
                // the brand previously held by PluginHelpers stays in place.
                int specificUX = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults(ApplicationBrandSettingName, false, "1000"));
                

                // Only the six listed codes change the brand. The chain tests 1000, 1100, 1010,
                // 1011 and 1110 in turn, so 1001 falls through to the final brand constant.
                if (new int[] { 1000, 1100, 1010, 1001, 1011, 1110 }.Contains(specificUX))
                    PluginHelpers.brand = specificUX == 1000 ?  BRAND_PORTAL[0] : specificUX == 1100 ? BRAND_CALRARA[0] : specificUX == 1010 ? BRAND_HID[0] : specificUX == 1011 ? BRAND_PRIMO[0] : specificUX == 1110 ? BRAND_PMT[0] : BRAND_RENVETEC[0];
            }
            catch
            {

            }

            // The trailing backslash lets later code append file names straight onto this path.
            string applicationInstallationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            setOrGetSettingElseCreateWithDefaults("ApplicationInstallationPath", true, applicationInstallationPath);

            PluginHelpers.LogException(Translations.PluginManager, "Setting Application Path - " + applicationInstallationPath, EventLogEntryType.Information, 66);

            // Unlike the brand and dev-mode reads, these conversions are not inside a try, so a
            // non-numeric value throws out of getSettings and out of the constructor.
            IconReloadTime = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("IconReloadTime"));

            CardCaptureTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds"));
            CardReadWriteTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("CardReadWriteTimeoutInMilliseconds"));

            FingerCaptureTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("FingerCaptureTimeoutInMilliseconds"));

            PrintJobTimeoutInMilliseconds = Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("PrintJobTimeoutInMilliseconds"));

            // Both limits are turned into TimeSpans so that their whole-minute and whole-second
            // parts can be taken below.
            TimeSpan time = TimeSpan.FromMilliseconds(PrintJobTimeoutInMilliseconds);
            TimeSpan timeWait = TimeSpan.FromMilliseconds(Convert.ToInt32(setOrGetSettingElseCreateWithDefaults("PrintJobRetryInMilliseconds")));

            // Minutes is the minute component, not the total. For example, 60000 ms gives 1 and
            // 150000 ms gives 2, while anything under a minute is raised to 1.
            PluginHelpers.PrintJobTimeoutInMinutes = time.Minutes < 1 ? 1 : time.Minutes;
            // Seconds is the second component within the minute. For example, 2500 ms gives 2 and
            // 60000 ms gives 0.
            PluginHelpers.printJobRetryWaitInSeconds = timeWait.Seconds;

            // If either dev-mode setting fails to read or convert, dev mode is turned off and the
            // validation type falls back to VALID.
            try
            {
                PluginHelpers.isDevMode = Convert.ToBoolean(setOrGetSettingElseCreateWithDefaults("devMode"));
                PluginHelpers.isDevModeValidationType = setOrGetSettingElseCreateWithDefaults("devModeValidationType");
            }
            catch
            {
                PluginHelpers.isDevMode = false;
                PluginHelpers.isDevModeValidationType = VALID;
            }
        }

        /// <summary>
        /// Has the shape of an Application.ThreadException handler and passes the exception to the
        /// shared handler.
        /// </summary>
        public void UnhandledThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
        }

        /// <summary>
        /// Logs the message as information and then closes every open form through CloseAllForms;
        /// it does not end the process.
        /// </summary>
        public void HandleUnhandledException(Exception e)
        {
            PluginHelpers.LogException(Translations.PluginManager, "Thread exception." + Environment.NewLine + e.Message, EventLogEntryType.Information, 98);
            CloseAllForms();
        }

        #endregion Settings

        #region Certificate

        /// <summary>
        /// Looks in the local-machine trusted root store for the localhost certificate that the wss
        /// server presents, and installs it when no match is found.
        /// </summary>
        private void CheckCertificateInstalled()
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // The final argument true keeps only certificates that pass validation, so an expired
            // or untrusted copy counts as not installed.
            X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByIssuerName, "Privetra Technologies", true);

            bool isValidInstall = false;

            if (certs.Count > 0)
            {
                foreach (X509Certificate2 cert in certs)
                {
                    // The friendly name picks out this app's certificate among those from the same
                    // issuer. On the first match the method returns at once, so nothing is
                    // installed.
                    if (cert.FriendlyName == "portalpluginmanager127.0.0.1")
                    {
                        isValidInstall = true;
                        return;
                    }
                    else
                        isValidInstall = false;
                }
            }
            else
                isValidInstall = false;
            

            // Reached only when no certificate matched. Writing to the LocalMachine root store
            // normally needs elevation, which SetRunAsAdmin asks Windows for.
            if (!isValidInstall) InstallCertificate();
        }

        private void InstallCertificate()
        {
            byte[] certificatebyte = Resources.PortalPluginManagerLH;
            string password = "CERTIFICATE_PASSWORD";

            X509Certificate2Collection certificateCollection = new X509Certificate2Collection();
            // PersistKeySet keeps the private key after the collection is released.
            certificateCollection.Import(certificatebyte, password, X509KeyStorageFlags.PersistKeySet);

            // thats the certificate
            X509Certificate2 cert = certificateCollection[0];

            // now you can import it to the cert store
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            // Only the certificate at index 0 is added, even if the resource holds more than one.
            store.Add(cert);
            store.Close();
        }

        #endregion Certificate

        #region Messages / Timeout

        /// <summary>
        /// Rebuilds a loose object literal as flat strict JSON by splitting on braces, then commas,
        /// then colons, in each case outside quotes. For example, {'enrollType':'print'} yields the
        /// key part "enrollType": and the value "print", plus a trailing comma; that comma is cut
        /// at the end, giving {"enrollType":"print"}.
        /// </summary>
        private string reformMessage(string message)
        {
            StringBuilder formmsg = new StringBuilder("{");
            char[] container = new[] { '{', '}' };
            char[] commaDelim = new[] { ',' };
            char[] colonDelim = new[] { ':' };
            char[] singlequotationDelim = new[] { '\'' };
            char[] doublequotationDelim = new[] { '"' };

            //remove extra lead and trailing whitespace, if any
            message = message.TrimStart();
            // Trimming first means leading whitespace cannot form an empty piece before the
            // opening brace.
            message = message.TrimEnd();

            //split json into a string array containing curly braces
            var strList = SplitOutsideQuotes(message, container, StringSplitOptions.RemoveEmptyEntries);

            //iterate string array and split based on comma delimiter
            for (int i = 0; i < strList.Count(); i++)
            {
                // Each brace-free segment is split into key/value pairs. Nested objects therefore
                // end up as pairs at the same level as the outer ones.
                var strListInner = SplitOutsideQuotes(strList[i], commaDelim);
                //iterate string array and split based on colon delimiter
                for (int j = 0; j < strListInner.Count(); j++)
                {
                    // Only parts 0 (the key) and 1 (the value) are used below. A colon inside
                    // quotes does not split, so quoted values that hold times or URLs stay whole.
                    var strListInnerInner = SplitOutsideQuotes(strListInner[j], colonDelim);

                    for (int k = 0; k < strListInnerInner.Count(); k++)
                    {
                        //json rule: all keys must be strings enclosed in double quotes
                        //to fix json string commonly sent from mobile browsers that enclose keys in single quotes
                        //replace single quotes with double quotes
                        if (strListInnerInner[k].TrimStart().StartsWith("'"))
                        {
                            // For a single-quoted key, every single quote in it becomes a double
                            // quote; for example, 'enrollType' becomes "enrollType".
                            if (k == 0)
                            {
                                formmsg.Append(strListInnerInner[k].TrimStart().Replace("'","\"").TrimEnd() + ":");
                            }
                            else if (k == 1)
                            {
                                // Drops the leading quote and any trailing single quotes, then
                                // wraps the text in double quotes; for example, 'print' becomes
                                // "print".
                                string jSonStr = "\"" + strListInnerInner[k].TrimStart().Remove(0, 1).TrimEnd().TrimEnd('\'') + "\"";
                                formmsg.Append(jSonStr + ",");
                            }
                        }
                        else if (strListInnerInner[k].TrimStart().StartsWith("\""))
                        {
                            if (k == 0)
                            {
                                formmsg.Append(strListInnerInner[k].TrimStart().TrimEnd() + ":");
                            }
                            else if (k == 1)
                            {
                                // Double-quoted and unquoted values are copied as they are, with
                                // their spacing, so numbers, true and false stay unquoted.
                                formmsg.Append(strListInnerInner[k] + ",");
                            }
                        }
                        else
                        {
                            if (k == 0)
                            {
                                formmsg.Append(strListInnerInner[k].TrimStart().TrimEnd() + ":");
                            }
                            else if (k == 1)
                            {
                                formmsg.Append(strListInnerInner[k] + ",");
                            }
                        }
                    }
                }
            };
            // Removes the last comma after the final value. With no pairs at all it removes the
            // opening brace instead, so the result is just }.
            formmsg.Length--;
            formmsg.Append(@"}");
            Console.WriteLine(@"Fixed Message - " + formmsg.ToString());
            return formmsg.ToString();
        }

        /// <summary>
        /// Splits as string.Split does, but not at a delimiter inside a quoted ('...' or "...")
        /// key or value, so a value may hold colons, commas and braces.
        /// </summary>
        private static string[] SplitOutsideQuotes(string text, char[] delimiters, StringSplitOptions options = StringSplitOptions.None)
        {
            // Walks the text once and cuts at a delimiter only while no quote is open. A quote is
            // opened by a ' or " and closed only by the same character.
            List<string> parts = new List<string>();
            // '\0' means "outside quotes". Inside quotes it holds the character that must close
            // them.
            char quote = '\0';
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (quote != '\0')
                {
                    // A backslash inside quotes skips the next character, so an escaped quote does
                    // not end the quoted section.
                    if (text[i] == '\\')
                        i++;
                    else if (text[i] == quote)
                        quote = '\0';
                }
                else if (text[i] == '"' || text[i] == '\'')
                {
                    quote = text[i];
                }
                else if (delimiters.Contains(text[i]))
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            // Whatever follows the last delimiter is always added, so empty input gives one empty
            // string, or none at all with RemoveEmptyEntries.
            return parts.Where(part => options != StringSplitOptions.RemoveEmptyEntries || part.Length > 0).ToArray();
        }

        /// <summary>
        /// Chooses the timeout for a command. Unknown commands keep 15000 ms, and the
        /// finger-capture group gets four times its setting; for example, 15000 becomes 60000 ms.
        /// </summary>
        private int getTimeout(string msg)
        {
            int timeout = 15000;
            if (msg == COMMAND_MDE)
            {
                timeout = CardCaptureTimeoutInMilliseconds;
            }
            else if (msg == COMMAND_MORPHO || msg == COMMAND_IDEMIA || msg == COMMAND_NITGEN || msg == COMMAND_SUPREMA 
                || msg == COMMAND_ALLAVAN || msg == COMMAND_CONTROLID)
            {
                timeout = FingerCaptureTimeoutInMilliseconds * 4;
            }
            else if (msg == COMMAND_PRINT)
            {
                timeout = PrintJobTimeoutInMilliseconds;
            }
            else if (msg == COMMAND_OMNIKEY)
            {
                timeout = CardReadWriteTimeoutInMilliseconds;
            }
            return timeout;
        }

        #endregion Messages / Timeout

        #region PopUp Workaround

        /// <summary>
        /// Windows reads the RUNASADMIN value in the per-user AppCompatFlags Layers key, stored
        /// under the executable path, and launches that program elevated. The value is only written
        /// when the Layers key did not exist yet.
        /// </summary>
        private static void SetRunAsAdmin()
        {
            // define registry entry for  Custom Compatibility Properties / RUNASADMIN

            try
            {
                // registry key for Custom Compatibility Properties
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers", true);
                // if key does not exist...
                if (key == null)
                {
                    // ...create key...
                    using (key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers"))
                    {
                        try
                        {
                            
                            // Location can be empty for an assembly loaded from bytes, and the
                            // length check skips the write in that case.
                            string exe = Assembly.GetExecutingAssembly().Location == null ? "" : Assembly.GetExecutingAssembly().Location;
                            if(exe.Trim().Length > 0)
                            {
                                //...write the run as admin property...
                                if (key != null)
                                    key.SetValue(Assembly.GetExecutingAssembly().Location, "RUNASADMIN");
                                else
                                    PluginHelpers.LogException(Translations.PluginManager, "RunAsAdmin Error: " + Environment.NewLine + "registry key is null" + Environment.NewLine + Environment.NewLine, EventLogEntryType.Information, 306);
                            }    
                        }
                        catch (Exception ex)
                        {
                            PluginHelpers.LogException(Translations.PluginManager, "RunAsAdmin Error: "+ Environment.NewLine + "key.SetValue(Assembly.GetExecutingAssembly().Location, 'RUNASADMIN');" + Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace.ToString(), EventLogEntryType.Information, 313);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(Translations.PluginManager, "RunAsAdmin Error: " + Environment.NewLine + @"Registry.CurrentUser.OpenSubKey('SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers')" + Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace.ToString(), EventLogEntryType.Information, 323);
            }
        }

        #endregion PopUp Workaround

        /// <summary>
        /// Setup order matters: the assembly resolver is hooked before any settings or plugin code
        /// runs, settings come before the timer and servers that use them, and the certificate is
        /// checked before the wss server is given it.
        /// </summary>
        public ProcessIcon()
        {
            SetRunAsAdmin();
            PluginHelpers.LogException(Translations.PluginManager, "Loading references...", EventLogEntryType.Information, 334);
            // Lets DLLImportHelper provide referenced assemblies that the runtime cannot find on
            // its own.
            AppDomain.CurrentDomain.AssemblyResolve += DLLImportHelper.currentDomain_AssemblyResolve;

            PluginHelpers.LogException(Translations.PluginManager, "Loading settings...Application mode interactive: " + Environment.UserInteractive.ToString(), EventLogEntryType.Information, 338);
            getSettings();

            string WS_Port = setOrGetSettingElseCreateWithDefaults("PluginManagerWSPort");
            string WSS_Port = setOrGetSettingElseCreateWithDefaults("PluginManagerWSSPort");

            PluginHelpers.LogException(Translations.PluginManager, "Localhost Socket Server (127.0.0.1) started on Ports " + WS_Port + " (ws://) and " + WSS_Port + " (wss://)", EventLogEntryType.Information, 346);

            icontimer = new System.Windows.Forms.Timer();
            icontimer.Enabled = true;
            // IconReloadTime is taken as seconds here; for example, a setting of 4 gives a 4000 ms
            // interval.
            icontimer.Interval = (int)TimeSpan.FromSeconds(IconReloadTime).TotalMilliseconds;
            icontimer.Tick += icontimer_Elapsed;

            // The tick handler stops the timer, so the icon is reloaded only once after start.
            icontimer.Start();

            // Creates the icon before Display, so Display takes its non-null branch.
            ni = new NotifyIcon();
            Display();

            #region socket server

            // Shared by both servers. The open and close handlers lock it because connections can
            // open and close on different threads.
            List<IWebSocketConnection> allSockets;
            allSockets = new List<IWebSocketConnection>();

            // Both servers bind only to loopback, so only local clients such as the browser can
            // connect.
            var server = new WebSocketServer($"ws://127.0.0.1:{WS_Port}");

            server.ListenerSocket.NoDelay = true;

            WebSocketServer server_secure = new WebSocketServer($"wss://127.0.0.1:{WSS_Port}");

            server_secure.ListenerSocket.NoDelay = true;

            #region SSL / TLS

            // Ensures the certificate is trusted before the same embedded certificate is attached
            // to the wss server.
            CheckCertificateInstalled();
            server_secure.Certificate = new X509Certificate2(Resources.PortalPluginManagerLH, "CERTIFICATE_PASSWORD");

            #endregion
            #region timeout
            // Declared once and captured by every message handler on both servers. Each message
            // overwrites it with getTimeout before using it.
            int timeout = 1;
            #endregion
            #region bind server
            try
            {
                // Start binds the port. A port already in use raises the SocketException that is
                // handled below.
                server.Start(socket =>
                {
                    socket.OnOpen = () =>
                    {
                        // Each connection opens and closes on its own server thread.
                        lock (allSockets)
                        {
                            allSockets.Add(socket);
                        }
                    };
                    socket.OnClose = () =>
                    {
                        try
                        {
                            lock (allSockets)
                            {
                                allSockets.Remove(socket);
                            }
                        }
                        catch (Exception ex)
                        {
                            PluginHelpers.LogException(Translations.PluginManager, "Error removing sockets: " + ex.StackTrace.ToString(), EventLogEntryType.Information, 389);
                        }
                        
                    };
                    // Repairs the text, reads enrollType, drops commands that are not on the
                    // whitelist, and then blocks on a task that sends the reply or a notvalid
                    // fallback before the timeout runs out.
                    socket.OnMessage = message =>
                    {
                        // The repaired JSON, not the raw text, is what Parse_Message receives.
                        var messageJson = reformMessage(message);
                        var msg = ParseSingleJSON<command>(messageJson).enrollType.ToString();
                        // Only the command type is logged: the message can carry a tag PIN or
                        // template data.
                        PluginHelpers.LogException(Translations.PluginManager, "Start: " + msg, EventLogEntryType.Information, 394);
                        // Commands that are not whitelisted get no reply at all, and the client is
                        // left waiting.
                        if (!isValidMessageType(msg)) return;

                        // Each message has its own response, so replies to other connections
                        // running at the same time do not overwrite it.
                        string response = "";
                        // The token source cancels itself once this many milliseconds have passed
                        // since it was created.
                        timeout = getTimeout(msg);
                        CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeout));
                        CancellationToken token = tokenSource.Token;
                        // Parse_Message runs first. If the timeout has already run out by the time
                        // it returns, the reply is sent once right away, or the notvalid JSON is
                        // sent if it is empty. Otherwise the loop sends a non-empty reply and
                        // cancels the token itself. An empty reply keeps the loop spinning until
                        // the timeout ends it, and then nothing is sent.
                        Task task = new Task(() =>
                        {
                            response = Parse_Message(messageJson);

                            // Covers a Parse_Message call that took longer than the timeout. The
                            // client still gets a message instead of silence.
                            if (token.IsCancellationRequested)
                            {
                                if (response == "")
                                {
                                    PluginHelpers.LogException(Translations.PluginManager, "Error, response was empty as task timed out and nothing was available at the time to return.", EventLogEntryType.Information, 419);
                                    socket.Send("{\"enrollType\":\"" + msg + "\",\"validatePlugin\":\"notvalid\"}");
                                }
                                else
                                {
                                    PluginHelpers.LogException(Translations.PluginManager, "Task was cancelled normally, returning response to the client: " + msg, EventLogEntryType.Information, 424);
                                    socket.Send(response);
                                }
                            }
                            // Cancelling right after Send is what stops this loop, so the reply is
                            // sent exactly once.
                            while (!token.IsCancellationRequested)
                            {
                                if (response != "")
                                {
                                    Console.WriteLine(@"done, cancel token");
                                    socket.Send(response);
                                    tokenSource.Cancel();
                                }
                            }
                        }, token);

                        task.Start();
                        // Blocks this connection's message callback until the reply has been sent
                        // or the timeout has passed.
                        task.Wait();

                        Console.WriteLine(msg + @", task complete: " + task.IsCompleted + @", task status: " + task.Status + @", response: " + response);
                        PluginHelpers.LogException(Translations.PluginManager, Translations.Done + @": " + msg, EventLogEntryType.Information, 449);
                    };
                });
                // The secure server mirrors the plain one: it shares the socket list and the
                // timeout variable and runs the same message pipeline over TLS.
                server_secure.Start(socket =>
                {
                    socket.OnOpen = () =>
                    {
                        // Each connection opens and closes on its own server thread.
                        lock (allSockets)
                        {
                            allSockets.Add(socket);
                        }
                    };
                    socket.OnClose = () =>
                    {
                        try
                        {
                            lock (allSockets)
                            {
                                allSockets.Remove(socket);
                            }
                        }
                        catch (Exception ex)
                        {
                            PluginHelpers.LogException(Translations.PluginManager, "Error removing sockets: " + ex.StackTrace.ToString(), EventLogEntryType.Information, 468);
                        }
                        
                    };
                    socket.OnMessage = message =>
                    {
                        var messageJson = reformMessage(message);
                        var msg = ParseSingleJSON<command>(messageJson).enrollType.ToString();
                        // Only the command type is logged: the message can carry a tag PIN or
                        // template data.
                        PluginHelpers.LogException(Translations.PluginManager, "Start: " + msg, EventLogEntryType.Information, 473);
                        if (!isValidMessageType(msg)) return;

                        // Each message has its own response, so replies to other connections
                        // running at the same time do not overwrite it.
                        string response = "";
                        timeout = getTimeout(msg);
                        CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeout));
                        CancellationToken token = tokenSource.Token;
                        Task task = new Task(() =>
                        {
                            response = Parse_Message(messageJson);

                            if (token.IsCancellationRequested)
                            {
                                if (response == "")
                                {
                                    PluginHelpers.LogException(Translations.PluginManager, "Error, response was empty as task timed out and nothing was available at the time to return.", EventLogEntryType.Information, 498);
                                    socket.Send("{\"enrollType\":\"" + msg + "\",\"validatePlugin\":\"notvalid\"}");
                                }
                                else
                                {
                                    PluginHelpers.LogException(Translations.PluginManager, "Task was cancelled normally, returning response to the client: " + msg, EventLogEntryType.Information, 503);
                                    socket.Send(response);
                                }
                            }
                            while (!token.IsCancellationRequested)
                            {
                                if (response != "")
                                {
                                    Console.WriteLine(@"done, cancel token");
                                    socket.Send(response);
                                    tokenSource.Cancel();
                                }
                            }
                        }, token);

                        task.Start();
                        task.Wait();

                        Console.WriteLine(msg + @", task complete: " + task.IsCompleted + @", task status: " + task.Status + @", response: " + response);
                        PluginHelpers.LogException(Translations.PluginManager, Translations.Error + @": " + msg, EventLogEntryType.Information, 528);
                    };
                });
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Reads the system TCP table to find which process owns each configured port, so
                // the user can be told what is holding it.
                List<MIB_TCPROW_OWNER_PID> ps = Winsock.GetAllTCPConnections();
                var wsProcessInfo = ps.Find(pid => pid.LocalPort == Convert.ToInt32(WS_Port));
                var wsProcessName = Process.GetProcessById((int)wsProcessInfo.ProcessId).ProcessName;

                var wssProcessInfo = ps.Find(pid => pid.LocalPort == Convert.ToInt32(WSS_Port));
                var wssProcessName = Process.GetProcessById((int)wssProcessInfo.ProcessId).ProcessName;
                // A port whose owning process reports the name Idle is treated as free, so these
                // branches pick which port or ports to name in the message.
                if(wsProcessName != "Idle" && wssProcessName == "Idle")
                {
                    PluginHelpers.LogException(Translations.PluginManager, "Port " + WS_Port + " is already in use by '" + wsProcessName + ".exe' (Process TAG_ID: " + wsProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, EventLogEntryType.Error, 561);
                    MessageBox.Show("Port " + WS_Port + " is already in use by '" + wsProcessName + ".exe' (Process TAG_ID: " + wsProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, "Port Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (wsProcessName == "Idle" && wssProcessName != "Idle")
                {
                    PluginHelpers.LogException(Translations.PluginManager, "Port " + WSS_Port + " is already in use by '" + wssProcessName + ".exe' (Process TAG_ID: " + wssProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, EventLogEntryType.Error, 570);
                    MessageBox.Show("Port " + WSS_Port + " is already in use by '" + wssProcessName + ".exe' (Process TAG_ID: " + wssProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, "Port Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {

                    PluginHelpers.LogException(Translations.PluginManager, "Port " + WS_Port + " is already in use by '" + wsProcessName + ".exe' (Process TAG_ID: " + wsProcessInfo.ProcessId + ")!" + Environment.NewLine + "Port " + WSS_Port + " is already in use by '" + wssProcessName + ".exe' (Process TAG_ID: " + wssProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, EventLogEntryType.Error, 579);
                    MessageBox.Show("Port " + WS_Port + " is already in use by '" + wsProcessName + ".exe' (Process TAG_ID: " + wsProcessInfo.ProcessId + ")!" + Environment.NewLine + "Port "+ WSS_Port + " is already in use by '" + wssProcessName + ".exe' (Process TAG_ID: " + wssProcessInfo.ProcessId + ")!" + Environment.NewLine + "Plugin Manager will now close." + ex.Message, "Port Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The app cannot serve without both ports, so it exits after the user has seen the
                // message.
                CleanupAndExit();             
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(Translations.PluginManager, "Unknown Error - " + ex.StackTrace.ToString(), EventLogEntryType.Error, 597);
                MessageBox.Show(ex.Message, "Unknown Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CleanupAndExit();
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Runs once. It hides and re-shows the icon and then refreshes the tray area so that the
        /// icon is drawn properly.
        /// </summary>
        private void icontimer_Elapsed(object sender, EventArgs e)
        {
            // Stopping first keeps this to a single run, because nothing restarts the timer.
            icontimer.Stop();

            PluginHelpers.LogException(Translations.PluginManager, "Hide Icon...", EventLogEntryType.Information, 616);
            ni.Visible = false;

            if (!disposed)
            {
                PluginHelpers.LogException(Translations.PluginManager, "Show Icon...", EventLogEntryType.Information, 622);
                ni.Visible = true;
            }

            // Called after the visibility toggle so the tray shows the final state.
            TrayHelper.RefreshTrayArea();
        }

        /// <summary>
        /// Both branches set up the icon the same way. The only difference is that a new NotifyIcon
        /// is created when none exists. The MouseClick handler is added on every call, so calling
        /// this again adds one more subscription.
        /// </summary>
        public void Display()
        {
            if (ni != null)
            {
                ni.Visible = false;
                ni.MouseClick += ni_MouseClick;
                ni.Icon = ImageHelper.convertResourcePngBrandToIcon();
                ni.Text = Translations.PluginManager;
                ni.Visible = true;
                ni.ContextMenuStrip = new ContextMenus().Create();
            }
            else
            {
                ni = new NotifyIcon();
                ni.Visible = false;
                ni.MouseClick += ni_MouseClick;
                ni.Icon = ImageHelper.convertResourcePngBrandToIcon();
                ni.Text = Translations.PluginManager;
                ni.Visible = true;
                ni.ContextMenuStrip = new ContextMenus().Create();
            }
        }

        /// <summary>
        /// A left click opens the brand's status dialog modally. While it is open, a further click
        /// brings it to the front instead of opening a second one.
        /// </summary>
        private void ni_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // isStatusLoaded stays true while ShowDialog blocks and is cleared when the dialog
                // closes. Parse_Message also clears it after closing the form.
                if (!isStatusLoaded)
                {
                    isStatusLoaded = true;
                    if(brand != BRAND_RENVETEC[0] && brand != BRAND_HID[0])
                        new PortalPluginForm().ShowDialog();
                    else
                        new frmOKPluginApp().ShowDialog();

                    isStatusLoaded = false;
                }
                else
                {
                    // bring your form to the front
                    if (brand != BRAND_RENVETEC[0] && brand != BRAND_HID[0])
                        Application.OpenForms["PortalPluginForm"].BringToFront();
                    else
                        Application.OpenForms["frmOKPluginApp"].BringToFront();
                }
            }
        }

        #region Messages

        /// <summary>
        /// The whitelist of enrollType values that the socket handlers accept; anything else is
        /// dropped without a reply.
        /// </summary>
        private static bool isValidMessageType(string msg)
        {
            if (msg == COMMAND_VALIDATE_ALL || msg == COMMAND_MDE || msg == COMMAND_MORPHO || msg == COMMAND_IDEMIA || msg == COMMAND_ALLAVAN
                          || msg == COMMAND_NITGEN || msg == COMMAND_SUPREMA || msg == COMMAND_PRINT || msg == COMMAND_OMNIKEY
                          || msg == COMMAND_EXTENSION || msg == EXT_GET_FEATURES_REQUEST || msg == EXT_GET_SCHEMA_REQUEST 
                          || msg == COMMAND_CAMERA || msg == COMMAND_CONTROLID){
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Features and schema requests are answered from fixed templates. Everything else goes to
        /// the dev-mode or the real builders, each split into validation and command, based on
        /// isDevMode and the validatePlugin flag.
        /// </summary>
        private static string parseMessageType(bool validatePlugin, string commandEnrollType, string parsed_msg)
        {
            var ret = "";
            if (commandEnrollType == EXT_GET_FEATURES_REQUEST)
            {
                // %appVersion% is the only placeholder filled in; the rest of the template is
                // returned unchanged.
                ret = Features.features.Replace("%appVersion%", MessageHelpers.getAppVersion());
            }
            else if (commandEnrollType == EXT_GET_SCHEMA_REQUEST)
            {
                ret = Features.schema.Replace("%appVersion%", MessageHelpers.getAppVersion());
            }
            else
            {
                // In dev mode the real validation and command builders are not called.
                if (PluginHelpers.isDevMode)
                {
                    if (validatePlugin)
                    {
                        ret = DevModeMessages.Validation(commandEnrollType, parsed_msg);
                    }
                    else
                    {
                        ret = DevModeMessages.Command(commandEnrollType, parsed_msg);
                    }
                }
                else
                {
                    if (validatePlugin)
                    {
                        ret = ValidationMessages.Validation(commandEnrollType, parsed_msg);
                    }
                    else
                    {
                        ret = CommandMessages.Command(commandEnrollType, parsed_msg);
                    }
                }
            }
            return ret;
        }

        #endregion Messages

        #region Parse_message

        /// <summary>
        /// Closes any open status form so that device work can start, then builds the reply.
        /// Builder exceptions are logged, and ret stays empty; the calling task treats an empty
        /// reply as not yet ready.
        /// </summary>
        private static string Parse_Message(string parsed_msg)
        {
            try
            {
                // This runs on a task thread, and ClosePortalPluginForm marshals the close onto
                // the form's own thread.
                ClosePortalPluginForm();
                PluginHelpers.isStatusLoaded = false;
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 763);
            }

            var ret = "";
            string commandEnrollType = ParseSingleJSON<command>(parsed_msg).enrollType.ToString();
            // Only the command type is logged: the message can carry a tag PIN or template data.
            PluginHelpers.LogException(Translations.PluginManager, "Parse Message: " + commandEnrollType, EventLogEntryType.Information, 766);
            // A missing validatePlugin counts as false, so the message is handled as a command
            // rather than a validation.
            bool validatePlugin = (ParseSingleJSON<command>(parsed_msg).validatePlugin == null) ? false : Convert.ToBoolean(ParseSingleJSON<command>(parsed_msg).validatePlugin);
            // The flag was cleared above, so this branch is taken only if it was set again in the
            // meantime; both branches build the reply the same way.
            if (PluginHelpers.isStatusLoaded)
            {
                try
                {
                    ClosePortalPluginForm();
                    PluginHelpers.isStatusLoaded = false;
                }
                catch (Exception ex)
                {
                    PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 784);
                }
                try
                {
                    ret = parseMessageType(validatePlugin, commandEnrollType, parsed_msg);
                }
                catch (Exception ex)
                {
                    PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 793);
                }
            }
            else
            {
                // Logging uses the current time as the source, and the builder exception is
                // swallowed, so the caller sees an empty reply.
                try
                {
                    ret = parseMessageType(validatePlugin, commandEnrollType, parsed_msg);
                }
                catch (Exception ex)
                {
                    PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 804);
                }
            }
            return ret;
        }
        #endregion Parse_message

        # region Cleanup

        /// <summary>
        /// Closes the status form and then ends the app. Application.Exit is used when this thread
        /// runs a message loop; otherwise the process ends with exit code 1.
        /// </summary>
        public static void CleanupAndExit()
        {
            ClosePortalPluginForm();
            // MessageLoop is true only on a thread that is running Application.Run.
            if (Application.MessageLoop)
            {
                // WinForms app
                Application.Exit();
            } else
            {
                // Console App
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Looks for open forms named PortalPluginForm and closes them through Invoke, so it can be
        /// called from socket task threads.
        /// </summary>
        private static void ClosePortalPluginForm()
        {
            if (Application.OpenForms != null)
            {
                FormCollection fc = Application.OpenForms;
                MethodInvoker action = null;
                for (int i = fc.Count - 1; i >= 0; i--) // backwards since Close() below could modify collection
                {
                    //operations on fc[i] produce result on the UI thread (if assigned to a control), but not synchronously:
                    if (fc[i].Name == "PortalPluginForm")
                        fc[i].Invoke(action ?? (action = delegate { fc[i].Close(); }));
                }
            }
        }

        /// <summary>
        /// Closes every open form by the same backward, Invoke-based walk; HandleUnhandledException
        /// calls it.
        /// </summary>
        private static void CloseAllForms()
        {
            if (Application.OpenForms != null)
            {
                FormCollection fc = Application.OpenForms;
                MethodInvoker action = null;
                for (int i = fc.Count - 1; i >= 0; i--) // backwards since Close() below could modify collection
                {
                    //operations on fc[i] produce result on the UI thread (if assigned to a control), but not synchronously:
                    fc[i].Invoke(action ?? (action = delegate { fc[i].Close(); }));
                }
            }
        }

        /// <summary>
        /// Same walk as ClosePortalPluginForm, but it matches SupremaCaptureForm and disposes the
        /// form instead of closing it.
        /// </summary>
        private static void CloseSupremaCaptureForm()
        {
            if (Application.OpenForms != null)
            {
                FormCollection fc = Application.OpenForms;
                MethodInvoker action = null;
                for (int i = fc.Count - 1; i >= 0; i--) // backwards since Close() below could modify collection
                {
                    //operations on fc[i] produce result on the UI thread (if assigned to a control), but not synchronously:
                    if (fc[i].Name == "SupremaCaptureForm")
                        fc[i].Invoke(action ?? (action = delegate { fc[i].Dispose(); }));
                }
            }
        }

        /// <summary>
        /// Hides the icon and frees its image on every call. Stopping the timer and disposing the
        /// NotifyIcon happen only once, when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Runs before the disposed check, so calling Dispose twice still touches ni.
            ni.Visible = false;
            if (ni.Icon != null)
            {
                ni.Icon.Dispose();
            }

            // Anything after this line runs at most once.
            if (disposed) return;

            if (!disposed)
            {
                if (disposing)
                {
                    if (icontimer != null)
                    {
                        icontimer.Stop();
                        icontimer.Dispose();
                        icontimer = null;
                    }

                    ni.Dispose();
                }

                disposed = true;
            }
            disposed = true;
        }

        /// <summary>
        /// Disposes the NotifyIcon first, then runs the shared cleanup and tells the GC to skip the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            ni.Dispose();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so the timer and NotifyIcon disposal in the managed branch
        /// are skipped.
        /// </summary>
        ~ProcessIcon()
        {
            Dispose(false);
        }
        #endregion Cleanup
    }

    #endregion Main App
}
