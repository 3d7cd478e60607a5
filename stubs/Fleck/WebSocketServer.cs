// Stand-in for the Fleck WebSocket server library, written from its callers in 002_PortalPluginsManager/src/ProcessIcon.cs.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Fleck
{
    /// <summary>
    /// A small WebSocket server (RFC 6455) for ws:// and wss:// locations such as "ws://127.0.0.1:8181".
    /// Each accepted connection is served on its own background thread.
    /// </summary>
    public class WebSocketServer
    {
        private readonly Uri location;
        private readonly bool secure;
        private readonly int port;
        private Action<IWebSocketConnection> config;

        public WebSocketServer(string location)
        {
            this.location = new Uri(location);

            string scheme = this.location.Scheme.ToLowerInvariant();
            if (scheme != "ws" && scheme != "wss")
                throw new FormatException("Location must start with ws:// or wss://: " + location);
            secure = scheme == "wss";

            port = this.location.Port > 0 ? this.location.Port : (secure ? 443 : 80);
            ListenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>The listening socket. Its <see cref="Socket.NoDelay"/> is passed on to every accepted socket.</summary>
        public Socket ListenerSocket { get; private set; }

        /// <summary>The certificate served on a wss:// location.</summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Binds and listens (throws <see cref="SocketException"/> when the port is taken), then accepts
        /// connections in the background. <paramref name="config"/> is called for each new connection to set its handlers.
        /// </summary>
        public void Start(Action<IWebSocketConnection> config)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            if (secure && Certificate == null)
                throw new InvalidOperationException("A wss:// location needs a Certificate.");

            this.config = config;

            IPAddress address = ResolveHost(location.Host);
            if (address.AddressFamily != ListenerSocket.AddressFamily)
            {
                bool noDelay = ListenerSocket.NoDelay;
                ListenerSocket.Close();
                ListenerSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                ListenerSocket.NoDelay = noDelay;
            }

            ListenerSocket.Bind(new IPEndPoint(address, port));
            ListenerSocket.Listen(100);

            Thread acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = "WebSocketServer " + location;
            acceptThread.Start();
        }

        private static IPAddress ResolveHost(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host.Trim('[', ']'), out address))
                return address;

            IPAddress[] addresses = Dns.GetHostAddresses(host);
            return addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.First();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Socket client;
                try
                {
                    client = ListenerSocket.Accept();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException ex)
                {
                    Trace.TraceError("Fleck: accept failed: " + ex.Message);
                    continue;
                }

                client.NoDelay = ListenerSocket.NoDelay;

                WebSocketConnection connection = new WebSocketConnection(client, secure ? Certificate : null, config);
                Thread thread = new Thread(connection.Run);
                thread.IsBackground = true;
                thread.Name = "WebSocketConnection " + client.RemoteEndPoint;
                thread.Start();
            }
        }
    }
}
