/*
 * Moves a card through a Fargo printer and works with the smart-card encoder attached to it. The
 * printer SDK's Movement moves the card to a station, and PrinterInfo is polled once a second
 * until the printer reports the activity a step needs. The SCardWrapper is polled until a card is
 * seen in the reader and a connection opens. The *AndUpdateStatus methods wrap the dock, connect,
 * disconnect and eject steps and turn each bool result into a SmartCardHelpers.CardStatus. No
 * state is kept between calls: each method builds its own Movement, PrinterInfo or state record,
 * and the reader connection lives in the SCardWrapper the caller passes in.
 */
using System;
using System.Text;
using System.Threading;
using Fargo;
using Fargo.PrinterSDK;
using PortalPluginsManager.winscard;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.HID
{
    public class OmnikeyFargoMovement
    {

        /// <summary>
        /// Moves the card to Station1, then waits up to printJobRetryWaitInSeconds one-second polls
        /// for the printer to report Ready; the result comes only from that wait.
        /// </summary>
        public bool EjectTheCard(string printerName)
        {
            bool bRet = false;

            Movement move = new Movement(printerName);
            move.MoveTo(Station.Station1, 0);

            bRet = PollForPrinterReady(printerName, PluginHelpers.printJobRetryWaitInSeconds);

            return bRet;
        }

        /// <summary>
        /// Docks the card at the station named by the PrinterReaderStation setting and reports
        /// CardDockedOk on success or CardFeedError otherwise.
        /// </summary>
        public SmartCardHelpers.CardStatus DockAndUpdateStatus(string printerName)
        {
            bool bRet = false;
            SmartCardHelpers.CardStatus m_cardStatus = SmartCardHelpers.CardStatus.CardFeeding;

            // Get the configured printer reader station.
            string stationName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterReaderStation", false);          
            // Enum.Parse is case-sensitive here and throws if the setting is not a Station name or
            // number; the exception is not caught in this method, so a bad setting reaches the
            // caller instead of becoming CardFeedError.
            Station currentStation = (Station)Enum.Parse(typeof(Station), stationName);

            m_cardStatus = SmartCardHelpers.CardStatus.CardFeeding;
            bRet = DockTheCard(printerName, currentStation, PluginHelpers.printJobRetryWaitInSeconds);
            if (bRet == true)
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardDockedOk;
            }
            else
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardFeedError;
            }

            return m_cardStatus;
        }

        /// <summary>
        /// Moves the card to targetStation and decides whether it is docked. Only printers whose
        /// name contains "HDP" (case-sensitive) are polled; others count as docked right after
        /// MoveTo, as long as retry is not 0.
        /// </summary>
        public bool DockTheCard(string printerName, Station targetStation, int retry)
        {
            bool bRet = false;
            Movement move = new Movement(printerName);
            move.MoveTo(targetStation, 1);

            PrinterInfo printerInfo = new PrinterInfo(printerName);
            bRet = false;
            CurrentActivity curActivity = CurrentActivity.Dock;
            int iRetry = retry;

            if (printerName.Contains("HDP"))
            {
                StationStatus currentStatus;
                // Each pass sleeps one second, then reads the station and the printer activity, so
                // retry is the most polls: retry 5 gives at most five polls, about five seconds.
                // The do-while always polls once, even when retry is 0 or below.
                do
                {
                    System.Threading.Thread.Sleep(1000);
                    currentStatus = printerInfo.StationStatus(targetStation);
                    curActivity = printerInfo.CurrentActivity();
                    --iRetry;
                } while((curActivity != CurrentActivity.Idle) && (currentStatus != StationStatus.Empty) && iRetry > 0);

                // The loop stopped on an idle printer or an empty station, on any poll up to the
                // last one, which counts as a successful dock.
                if (curActivity == CurrentActivity.Idle || currentStatus == StationStatus.Empty)
                {
                    bRet = true;
                }
            }
            else
            {
                // Setting Idle here leaves the check below to decide from iRetry alone: retry 0
                // gives false, any other value gives true.
                curActivity = CurrentActivity.Idle;
            }

            // A printer that is not polled (no "HDP" in the name) is Idle here with its retries
            // left, so the dock counts as done once MoveTo has returned.
            if (iRetry != 0 && curActivity == CurrentActivity.Idle)
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Waits for the reader to stop reporting an empty slot. It checks up to
        /// printJobRetryWaitInSeconds + 1 times, because the loop keeps going while the counter is
        /// still 0 or more; a setting of 30 gives 31 checks.
        /// </summary>
        public bool PollForEncoderNotEmpty(string m_selectedEncoder, SCardWrapper scWrapper)
        {
            SCStateInfo scInfo = new SCStateInfo();
            scInfo.sReaderName = m_selectedEncoder;
            scInfo.nCurrentState = SCStates.Unknown;
            scInfo.nEventState = SCStates.Unknown;
            int iRetry = 0;

            int readerPollAttempts = PluginHelpers.printJobRetryWaitInSeconds;

            do
            {
                Thread.Sleep(100);
                // Each call passes back the current state from the info the previous call
                // returned, and the out parameter replaces scInfo as a whole.
                scWrapper.GetStatusChange(1000, m_selectedEncoder, scInfo.nCurrentState, out scInfo);
                iRetry++;
                readerPollAttempts--;
            } while (((scInfo.nEventState & SCStates.Empty) == SCStates.Empty) && readerPollAttempts >= 0);

            // The result is false only when the last attempt still saw the reader as empty.
            return (scInfo.nEventState & SCStates.Empty) != SCStates.Empty;
        }

        /// <summary>
        /// Tries to connect up to 100 times, sleeping 100 ms before each try, so it stops after
        /// about ten seconds of sleep plus the time the connect calls take; it returns on the first
        /// success.
        /// </summary>
        public bool PollForEncoderConnect(string strReader, SCardWrapper scWrapper)
        {
            bool bConnectRetValue = false;
            int readerPollAttempts = 100;

            do
            {
                Thread.Sleep(100);
                bConnectRetValue = scWrapper.ConnectReader(strReader);
                readerPollAttempts--;
            } while (((bConnectRetValue == false) && (readerPollAttempts != 0)));

            return bConnectRetValue;
        }

        /// <summary>
        /// Works like PollForEncoderNotEmpty but waits until the InUse bit appears, with the same
        /// limit of printJobRetryWaitInSeconds + 1 checks, and returns whether the last check saw
        /// the bit.
        /// </summary>
        public bool PollForEncoderInUse(string m_selectedEncoder, SCardWrapper scWrapper)
        {
            int readerPollAttempts = PluginHelpers.printJobRetryWaitInSeconds;
            int iRetry = 0;
            SCStateInfo scInfo = new SCStateInfo();
            scInfo.sReaderName = m_selectedEncoder;
            scInfo.nCurrentState = SCStates.Unknown;
            scInfo.nEventState = SCStates.Unknown;
            do
            {
                Thread.Sleep(100);
                scWrapper.GetStatusChange(1000, m_selectedEncoder, scInfo.nCurrentState, out scInfo);
                iRetry++;
                readerPollAttempts--;
            } while (((scInfo.nEventState & SCStates.InUse) != SCStates.InUse) && readerPollAttempts >= 0);

            return (scInfo.nEventState & SCStates.InUse) == SCStates.InUse;
        }

        /// <summary>
        /// Prepares and opens the connection held by scWrapper. Returns false if the final connect
        /// never succeeds or if any step throws; the exception is written to the console.
        /// </summary>
        public bool ConnectReader(string strReader, SCardWrapper scWrapper)
        {
            bool isConnected = false;

            try
            {
                // Readers whose name contains "LAN" in any letter case skip the warm-up; every
                // other reader first gets a brief connect, a control call and a five-second pause.
                if (!strReader.ToUpper().Contains("LAN"))
                {
                    byte[] outData = new byte[512];
                    byte[] inData = new byte[512];
                    UInt32 waitTime = 6000;
                    // inData is replaced by the 4 bytes of 6000 in the machine's byte order, so
                    // the control call gets a 4-byte input, not the 512-byte buffer.
                    inData = BitConverter.GetBytes(waitTime);

                    //Warmup cycle for small / older card readers
                    if (scWrapper.ConnectReader(strReader) == true)
                    {
                        // Catching here keeps a failed control call from skipping the pause and
                        // the disconnect.
                        try
                        {
                            scWrapper.Control(SCardWrapper.CTL_CODE(3410), inData, out outData); // delay
                        }
                        catch (Exception smallProb)
                        {
                            Console.WriteLine("{0} {1}", smallProb.InnerException, smallProb.Message);
                        }
                        System.Threading.Thread.Sleep(5000);//5 second pause...then we are off to the races again :)
                        // Leave disconnects without resetting or ejecting the card, so the next
                        // connect starts from the card's present state.
                        scWrapper.DisconnectReader(SCardReaderDisposition.Leave);//leave it good for the next guy 
                    }
                }

                // Waits for a card before connecting; the connect is tried whatever this returns.
                bool pollSuccess = PollForEncoderNotEmpty(strReader, scWrapper);

                isConnected = PollForEncoderConnect(strReader, scWrapper);
            }
            catch (Exception prob)
            {
                Console.WriteLine("{0} {1}", prob.InnerException, prob.Message);
            }

            return isConnected;
        }

        /// <summary>
        /// Returns true whenever scWrapper reported a connection, even if the LAN reset steps fail.
        /// It returns false, doing nothing, when there was no connection.
        /// </summary>
        public bool DisconnectReader(string strReader, SCardWrapper scWrapper)
        {
            bool isDisconnected = false;

            if (scWrapper.IsConnected == true)
            {
                scWrapper.DisconnectReader(SCardReaderDisposition.Leave);

                // Only LAN readers get a reconnect, a control call and a final disconnect with the
                // Reset disposition. Errors from the control call are ignored so that this
                // disconnect still runs.
                if (strReader.ToUpper().Contains("LAN"))
                {
                    byte[] outData = new byte[512];
                    byte[] inData = new byte[512];
                    UInt32 waitTime = 6000;
                    inData = BitConverter.GetBytes(waitTime);

                    if (scWrapper.ConnectReader(strReader) == true)
                    {
                        try
                        {
                            scWrapper.Control(SCardWrapper.CTL_CODE(3411), inData, out outData); // reset
                        }
                        catch (Exception)
                        {
                        }
                        scWrapper.DisconnectReader(SCardReaderDisposition.Reset);
                    }
                }
                isDisconnected = true;
            }

            return isDisconnected;
        }

        /// <summary>
        /// Makes a single connect attempt with no polling or warm-up, unlike ConnectReader, and
        /// maps the result to CardConnected or CardHasError.
        /// </summary>
        public SmartCardHelpers.CardStatus ConnectAndUpdateStatus(string printerName, string encoderName, SCardWrapper scWrapper)
        {
            bool bRet = false;
            SmartCardHelpers.CardStatus m_cardStatus = SmartCardHelpers.CardStatus.CardConnecting;

            bRet = scWrapper.ConnectReader(encoderName);

            if (bRet)
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardConnected;
            }
            else
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardHasError;
            }

            return m_cardStatus;
        }

        public SmartCardHelpers.CardStatus DisconnectAndUpdateStatus(string printerName, string encoderName, SCardWrapper scWrapper)
        {
            bool bRet = false;
            SmartCardHelpers.CardStatus m_cardStatus = SmartCardHelpers.CardStatus.CardDisconnecting;

            // Uses the wrapper's parameterless disconnect, without the LAN reset steps that
            // DisconnectReader adds.
            bRet = scWrapper.DisconnectReader();

            if (bRet)
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardDisconnected;
            }
            else
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardHasError;
            }

            return m_cardStatus;
        }

        /// <summary>
        /// Reports NoCard once the eject wait sees the printer ready, and CardFeedError if it never
        /// does.
        /// </summary>
        public SmartCardHelpers.CardStatus EjectAndUpdateStatus(string printerName)
        {
            bool bRet = false;
            SmartCardHelpers.CardStatus m_cardStatus = SmartCardHelpers.CardStatus.CardEjecting;

            bRet = EjectTheCard(printerName);
            if (bRet)
            {
                m_cardStatus = SmartCardHelpers.CardStatus.NoCard;
            }
            else
            {
                m_cardStatus = SmartCardHelpers.CardStatus.CardFeedError;
            }

            return m_cardStatus;
        }

        /// <summary>
        /// Waits for the printer to report Print, polling once a second at most retry times (once
        /// if retry is 0 or less). Returns true only if the last poll saw printing.
        /// </summary>
        private bool PollForPrinterPrinting(string printerName, int retry)
        {
            bool bRet = false;
            PrinterInfo printerInfo = new PrinterInfo(printerName);           
            bRet = true;

            int iRetry = retry;
            CurrentActivity curActivity;

            do
            {
                System.Threading.Thread.Sleep(1000);
                curActivity = printerInfo.CurrentActivity();
                --iRetry;
            } while ((curActivity != CurrentActivity.Print) && iRetry > 0);

            // Only a last poll that still does not see the wanted activity is a failure.
            if (curActivity != CurrentActivity.Print)
            {
                bRet = false;
            }

            return bRet;
        }
        
        /// <summary>
        /// Same loop as PollForPrinterPrinting but waits for Ready. With EjectTheCard's
        /// printJobRetryWaitInSeconds at 20, it waits about 20 seconds before it reports false.
        /// </summary>
        private bool PollForPrinterReady(string printerName, int retry)
        {
            bool bRet = false;
            PrinterInfo printerInfo = new PrinterInfo(printerName);
            bRet = true;

            int iRetry = retry;
            CurrentActivity curActivity;

            do
            {
                System.Threading.Thread.Sleep(1000);
                curActivity = printerInfo.CurrentActivity();
                --iRetry;
            } while (curActivity != CurrentActivity.Ready && iRetry > 0);

            // Only a last poll that still does not see the printer ready is a failure.
            if (curActivity != CurrentActivity.Ready)
            {
                bRet = false;
            }

            return bRet;
        }
    }
}
