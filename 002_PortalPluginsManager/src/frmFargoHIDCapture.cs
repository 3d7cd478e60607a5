/*
 * A modal dialog that, once shown, does all card work on a background thread. CaptureCard opens a
 * PC/SC context, picks a reader, docks the card through the printer or waits for one, and reads
 * its ATR. It then hands the card to ProcessCard, which picks the custom data action and whether a
 * PACS or a UID is read. The thread stores the outcome in pacsData and clears busy before posting
 * the final text to the UI thread, so a close request made meanwhile is held back and then carried
 * out. Reader, printer, timeout and byte order come from settings read through PluginHelpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using PortalPluginsManager.biometrics.morpho;
using PortalPluginsManager.HID;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;

namespace PortalPluginsManager
{
    /// <summary>
    /// Waits for a card on the card reader, or docks one on the printer's encoder, then writes,
    /// reads or clears its custom data when asked and reads its identity: the PACS of a Seos,
    /// iClass or Prox card, the UID of any other card. The result is in pacsData once the window
    /// has closed; PACSMessage then holds the outcome, with "Error" in it on any failure.
    /// </summary>
    public class frmFargoHIDCapture : Form
    {
        #region variables
        private readonly bool methodIsOmnikey;
        private readonly bool isDebug;
        private readonly bool cardCaptureModeIs13_56;
        private readonly bool cardCaptureModeIs125;
        private readonly bool CardCaptureModeIsWrite;
        private readonly bool CardCaptureModeIsRead;
        private readonly bool CardCaptureModeIsClear;
        private readonly bool CardCaptureModeIsAuto;
        private readonly bool isReset;
        private readonly bool eject;
        private readonly bool isFargo;
        private readonly bool? standardWiegand;

        private Thread captureThread;
        /// <summary>
        /// Set on the UI thread before the worker starts and cleared by the worker, hence volatile;
        /// while it is true, FormClosing refuses to close.
        /// </summary>
        private volatile bool busy;
        /// <summary>
        /// Set by a close request during the work. Only WaitForCard checks it while working, so
        /// docking and card processing still run to the end before the window closes.
        /// </summary>
        private volatile bool cancelled;

        /// <summary>
        /// Read by the worker thread, so it has to be set before the window is shown; null skips
        /// writing even in write mode.
        /// </summary>
        public SagemTemplateTLVData CardDataToWrite { get; set; }

        /// <summary>
        /// Never null: until a card has been read it holds an empty PACS and an error message.
        /// </summary>
        public PACSData pacsData { get; private set; }
        #endregion

        #region declare control elements
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnCancel;
        #endregion

        #region constructor
        /// <summary>
        /// The status window names the first nine flags. The printer and WebSocket paths name the
        /// last three: eject sends the card out of the printer when done, isFargo docks the card
        /// on the printer's encoder first (when a printer is set), standardWiegand splits the PACS
        /// into facility code and card number (unset: the setting OmnikeyStandardWiegand).
        /// cardCaptureModeIs13_56 / cardCaptureModeIs125 alone accept only cards of that
        /// frequency; methodIsOmnikey reads on the reader as it stands, without the printer;
        /// isDebug logs the reader and ATR; without CardCaptureModeIsAuto the window stays open on
        /// the result; isReset resets the card when done.
        /// </summary>
        public frmFargoHIDCapture(bool methodIsOmnikey, bool isDebug, bool cardCaptureModeIs13_56, bool cardCaptureModeIs125, bool CardCaptureModeIsWrite, bool CardCaptureModeIsRead, bool CardCaptureModeIsClear, bool CardCaptureModeIsAuto, bool isReset,
            bool eject = false, bool isFargo = false, bool? standardWiegand = null)
        {
            this.methodIsOmnikey = methodIsOmnikey;
            this.isDebug = isDebug;
            this.cardCaptureModeIs13_56 = cardCaptureModeIs13_56;
            this.cardCaptureModeIs125 = cardCaptureModeIs125;
            this.CardCaptureModeIsWrite = CardCaptureModeIsWrite;
            this.CardCaptureModeIsRead = CardCaptureModeIsRead;
            this.CardCaptureModeIsClear = CardCaptureModeIsClear;
            this.CardCaptureModeIsAuto = CardCaptureModeIsAuto;
            this.isReset = isReset;
            this.eject = eject;
            this.isFargo = isFargo;
            this.standardWiegand = standardWiegand;

            pacsData = EmptyPACSData("Error - No card read");
            InitializeComponent();
            // Work starts on Shown rather than in the constructor, so the window handle exists for
            // the BeginInvoke calls the worker makes.
            Shown += frmFargoHIDCapture_Shown;
            FormClosing += frmFargoHIDCapture_FormClosing;
        }

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(376, 60);
            this.lblStatus.Text = "Present the card to the reader...";
            this.btnCancel.Location = new System.Drawing.Point(313, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.ClientSize = new System.Drawing.Size(400, 115);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFargoHIDCapture";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Card Capture";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        #region form events
        private void frmFargoHIDCapture_Shown(object sender, EventArgs e)
        {
            // Set before the thread starts, so a close that arrives at once is already deferred.
            busy = true;
            // A background thread does not keep the process alive if the application exits during
            // a capture.
            captureThread = new Thread(Capture) { IsBackground = true, Name = "frmFargoHIDCapture" };
            captureThread.Start();
        }

        /// <summary>
        /// While the card is being worked on, closing only asks the work to stop; the window
        /// closes once it has.
        /// </summary>
        private void frmFargoHIDCapture_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (busy)
            {
                cancelled = true;
                e.Cancel = true;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, so during the work this button only requests a cancel.
            Close();
        }

        private void ShowStatus(string text)
        {
            // Called from the worker: BeginInvoke posts the change to the UI thread without
            // waiting, and once the handle is gone the text is dropped.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke((MethodInvoker)delegate { lblStatus.Text = text; });
            }
        }
        #endregion

        #region capture
        private void Capture()
        {
            PACSData result;
            try
            {
                result = CaptureCard();
            }
            catch (Exception ex)
            {
                // Any failure, including a non-numeric timeout setting, ends as an error result
                // instead of escaping the thread.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.ToString(), EventLogEntryType.Information);
                result = EmptyPACSData("Error - " + ex.Message);
            }
            // Both are set before the close is posted, so FormClosing lets it through and the
            // owner reads the final pacsData.
            pacsData = result;
            busy = false;

            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    lblStatus.Text = result.PACSMessage;
                    btnCancel.Text = "Close";
                    // Otherwise the window stays open on the result, and the button now reads
                    // Close.
                    if (CardCaptureModeIsAuto || cancelled)
                    {
                        Close();
                    }
                });
            }
        }

        private PACSData CaptureCard()
        {
            string printerName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false, null);
            // The printer is used only for a Fargo request outside Omnikey mode and with a printer
            // name set; otherwise the card must already be on the reader.
            bool usePrinter = isFargo && !methodIsOmnikey && !string.IsNullOrEmpty(printerName);
            OmnikeyFargoMovement movement = new OmnikeyFargoMovement();

            // The PC/SC context and the card manager are disposed on every way out, after the
            // eject in the inner finally.
            using (SCardWrapper scWrapper = new SCardWrapper(SCardContextScope.System, SCardShareModes.Shared, SCardProtocol.Any))
            using (SmartCardManager cardManager = new SmartCardManager())
            {
                scWrapper.EstablishContext();
                List<string> readers = SmartCardHelpers.GetPCSCReaders(scWrapper);
                if (readers == null || readers.Count == 0)
                {
                    return EmptyPACSData("Error - No card reader found");
                }
                string readerName = ChooseReader(readers);

                try
                {
                    bool connected;
                    if (usePrinter)
                    {
                        SmartCardHelpers.CardStatus status = movement.DockAndUpdateStatus(printerName);
                        ShowStatus(SmartCardHelpers.UpdateCardStatusText(status));
                        // A failed dock ends the capture; the finally below still ejects when
                        // eject is set.
                        if (status != SmartCardHelpers.CardStatus.CardDockedOk)
                        {
                            return EmptyPACSData("Error - " + SmartCardHelpers.UpdateCardStatusText(status));
                        }
                        connected = movement.ConnectReader(readerName, scWrapper);
                    }
                    else
                    {
                        // The reader is connected only once a card is present; a timeout or cancel
                        // leaves connected false.
                        connected = WaitForCard(scWrapper, readerName) && scWrapper.ConnectReader(readerName);
                    }

                    if (!connected)
                    {
                        return EmptyPACSData(cancelled ? "Error - Cancelled" : "Error - No card presented to " + readerName);
                    }
                    ShowStatus(SmartCardHelpers.UpdateCardStatusText(SmartCardHelpers.CardStatus.CardConnected));

                    SCStateInfo state;
                    // A zero timeout with Unaware returns the current state at once, and that
                    // state carries the card's ATR.
                    scWrapper.GetStatusChange(0, readerName, SCStates.Unaware, out state);
                    string atr = HexEncoding.BytesToHexString(state.vbATR);
                    if (isDebug)
                    {
                        PluginHelpers.LogException(DateTime.Now.ToString(), "Card on " + readerName + ", ATR " + atr, EventLogEntryType.Information);
                        ShowStatus("ATR " + atr);
                    }

                    PACSData result = ProcessCard(atr, readerName, scWrapper, cardManager);

                    if (usePrinter)
                    {
                        movement.DisconnectReader(readerName, scWrapper);
                    }
                    else
                    {
                        // Reset makes the reader reset the card on disconnect, while Leave leaves
                        // it as it is.
                        scWrapper.DisconnectReader(isReset ? SCardReaderDisposition.Reset : SCardReaderDisposition.Leave);
                    }
                    return result;
                }
                finally
                {
                    // Runs even after a failed dock or an exception, so with eject set the printer
                    // always sends the card out.
                    if (usePrinter && eject)
                    {
                        movement.EjectAndUpdateStatus(printerName);
                    }
                }
            }
        }

        /// <summary>
        /// The reader named by the setting OmnikeyName when it is attached, else the first that
        /// looks like one, else the first.
        /// </summary>
        private static string ChooseReader(List<string> readers)
        {
            string configured = PluginHelpers.setOrGetSettingElseCreateWithDefaults("OmnikeyName", false, null);
            // The match is exact and case-sensitive, so a name that differs only in case falls
            // through to the search below.
            if (readers.Contains(configured))
            {
                return configured;
            }
            // For example, with readers "Generic USB" and "HID Reader 1" the second is chosen;
            // this search is case-sensitive too.
            return readers.FirstOrDefault(r => r.Contains("OMNIKEY") || r.Contains("HID")) ?? readers[0];
        }

        /// <summary>
        /// Waits for a card for CardCaptureTimeoutInMilliseconds, or until the window is closed.
        /// </summary>
        private bool WaitForCard(SCardWrapper scWrapper, string readerName)
        {
            // A null setting converts to 0, and a non-numeric one throws FormatException, which
            // Capture catches. With 0, the loop still makes one 250 ms poll, because its test
            // comes after the body.
            int timeout = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", false, null));
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            SCStates seen = SCStates.Unaware;
            do
            {
                SCStateInfo state;
                // Waiting in 250 ms slices lets the loop notice a cancel within about a quarter of
                // a second.
                scWrapper.GetStatusChange(250, readerName, seen, out state);
                if ((state.nEventState & SCStates.Present) == SCStates.Present)
                {
                    return true;
                }
                // Passing the last known state makes the next call wait for a change instead of
                // returning at once.
                seen = state.nCurrentState;
            } while (!cancelled && DateTime.Now < end);
            return false;
        }

        private PACSData ProcessCard(string atr, string readerName, SCardWrapper scWrapper, SmartCardManager cardManager)
        {
            // ATRs are compared as whole hex strings, so any card not listed here falls to the UID
            // read below.
            bool isSeos = atr == ATRList.ISO_14443_TYPE_B_ICLASS_SEOS;
            bool isProx = atr == ATRList.HID_Proximity;
            bool isIClass = atr == ATRList.ISO_15693_PICOPASS_2KS || atr == ATRList.ISO_15693_ICLASS_16K_CL || atr == ATRList.ISO_15693_ICLASS_PICOPASS_32KS;

            // The check applies only when exactly one of the two flags is set, and only Prox
            // counts as 125 kHz. With only 125 set, a Seos card fails, since isProx false differs
            // from true. With only 13.56 set, just Prox fails. With both or neither set, every
            // card passes.
            if (cardCaptureModeIs125 != cardCaptureModeIs13_56 && isProx != cardCaptureModeIs125)
            {
                return EmptyPACSData("Error - Not a " + (cardCaptureModeIs125 ? "125 kHz" : "13.56 MHz") + " card (ATR " + atr + ")");
            }

            // Custom data: Seos cards keep it in their data objects, the others in the memory the
            // card writer reaches.
            string message = null;
            // Write wins over read, and read over clear; write mode without data falls on to the
            // read and clear checks.
            if (CardCaptureModeIsWrite && CardDataToWrite != null)
            {
                ShowStatus("Writing the card...");
                message = isSeos ? WriteSeos(cardManager, scWrapper) : cardManager.WriteMifareCustomData(MifareData(CardDataToWrite), false, readerName, atr);
            }
            else if (CardCaptureModeIsRead)
            {
                message = isSeos ? cardManager.ReadSeosCustomData(scWrapper) : cardManager.ReadMifareCustomData(readerName, atr);
            }
            else if (CardCaptureModeIsClear)
            {
                message = isSeos ? cardManager.ClearSeosCustomData(scWrapper) : cardManager.ClearMifareCustomData(readerName, atr);
            }

            PACSData card;
            if (isSeos || isProx || isIClass)
            {
                // An explicit standardWiegand wins; otherwise only the exact setting value "true"
                // turns the split on.
                card = cardManager.getPACS(standardWiegand ?? PluginHelpers.setOrGetSettingElseCreateWithDefaults("OmnikeyStandardWiegand", false, null) == "true", scWrapper);
                if (!isSeos)
                {
                    // Prox and iClass take their type from the ATR rather than from getPACS, and
                    // the portal type is that same enum value cast.
                    card.cardType = isProx ? CardType.Prox : CardType.iClass;
                    card.Portal_Card_Type = (PortalCardTypes)card.cardType;
                }
            }
            else
            {
                card = ReadUid(scWrapper);
            }

            // The custom data outcome replaces the message only when an identity was read, so a
            // read failure keeps its own error text.
            if (message != null && !string.IsNullOrEmpty(card.PACS))
            {
                // Messages starting with "Failed" or "Could not" get the "Error - " prefix that
                // callers search for, so "Failed - ..." from WriteSeos becomes "Error - Failed -
                // ...".
                card.PACSMessage = (message.StartsWith("Failed") || message.StartsWith("Could not") ? "Error - " : "") + message;
            }
            return card;
        }

        /// <summary>
        /// Writes the card data to the Seos data objects as the biometric TLV record.
        /// </summary>
        private string WriteSeos(SmartCardManager cardManager, SCardWrapper scWrapper)
        {
            SagemTemplateTLVData data = CardDataToWrite;
            TLV tlv = new TLV(data.TAG_ID ?? "", data.TAG_NAME ?? "", data.TAG_BIO_DATA1 ?? "", data.TAG_BIO_DATA2 ?? "", data.TAG_CARD_MODE,
                data.TAG_EXPIRY_DATE ?? "", data.TAG_BIO_DURESS ?? "", data.TAG_PIN ?? "", data.TAG_BIOPIN ?? "");
            // When StatusMessages is not empty, nothing is written and its text is returned as a
            // failure.
            if (tlv.StatusMessages != "")
            {
                return "Failed - " + tlv.StatusMessages;
            }
            return cardManager.WriteSeosCustomData(tlv.entireTLV, false, scWrapper);
        }

        /// <summary>
        /// Maps the biometric record to the Mifare layout, with nulls as empty strings and the two
        /// bio fields turned from hex into bytes.
        /// </summary>
        private static TLVData MifareData(SagemTemplateTLVData data)
        {
            return new TLVData
            {
                TAG_ID = data.TAG_ID ?? "",
                NAME = data.TAG_NAME ?? "",
                PIN = data.TAG_PIN ?? "",
                TAG_EXPIRY_DATE = data.TAG_EXPIRY_DATE ?? "",
                CARD_MODE = data.TAG_CARD_MODE,
                CARD_MODE_HEX = data.TAG_CARD_MODE_HEX,
                TAG_BIO_DATA1 = HexEncoding.stringToBytes(data.TAG_BIO_DATA1 ?? ""),
                TAG_BIO_DATA2 = HexEncoding.stringToBytes(data.TAG_BIO_DATA2 ?? "")
            };
        }

        /// <summary>
        /// The card's UID (in reverse byte order when the setting ReverseMifareCsn is "true"), as
        /// a number in PACS and as hex.
        /// </summary>
        private PACSData ReadUid(SCardWrapper scWrapper)
        {
            // The PC/SC GET DATA command for the UID; the last byte, 00, asks for the full length.
            byte[] command = { 0xFF, 0xCA, 0x00, 0x00, 0x00 };
            // Room for 256 data bytes plus the two status bytes.
            byte[] reply = new byte[258];
            int replyLen = reply.Length;
            // Success needs the status 90 00 at the end and at least one UID byte before it.
            if (!scWrapper.SendToReader(command, command.Length, reply, ref replyLen, false) || replyLen < 3 || reply[replyLen - 2] != 0x90 || reply[replyLen - 1] != 0x00)
            {
                return EmptyPACSData("Error - Failed to read the card's UID");
            }

            byte[] uidBytes = reply.Take(replyLen - 2).ToArray();
            bool reverse = PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn", false, null) == "true";
            MifareResultsHelper uid = new MifareResultsHelper(HexEncoding.BytesToHexString(reverse ? Enumerable.Reverse(uidBytes).ToArray() : uidBytes), reverse ? 1 : 0);
            // BigInteger reads bytes least significant first, so the hex from Uuid is reversed,
            // and the added 0x00 keeps the value positive. Uuid "0102" gives 258, and "FF" gives
            // 255 rather than -1.
            string number = new BigInteger(Enumerable.Reverse(HexEncoding.stringToBytes(uid.Uuid)).Concat(new byte[] { 0x00 }).ToArray()).ToString();

            PACSData card = EmptyPACSData("Success");
            card.PACS = number;
            card.rawPacsDataNumberFullParity = number;
            card.rawPacsDataHex = uid.Uuid;
            // A 4-byte UID gives 32 bits.
            card.rawBits = uidBytes.Length * 8;
            card.readType = ReadType.UID;
            card.cardType = CardType.Mifare;
            card.Portal_Card_Type = (PortalCardTypes)card.cardType;
            card.reversedBytes = uid.ReversedBytes;
            return card;
        }

        /// <summary>
        /// Every identity string starts empty, so callers can test PACS with IsNullOrEmpty, as
        /// ProcessCard does.
        /// </summary>
        private static PACSData EmptyPACSData(string message)
        {
            return new PACSData
            {
                CID_FC = "",
                CardNumber = "",
                PACS = "",
                PACSMessage = message,
                rawPacsDataHex = "",
                rawPacsDataNumberFullParity = "",
                DetectedCardType = CardBitLengthCheckEnum.UNKNOWN
            };
        }
        #endregion
    }
}
