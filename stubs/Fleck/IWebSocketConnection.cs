// Stand-in for the Fleck WebSocket server library, written from its callers in 002_PortalPluginsManager/src/ProcessIcon.cs.
using System;
using System.Threading.Tasks;

namespace Fleck
{
    /// <summary>
    /// One client connection. The handlers are set in the configuration action given to
    /// <see cref="WebSocketServer.Start"/>.
    /// </summary>
    public interface IWebSocketConnection
    {
        /// <summary>Called once the opening handshake is done.</summary>
        Action OnOpen { get; set; }

        /// <summary>Called once when the connection ends (close frame or dropped connection).</summary>
        Action OnClose { get; set; }

        /// <summary>Called for each complete text message.</summary>
        Action<string> OnMessage { get; set; }

        /// <summary>Sends a text message. Safe to call from any thread.</summary>
        Task Send(string message);
    }
}
