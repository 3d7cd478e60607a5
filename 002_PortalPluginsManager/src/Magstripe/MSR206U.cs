using System;
using System.Linq;
using System.Text;
using System.Threading;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Magstripe
{
    /// <summary>
    /// The magstripe encoder on the COM port whose description has "MSR206", driven by its serial
    /// command set: each command is ESC and a letter, and the encoder answers ESC and a status
    /// character ('0' is success). Track data is ISO text; a read answers the data block
    /// ESC s ESC 1 track1 ESC 2 track2 ESC 3 track3 ? FS and then the status, a write sends the
    /// same block. Card commands wait for a swipe for CardReadWriteTimeoutInMilliseconds.
    /// </summary>
    public class MSR206U : IDisposable
    {
        #region Commands

        private const string ESC = "\x1b";
        private const string FS = "\x1c";
        private const string CMD_RESET = ESC + "a";
        private const string CMD_COMMUNICATION_TEST = ESC + "e";
        private const string RS_COMMUNICATION_OK = ESC + "y";
        private const string CMD_READ_ISO = ESC + "r";
        private const string CMD_WRITE_ISO = ESC + "w";
        private const string CMD_ERASE = ESC + "c";
        private const string CMD_SET_HIGH_COERCIVITY = ESC + "x";
        private const string CMD_SET_LOW_COERCIVITY = ESC + "y";
        private const string RS_OK = ESC + "0";
        private const int COMMAND_TIMEOUT = 1000;

        #endregion

        /// <summary>
        /// The erase command's track selection byte (bit 0 track 1, bit 1 track 2, bit 2 track 3).
        /// </summary>
        public enum ERASE_TRACKS
        {
            ERASE_CARD_TRACKS1_2_3 = 0x07
        }

        private COMPortManager port;
        private bool disposed;

        public bool IsDisposed { get { return disposed; } }

        public MagStripeStatus.magStripeStatus MagAPIState { get; set; }

        /// <summary>
        /// Opens the encoder's port, resets the encoder and checks that it answers.
        /// </summary>
        public bool Init_Comms()
        {
            MagAPIState = MagStripeStatus.magStripeStatus.Initializing;
            ClosePort();
            COMPortInfo encoder = COMPortInfo.GetCOMPortsInfo().FirstOrDefault(p => p.Description.Contains("MSR206"));
            if (encoder == null)
            {
                MagAPIState = MagStripeStatus.magStripeStatus.InitError;
                return false;
            }
            port = new COMPortManager { PortName = encoder.Name, BaudRate = "9600" };
            if (!port.OpenPort())
            {
                ClosePort();
                MagAPIState = MagStripeStatus.magStripeStatus.InitError;
                return false;
            }
            port.WriteData(CMD_RESET);
            if (Exchange(CMD_COMMUNICATION_TEST, r => r.Length >= 2, COMMAND_TIMEOUT) != RS_COMMUNICATION_OK)
            {
                MagAPIState = MagStripeStatus.magStripeStatus.InitError;
                return false;
            }
            MagAPIState = MagStripeStatus.magStripeStatus.Ready;
            return true;
        }

        /// <summary>
        /// Reads the three tracks of the next card swiped, without their start and end sentinels.
        /// Empty strings for blank tracks and when no card came.
        /// </summary>
        public string[] Read_Data()
        {
            string[] tracks = { "", "", "" };
            MagAPIState = MagStripeStatus.magStripeStatus.WaitingForCardRead;
            string reply = Exchange(CMD_READ_ISO, r => r.Length >= 2 && (r[1] != 's' || r.IndexOf(FS) >= 0 && r.Length >= r.IndexOf(FS) + 3), CardTimeout());
            if (reply == null)
            {
                MagAPIState = MagStripeStatus.magStripeStatus.NoCard;
                return tracks;
            }
            int end = reply.IndexOf(FS);
            string block = end >= 0 ? reply.Substring(0, end) : "";
            for (int track = 0; track < 3; track++)
            {
                int start = block.IndexOf(ESC + (track + 1));
                if (start < 0)
                    continue;
                start += 2;
                int next = block.IndexOf(ESC, start);
                tracks[track] = block.Substring(start, (next < 0 ? block.Length : next) - start).TrimStart('%', ';').TrimEnd('?');
            }
            MagAPIState = reply.EndsWith(RS_OK) ? MagStripeStatus.magStripeStatus.ReadOK : MagStripeStatus.magStripeStatus.ReadError;
            return tracks;
        }

        /// <summary>
        /// Writes the three tracks, each given as the hex of its ASCII text, to the next card
        /// swiped. The result is in MagAPIState.
        /// </summary>
        public void Write_Data(string track1, string track2, string track3)
        {
            string block = ESC + "s" + ESC + "1" + HexToText(track1) + ESC + "2" + HexToText(track2) + ESC + "3" + HexToText(track3) + "?" + FS;
            MagAPIState = MagStripeStatus.magStripeStatus.WaitingForCardWrite;
            string reply = Exchange(CMD_WRITE_ISO + block, r => r.Length >= 2, CardTimeout());
            MagAPIState = reply == null ? MagStripeStatus.magStripeStatus.NoCard
                : reply == RS_OK ? MagStripeStatus.magStripeStatus.WriteOK : MagStripeStatus.magStripeStatus.WriteError;
        }

        /// <summary>
        /// Erases the tracks chosen on the next card swiped and returns the status text.
        /// </summary>
        public string Erase_Data(ERASE_TRACKS tracks)
        {
            MagAPIState = MagStripeStatus.magStripeStatus.WaitingForCardErase;
            string reply = Exchange(CMD_ERASE + (char)tracks, r => r.Length >= 2, CardTimeout());
            MagAPIState = reply == null ? MagStripeStatus.magStripeStatus.NoCard
                : reply == RS_OK ? MagStripeStatus.magStripeStatus.EraseOK : MagStripeStatus.magStripeStatus.EraseError;
            return MagStripeStatus.getStatusText(MagAPIState);
        }

        /// <summary>
        /// Sets high (true) or low coercivity; true when the encoder confirms it.
        /// </summary>
        public bool Set_HiLoCo(bool high)
        {
            MagAPIState = MagStripeStatus.magStripeStatus.SettingCoercivity;
            bool set = Exchange(high ? CMD_SET_HIGH_COERCIVITY : CMD_SET_LOW_COERCIVITY, r => r.Length >= 2, COMMAND_TIMEOUT) == RS_OK;
            MagAPIState = !set ? MagStripeStatus.magStripeStatus.CoercivityError
                : high ? MagStripeStatus.magStripeStatus.HighCoercivity : MagStripeStatus.magStripeStatus.LowCoercivity;
            return set;
        }

        /// <summary>
        /// Sends a command and waits until the reply received is complete. Null when the port is
        /// not open or no complete reply came in time; the encoder is then reset, so that it stops
        /// waiting for a card.
        /// </summary>
        private string Exchange(string command, Func<string, bool> complete, int timeout)
        {
            COMPortManager open = port;
            if (open == null)
                return null;
            try
            {
                open.flushBuffers();
                open.WriteData(command);
                DateTime end = DateTime.Now.AddMilliseconds(timeout);
                do
                {
                    Thread.Sleep(20);
                    string reply;
                    lock (open.DataStream)
                        reply = open.DataStream.ToString();
                    if (complete(reply))
                        return reply;
                } while (DateTime.Now < end);
                open.WriteData(CMD_RESET);
            }
            catch (Exception ex)
            {
                // The port was closed while waiting (the dialog closed) or failed.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, System.Diagnostics.EventLogEntryType.Information);
            }
            return null;
        }

        private static int CardTimeout()
        {
            return Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardReadWriteTimeoutInMilliseconds", false, null));
        }

        private static string HexToText(string hex)
        {
            return Encoding.GetEncoding(28591).GetString(HexEncoding.stringToBytes(hex));
        }

        private void ClosePort()
        {
            if (port != null)
            {
                port.Dispose();
                port = null;
            }
        }

        public void Dispose()
        {
            ClosePort();
            disposed = true;
        }
    }
}
