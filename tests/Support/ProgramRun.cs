/*
 * Starts the tray program in a fresh temporary folder through stubs/run and talks to it the way a
 * browser page would. The constructor picks two free ports, turns its arguments into plugins and
 * settings, starts the script and blocks until the WebSocket port accepts connections. Each Ask
 * call opens a new connection, does the upgrade handshake, sends one masked text frame and gathers
 * reply frames up to the final one. Dispose kills the process and removes the folder; the static
 * helpers are used by other fixtures too.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Text;
using System.Threading;
using Xunit;

namespace PortalPlugins.Tests.Support
{
    /// <summary>
    /// The tray program run as a user runs it: stubs/run lays out a run folder with the plugins
    /// asked for and starts PortalPluginsManager.exe under Mono on two free ports. Ask sends one
    /// WebSocket command and returns the reply.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// The folder that holds PortalPlugins.sln, found by walking up from the test assembly's
        /// folder.
        /// </summary>
        public static readonly string Root = FindRoot();


        private readonly Process process;

        public string Dir { get; }
        /// <summary>
        /// Computed on each read, so it always follows Dir.
        /// </summary>
        public string Devices { get { return Path.Combine(Dir, "devices"); } }
        public int WsPort { get; }
        public int WssPort { get; }

        /// <summary>
        /// Each argument is a plugin to install or a "key=value" setting.
        /// </summary>
        public ProgramRun(params string[] pluginsAndSettings)
        {
            Dir = Path.Combine(Path.GetTempPath(), "portal-run-" + Guid.NewGuid().ToString("N"));
            WsPort = FreePort();
            WssPort = FreePort();
            // With ports 5001 and 5002 and the arguments print and PrinterName=Q, args becomes
            // --set PluginManagerWSPort=5001 --set PluginManagerWSSPort=5002 print --set
            // "PrinterName=Q".
            string args = "--set PluginManagerWSPort=" + WsPort + " --set PluginManagerWSSPort=" + WssPort;
            foreach (string a in pluginsAndSettings)
                args += a.Contains("=") ? " --set \"" + a + "\"" : " " + a;
            process = Start(Dir, args);
            // Only the plain WebSocket port is waited for; the secure one is not checked.
            WaitForPort(WsPort);
        }

        /// <summary>
        /// Starts stubs/run in dir; the caller owns the process.
        /// </summary>
        public static Process Start(string dir, string args)
        {
            // The script path and dir are quoted because they may contain spaces.
            var info = new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "stubs", "run") + "\" -d \"" + dir + "\" --no-build " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            Process p = Process.Start(info);
            // Empty handlers drain both streams so the child never stalls on a full pipe; the text
            // is discarded.
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>
        /// A plain RFC 6455 client: handshake, one masked text frame out, one text message back.
        /// </summary>
        public string Ask(string json, bool secure = false, int timeoutMs = 60000)
        {
            // Each call opens a new connection; secure picks the WSS port and wraps the stream in
            // TLS.
            using (var client = new TcpClient("127.0.0.1", secure ? WssPort : WsPort))
            {
                // ReceiveTimeout limits each read, not the whole exchange.
                client.ReceiveTimeout = timeoutMs;
                Stream stream = client.GetStream();
                if (secure)
                {
                    // The callback accepts whatever certificate the program presents.
                    var ssl = new SslStream(stream, false, delegate { return true; });
                    ssl.AuthenticateAsClient("127.0.0.1");
                    stream = ssl;
                }
                byte[] request = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                    "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                stream.Write(request, 0, request.Length);
                string head = "";
                // The head is read one byte at a time so that no byte of the frame after it is
                // consumed.
                while (!head.EndsWith("\r\n\r\n"))
                    head += (char)stream.ReadByte();
                // Only the status line is checked, for 101 Switching Protocols.
                Assert.Contains("101", head.Split('\r')[0]);

                byte[] payload = Encoding.UTF8.GetBytes(json);
                var frame = new MemoryStream();
                // 0x81 is the final-frame bit plus opcode 1, a text frame.
                frame.WriteByte(0x81);
                // Client frames must be masked, so 0x80 is set beside the length; up to 125 bytes
                // fit in 7 bits, and 40 bytes gives 0xA8.
                if (payload.Length < 126)
                    frame.WriteByte((byte)(0x80 | payload.Length));
                else
                {
                    // Longer payloads use 126 followed by a 16-bit big-endian length: 300 bytes
                    // becomes 0xFE, 0x01, 0x2C.
                    frame.WriteByte(0x80 | 126);
                    frame.WriteByte((byte)(payload.Length >> 8));
                    frame.WriteByte((byte)payload.Length);
                }
                // Any four mask bytes are valid; each payload byte is XORed with mask[i % 4].
                byte[] mask = { 1, 2, 3, 4 };
                frame.Write(mask, 0, 4);
                for (int i = 0; i < payload.Length; i++)
                    frame.WriteByte((byte)(payload[i] ^ mask[i % 4]));
                stream.Write(frame.ToArray(), 0, (int)frame.Length);

                var reply = new MemoryStream();
                bool fin;
                do
                {
                    // Server frames come unmasked, so the payload follows the length directly.
                    byte[] h = Read(stream, 2);
                    fin = (h[0] & 0x80) != 0;
                    // A length of 126 or 127 means that a 16-bit or 64-bit big-endian length
                    // follows.
                    long length = h[1] & 0x7F;
                    if (length == 126)
                    {
                        byte[] l = Read(stream, 2);
                        length = l[0] << 8 | l[1];
                    }
                    else if (length == 127)
                    {
                        byte[] l = Read(stream, 8);
                        length = 0;
                        foreach (byte b in l)
                            length = length << 8 | b;
                    }
                    byte[] data = Read(stream, (int)length);
                    // Opcodes 0 to 2 (continuation, text, binary) make up the message; control
                    // frames such as ping are read and dropped.
                    if ((h[0] & 0x0F) <= 2)
                        reply.Write(data, 0, data.Length);
                } while (!fin);
                // The gathered payloads are decoded as one UTF-8 string.
                return Encoding.UTF8.GetString(reply.ToArray());
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            // Stream.Read may return fewer bytes than asked for, so this loops; a return of 0
            // means the peer closed.
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Everything the program run in dir wrote to its event log so far.
        /// </summary>
        public static string EventLog(string dir)
        {
            string log = Path.Combine(dir, "eventlog");
            // Reads every .log file in eventlog and its subfolders and joins them with newlines;
            // Directory.GetFiles throws if eventlog does not exist.
            return string.Join("\n", Directory.GetFiles(log, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose; the listener is stopped at once and the number
            // returned.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitForPort(int port)
        {
            // Tries a connection every 200 ms for up to 60 seconds.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    // A successful connect is closed at once and ends the wait.
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (DateTime.Now > end)
                        throw new TimeoutException("the program did not listen on " + port);
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException once the process has exited, and that is
            // ignored here.
            try { process.Kill(); process.WaitForExit(10000); } catch (InvalidOperationException) { }
            // A folder still in use is left behind instead of failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder per step; the trailing separator is trimmed so that
            // GetDirectoryName returns the parent.
            while (!File.Exists(Path.Combine(dir, "PortalPlugins.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
