// Stand-in for the Fleck WebSocket server library, written from its callers in 002_PortalPluginsManager/src/ProcessIcon.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Fleck
{
    /// <summary>
    /// One server side connection: the opening handshake, then RFC 6455 frames read on the thread that runs <see cref="Run"/>.
    /// </summary>
    internal class WebSocketConnection : IWebSocketConnection
    {
        private const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private const int MaxHeaderBytes = 16 * 1024;

        private const byte OpContinuation = 0x0;
        private const byte OpText = 0x1;
        private const byte OpBinary = 0x2;
        private const byte OpClose = 0x8;
        private const byte OpPing = 0x9;
        private const byte OpPong = 0xA;

        private readonly Socket socket;
        private readonly X509Certificate2 certificate;
        private readonly Action<IWebSocketConnection> config;
        private readonly object writeLock = new object();
        private Stream stream;
        private int closed;

        public WebSocketConnection(Socket socket, X509Certificate2 certificate, Action<IWebSocketConnection> config)
        {
            this.socket = socket;
            this.certificate = certificate;
            this.config = config;

            OnOpen = () => { };
            OnClose = () => { };
            OnMessage = message => { };
        }

        public Action OnOpen { get; set; }

        public Action OnClose { get; set; }

        /// <summary>
        /// Fleck also has OnBinary, OnPing, OnPong and OnError; this stub has only these three
        /// handlers.
        /// </summary>
        public Action<string> OnMessage { get; set; }

        public Task Send(string message)
        {
            try
            {
                WriteFrame(OpText, Encoding.UTF8.GetBytes(message ?? ""));
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        /// <summary>Serves the connection until it ends. Runs on its own thread.</summary>
        public void Run()
        {
            bool opened = false;
            try
            {
                stream = new NetworkStream(socket, true);
                if (certificate != null)
                {
                    SslStream ssl = new SslStream(stream, false);
                    // TLS 1.2 is fixed here, whereas Fleck takes the protocols from
                    // WebSocketServer.EnabledSslProtocols.
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    stream = ssl;
                }

                if (!Handshake())
                    return;

                config(this);
                opened = true;
                OnOpen();

                ReadFrames();
            }
            catch (Exception ex)
            {
                // Errors go only to the trace here; Fleck reports them to OnError.
                if (!(ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is EndOfStreamException))
                    Trace.TraceError("Fleck: connection error: " + ex);
            }
            finally
            {
                Close(opened);
            }
        }

        #region handshake

        private bool Handshake()
        {
            string request = ReadHeader();
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string[] lines = request.Split(new[] { "\r\n" }, StringSplitOptions.None);
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                    headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }

            string key;
            string upgrade;
            // Only the RFC 6455 handshake is accepted, with no subprotocol negotiation, whereas
            // Fleck also answers the older draft 76 handshake and can pick a subprotocol from
            // SupportedSubProtocols.
            if (!lines[0].StartsWith("GET ", StringComparison.Ordinal)
                || !headers.TryGetValue("Upgrade", out upgrade) || !upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase)
                || !headers.TryGetValue("Sec-WebSocket-Key", out key) || key.Length == 0)
            {
                WriteRaw(Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nConnection: close\r\nContent-Length: 0\r\n\r\n"));
                return false;
            }

            string accept;
            using (SHA1 sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + AcceptGuid)));

            WriteRaw(Encoding.ASCII.GetBytes(
                "HTTP/1.1 101 Switching Protocols\r\n" +
                "Upgrade: websocket\r\n" +
                "Connection: Upgrade\r\n" +
                "Sec-WebSocket-Accept: " + accept + "\r\n\r\n"));
            return true;
        }

        /// <summary>Reads the request up to the empty line, one byte at a time so that no frame byte is read ahead.</summary>
        private string ReadHeader()
        {
            MemoryStream header = new MemoryStream();
            while (header.Length < MaxHeaderBytes)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new EndOfStreamException();
                header.WriteByte((byte)b);

                byte[] bytes = header.GetBuffer();
                long n = header.Length;
                if (n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n')
                    return Encoding.ASCII.GetString(bytes, 0, (int)n - 4);
            }
            throw new InvalidDataException("Handshake request too large.");
        }

        #endregion

        #region frames

        private void ReadFrames()
        {
            MemoryStream message = null;
            byte messageOpcode = OpText;

            while (true)
            {
                byte[] head = ReadExactly(2);
                bool fin = (head[0] & 0x80) != 0;
                byte opcode = (byte)(head[0] & 0x0F);
                bool masked = (head[1] & 0x80) != 0;
                long length = head[1] & 0x7F;

                if (length == 126)
                {
                    byte[] ext = ReadExactly(2);
                    length = (ext[0] << 8) | ext[1];
                }
                else if (length == 127)
                {
                    byte[] ext = ReadExactly(8);
                    length = 0;
                    for (int i = 0; i < 8; i++)
                        length = (length << 8) | ext[i];
                }

                if (length < 0 || length > int.MaxValue)
                {
                    SendClose(1009);
                    return;
                }

                byte[] mask = masked ? ReadExactly(4) : null;
                byte[] payload = ReadExactly((int)length);
                if (masked)
                {
                    for (int i = 0; i < payload.Length; i++)
                        payload[i] ^= mask[i % 4];
                }

                switch (opcode)
                {
                    case OpText:
                    case OpBinary:
                    case OpContinuation:
                        if (opcode != OpContinuation)
                        {
                            message = new MemoryStream();
                            messageOpcode = opcode;
                        }
                        else if (message == null)
                        {
                            SendClose(1002);
                            return;
                        }
                        message.Write(payload, 0, payload.Length);
                        if (fin)
                        {
                            Deliver(messageOpcode, message);
                            message = null;
                        }
                        break;

                    case OpPing:
                        // This stub always answers a ping; Fleck instead calls OnPing, whose
                        // default sends the pong.
                        WriteFrame(OpPong, payload);
                        break;

                    case OpPong:
                        break;

                    case OpClose:
                        byte[] status = payload.Length >= 2 ? new[] { payload[0], payload[1] } : new byte[0];
                        WriteFrame(OpClose, status);
                        return;

                    default:
                        SendClose(1002);
                        return;
                }
            }
        }

        private void Deliver(byte opcode, MemoryStream message)
        {
            // Binary messages are dropped here; Fleck passes them to OnBinary.
            if (opcode != OpText)
                return;

            string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
            try
            {
                OnMessage(text);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Fleck: OnMessage handler failed: " + ex);
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    throw new EndOfStreamException();
                offset += read;
            }
            return buffer;
        }

        private void SendClose(ushort code)
        {
            WriteFrame(OpClose, new[] { (byte)(code >> 8), (byte)code });
        }

        /// <summary>Writes one unmasked frame with FIN set.</summary>
        private void WriteFrame(byte opcode, byte[] payload)
        {
            MemoryStream frame = new MemoryStream(payload.Length + 10);
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else if (payload.Length <= ushort.MaxValue)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(127);
                long length = payload.Length;
                for (int shift = 56; shift >= 0; shift -= 8)
                    frame.WriteByte((byte)(length >> shift));
            }
            frame.Write(payload, 0, payload.Length);
            WriteRaw(frame.ToArray());
        }

        private void WriteRaw(byte[] bytes)
        {
            if (Volatile.Read(ref closed) != 0 || stream == null)
                throw new IOException("The connection is closed.");

            lock (writeLock)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }

        #endregion

        private void Close(bool opened)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;

            try
            {
                socket.Close();
                if (stream != null)
                    stream.Close();
            }
            catch (Exception ex)
            {
                Trace.TraceError("Fleck: close failed: " + ex.Message);
            }

            if (!opened)
                return;
            try
            {
                OnClose();
            }
            catch (Exception ex)
            {
                Trace.TraceError("Fleck: OnClose handler failed: " + ex);
            }
        }
    }
}
