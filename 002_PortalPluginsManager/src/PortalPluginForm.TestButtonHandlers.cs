/*
 * Test and diagnostic button handlers for the plugin form. Most of them pause the form's timer,
 * run one blocking enrollment, capture, print or card operation, write the outcome to a text box,
 * and then restart the timer. Fingerprint tests call static enroll helpers and treat a null or
 * empty reply as failure. Card tests open a modal capture dialog set up by mode flags, then read
 * the outcome from its pacsData after ShowDialog returns; a non-empty PACS value means success.
 * The LAN reader is reset or queried by an asynchronous form POST whose reply is handled later in
 * a completion handler. The serial reader test polls a shared port object until a reply ending in
 * a carriage return arrives or the configured timeout runs out.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Morpho.MorphoAcquisition;
using static PortalPluginsManager.Utils.PluginHelpers;
using PortalPluginsManager.Models;
using System.Net;
using System.Timers;
using System.Drawing;
using PortalPluginsManager.biometrics.morpho;
using PortalPluginsManager.Utils;
using System.Numerics;
using PortalPluginsManager.language;
using System.IO.Ports;
using PortalPluginsManager.HID;
using System.Threading;
using System.Reflection;
using PortalPluginsManager.winscard;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form
    {
        /// <summary>
        /// Runs the default-device enrollment with fixed arguments and shows the returned template.
        /// A null or empty reply is the only failure signal. The timer may be null, so it is
        /// stopped and started with ?. around the blocking call.
        /// </summary>
        private void TestSagemButton_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            string response = PluginHelpers.enrollMorpho(TemplateFormat.MORPHO_NO_PK_FFD.ToString(), false, 50, "V10", false, false, false, 0, BiometricFingerPosition.UNKNOWN_FINGER, BioEnrollDevice.DEFAULT);
            if (!string.IsNullOrEmpty(response))
            {
                DevicesTextBoxChange("Sagem Test Device Successful." + Environment.NewLine + "Template Data: " + response);
            }
            else
            {
                DevicesTextBoxChange("Sagem Test Device Failed!");
            }
            timer?.Start();
        }

        /// <summary>
        /// Same flow as the default test, but with true and 170 in place of false and 0, a left
        /// thumb position and the single-device choice, so this button exercises that other
        /// configuration.
        /// </summary>
        private void btnTestSagemCFV170_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            string response = PluginHelpers.enrollMorpho(TemplateFormat.MORPHO_NO_PK_FFD.ToString(), false, 50, "V10", false, false, true, 170, BiometricFingerPosition.LEFT_THUMB, BioEnrollDevice.SINGLE);
            if (!string.IsNullOrEmpty(response))
            {
                DevicesTextBoxChange("Sagem Test Device Successful." + Environment.NewLine + "Template Data: " + response);
            }
            else
            {
                DevicesTextBoxChange("Sagem Test Device Failed!");
            }
            timer?.Start();
        }

        private void TestNitgenButton_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            string response = "";
            // The command path comes from the portal path helper, and the security level and the
            // three quality values are form members. Unlike the other tests, the success text
            // leaves out the returned template.
            response = PluginHelpers.enrollNitgen(PluginHelpers.GetPortalPath(StringConstants.COMMAND_NITGEN), NitgenSecurityLevel, NitgenEnrollQuality, NitgenVerifyQuality, NitgenIdentifyQuality);
            if (!string.IsNullOrEmpty(response))
            {
                DevicesTextBoxChange("Nitgen Test Device Successful.");
            }
            else
            {
                DevicesTextBoxChange("Nitgen Test Device Failed!");
            }
            timer?.Start();
        }

        private void TestSupremaButton_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            // Fixed arguments 2001 and right index are passed as they stand; on success the whole
            // reply is shown.
            string response = PluginHelpers.enrollSuprema(2001, BiometricFingerPosition.RIGHT_INDEX);
            if (!string.IsNullOrEmpty(response))
            {
                DevicesTextBoxChange("Suprema Test Device Successful." + Environment.NewLine + "Template Data: " + response);
            }
            else
            {
                DevicesTextBoxChange("Suprema Test Device Failed!");
            }
            timer?.Start();
        }

        private void btnPrinterDebugOnly_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            // The result box is cleared first, then replaced with whatever printTest returns, so
            // error text from the print test appears in the same place as a result.
            txtCardScanResultChange("");
            var printResult = printTest("1", "0", "0");
            txtCardScanResultChange(printResult);
            timer?.Start();
        }

        private void btnOmnikeyDebug_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                // Opens the capture dialog in debug mode with only the 125 flag set. ShowDialog
                // blocks until the dialog closes; only after that does pacsData hold the outcome.
                using (frmFargoHIDCapture form = new frmFargoHIDCapture(
                     methodIsOmnikey: true,
                     isDebug: true,
                     cardCaptureModeIs13_56: false,
                     cardCaptureModeIs125: true,
                     CardCaptureModeIsWrite: false,
                     CardCaptureModeIsRead: false,
                     CardCaptureModeIsClear: false,
                     CardCaptureModeIsAuto: false, isReset: false
                     ))
                {
                    form.ShowDialog();

                    // A non-empty PACS is the sign that a card was read. All decoded fields then
                    // go to the scan result box, while exceptions go to the messages box.
                    if (!string.IsNullOrEmpty(form.pacsData.PACS))
                    {
                        txtCardScanResultChange(
                                        "PACS/CSN/UID (if successful): " + form.pacsData.PACS + Environment.NewLine +
                                        "Site/Facility Code: " + form.pacsData.CID_FC + Environment.NewLine +
                                        "Card Number: " + form.pacsData.CardNumber + Environment.NewLine +
                                        "HID Card Type: " + form.pacsData.DetectedCardType + Environment.NewLine +
                                        "Raw PACS Hex: " + form.pacsData.rawPacsDataHex + Environment.NewLine +
                                        "Raw Bits: " + form.pacsData.rawBits + Environment.NewLine +
                                        "Code Full Parity: " + form.pacsData.rawPacsDataNumberFullParity + Environment.NewLine +
                                        "Message: '" + form.pacsData.PACSMessage + "'" + Environment.NewLine +
                                        "System Card Type: " + form.pacsData.Portal_Card_Type
                                    );
                    }
                    else
                    {
                        txtCardScanResultChange("No Tagcode read");
                    }
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
            }
            timer?.Start();
        }

        private void btnEjectCard_Click(object sender, EventArgs e)
        {
            // A new movement object is created on each click. The printer name is read from
            // settings, and the helper creates the setting with defaults if it is absent.
            OmnikeyFargoMovement omnikeyfargoMove = new OmnikeyFargoMovement();
            omnikeyfargoMove.EjectAndUpdateStatus(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false, null));
        }

        private void btnTestOmnikey_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                // Same dialog, but in automatic 13.56 mode without debug; here both the fields and
                // the failure text go to the messages box, not the scan result box.
                using (frmFargoHIDCapture form = new frmFargoHIDCapture(
                        methodIsOmnikey: false,
                        isDebug: false,
                        cardCaptureModeIs13_56: true,
                        cardCaptureModeIs125: false,
                        CardCaptureModeIsWrite: false,
                        CardCaptureModeIsRead: false,
                        CardCaptureModeIsClear: false,
                        CardCaptureModeIsAuto: true, isReset: false
                    ))
                {
                    form.ShowDialog();

                    if (!string.IsNullOrEmpty(form.pacsData.PACS))
                    {
                        txtOmnikeyMessagesChange(
                                        "PACS/CSN/UID (if successful): " + form.pacsData.PACS + Environment.NewLine +
                                        "Site/Facility Code: " + form.pacsData.CID_FC + Environment.NewLine +
                                        "Card Number: " + form.pacsData.CardNumber + Environment.NewLine +
                                        "HID Card Type: " + form.pacsData.DetectedCardType + Environment.NewLine +
                                        "Raw PACS Hex: " + form.pacsData.rawPacsDataHex + Environment.NewLine +
                                        "Raw Bits: " + form.pacsData.rawBits + Environment.NewLine +
                                        "Code Full Parity: " + form.pacsData.rawPacsDataNumberFullParity + Environment.NewLine +
                                        "Message: '" + form.pacsData.PACSMessage + "'" + Environment.NewLine +
                                        "System Card Type: " + form.pacsData.Portal_Card_Type
                                    );
                    }
                    else
                    {
                        txtOmnikeyMessagesChange("Tag not read!");
                    }
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
            }
            timer?.Start();
        }

        private void btnWriteToCard_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                // Blank combo text selects the PKS member of both enums. Otherwise the same name
                // must exist in both enums, with matching case, or Enum.Parse throws
                // ArgumentException; the catch below shows that as a message and no dialog opens.
                TLV_TAG_CARD_MODE enumVal = cbDataType.Text.Trim() == "" ? TLV_TAG_CARD_MODE.TAG_CARD_MODE_PKS : (TLV_TAG_CARD_MODE)Enum.Parse(typeof(TLV_TAG_CARD_MODE), cbDataType.Text.Trim());
                TLV_TAG_CARD_MODE_HEX enumHexVal = cbDataType.Text.Trim() == "" ? TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PKS : (TLV_TAG_CARD_MODE_HEX)Enum.Parse(typeof(TLV_TAG_CARD_MODE_HEX), cbDataType.Text.Trim());
                // Blank text boxes fall back to fixed defaults, and the two bio data fields and
                // the expiry are fixed strings. The PIN box feeds two fields: TAG_BIOPIN stays
                // empty when the box is blank, while TAG_PIN gets a fixed default.
                SagemTemplateTLVData templateData = new SagemTemplateTLVData
                {
                    TAG_ID = txtDataTagID.Text.Trim() == "" ? "4083073642" : txtDataTagID.Text.Trim(),
                    TAG_NAME = txtDataName.Text.Trim() == "" ? "Bob Hope" : txtDataName.Text.Trim(),
                    TAG_BIO_DATA1 = "024D002D5AFF8080964597407AAC72BE66BB6AA745AF5FA96F9BC960619B5793D36A628ACE844E80405C4679507852555F717D867E90BC8BC070C384D1996740B375C49F7838794F8F77A16DA678AF87B069B1B097A4A859974A84A3A95578BB7EB9B4505CA572A1378073973689778D79983D674877C39B3460515DA77DC6A4574AA171A692614A6F3C82998C92A9979B84A6C2A7B3B1C5819D8BAD81A88C4A8CA26C6FCF69B20110039C72EE7F9E11218250F1",
                    TAG_BIO_DATA2 = "023800755FFF808075887F799DA48AB2A55571AB759889BBA177A87EA98469B38AC0599EB88A51AA488BCEA256824F6EBDA76B56B8B275857C44837FB0A9A6A47F9DA79BAE50AD7BB299B388B583BE8BC26DBB92C261C9595AAAC680CF753192528C4F7C42715B5B5E63B4BA6879ADAFA4AC70807B8187464848657FBBCF3934868CECBBB7A98A",
                    TAG_EXPIRY_DATE = "000000000000000000000000",
                    TAG_BIO_DURESS = "",
                    TAG_BIOPIN = txtDataPin.Text.Trim() == "" ? "" : txtDataPin.Text.Trim(),
                    TAG_PIN = txtDataPin.Text.Trim() == "" ? "1234" : txtDataPin.Text.Trim(),
                    TAG_CARD_MODE = enumVal,
                    TAG_CARD_MODE_HEX = enumHexVal
                };
                using (frmFargoHIDCapture form = new frmFargoHIDCapture(
                        methodIsOmnikey: false,
                        isDebug: false,
                        cardCaptureModeIs13_56: true,
                        cardCaptureModeIs125: false,
                        CardCaptureModeIsWrite: true,
                        CardCaptureModeIsRead: false,
                        CardCaptureModeIsClear: false,
                        CardCaptureModeIsAuto: true, isReset: false
                    ))
                {
                    form.CardDataToWrite = templateData; // pass the object to the new form before ShowDialog()
                    form.ShowDialog();

                    // The dialog reports a write as successful through a non-empty PACS; the
                    // detailed outcome is in PACSMessage.
                    if (!string.IsNullOrEmpty(form.pacsData.PACS))
                    {
                        txtOmnikeyMessagesChange("Write Data Status: " + Environment.NewLine + form.pacsData.PACSMessage);
                    }
                    else
                    {
                        txtOmnikeyMessagesChange("Error Writing Card Data!");
                    }
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
            }
            timer?.Start();
        }

        private void btnReadCardData_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                // The reset POST is only started here and returns at once. Its result is shown
                // later by the completion handler, so this read dialog can open before the reset
                // has finished.
                ResetOmnikey();
                using (frmFargoHIDCapture form = new frmFargoHIDCapture(
                        methodIsOmnikey: false,
                        isDebug: false,
                        cardCaptureModeIs13_56: true,
                        cardCaptureModeIs125: false,
                        CardCaptureModeIsWrite: false,
                        CardCaptureModeIsRead: true,
                        CardCaptureModeIsClear: false,
                        CardCaptureModeIsAuto: true, isReset: false
                    ))
                {
                    // Read mode: the outcome text comes back in PACSMessage and is shown only when
                    // PACS is non-empty.
                    form.ShowDialog();

                    if (!string.IsNullOrEmpty(form.pacsData.PACS))
                    {
                        txtOmnikeyMessagesChange("Read Data Message: " + Environment.NewLine + form.pacsData.PACSMessage);
                    }
                    else
                    {
                        txtOmnikeyMessagesChange("Error Reading Card Data!");
                    }
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
            }
            timer?.Start();
        }

        private void btnClearDataFromCard_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                using (frmFargoHIDCapture form = new frmFargoHIDCapture(
                        methodIsOmnikey: false,
                        isDebug: false,
                        cardCaptureModeIs13_56: true,
                        cardCaptureModeIs125: false,
                        CardCaptureModeIsWrite: false,
                        CardCaptureModeIsRead: false,
                        CardCaptureModeIsClear: true,
                        CardCaptureModeIsAuto: true, isReset: false
                    ))
                {
                    // Clear mode follows the same pattern as read and write: a blocking dialog,
                    // then PACS as the success test and PACSMessage as the text shown.
                    form.ShowDialog();

                    if (!string.IsNullOrEmpty(form.pacsData.PACS))
                    {
                        txtOmnikeyMessagesChange("Clear Data Message: " + Environment.NewLine + form.pacsData.PACSMessage);
                    }
                    else
                    {
                        txtOmnikeyMessagesChange("Error Clearing Card Data!");
                    }
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
            }
            timer?.Start();
        }

        private void btnOmnikeyReset_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            try
            {
                // Starts the asynchronous LAN reset first; the smart-card connect below runs
                // without waiting for it.
                ResetOmnikey();
                // The wrapper is created only when the field is empty, with system scope, shared
                // mode and any protocol; EstablishContext is then called on it.
                if (scWrapper == null)
                {
                    scWrapper = new SCardWrapper(SCardContextScope.System, SCardShareModes.Shared, SCardProtocol.Any);
                }
                scWrapper.EstablishContext();
                // Uses the form's movement field and reader name. When the connect returns false
                // nothing is reported, and the wrapper is still disposed below.
                bool connectionStatus = omnikeyfargoMove.ConnectReader(OmnikeyName, scWrapper);
                if (connectionStatus)
                {
                    scWrapper.DisconnectReader();
                    txtOmnikeyMessagesChange("disconnected card");
                }
            }
            catch (Exception ex)
            {
                txtOmnikeyMessagesChange(ex.Message);
                // On the error path the wrapper is disposed here and the field nulled, so the ?.
                // call after the try does nothing.
                scWrapper?.Dispose();
                scWrapper = null;
            }
            // Every click ends with no wrapper held, so the next click builds a new one and
            // establishes a fresh context.
            scWrapper?.Dispose();
            scWrapper = null;
            timer?.Start();
        }

        /// <summary>
        /// Posts a fixed hex command as form-encoded text to the reader address taken from
        /// settings. UploadStringAsync returns at once, and wc_UploadStringCompleted reports the
        /// reply when the request ends.
        /// </summary>
        private void ResetOmnikey()
        {
            Uri uri = new Uri(PluginHelpers.setOrGetSettingElseCreateWithDefaults("OmnikeyLanReaderAddress"));
            using (WebClient wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // The handler is attached to a new client on each call, so it fires once for each
                // reset started.
                wc.UploadStringCompleted += wc_UploadStringCompleted;
                wc.UploadStringAsync(uri, "POST", "FF6800010108");
            }
        }

        /// <summary>
        /// Same POST mechanism as the reset, with a different fixed command; the reply goes to the
        /// ATR completion handler.
        /// </summary>
        private void getOmnikeyATR()
        {
            Uri uri = new Uri(PluginHelpers.setOrGetSettingElseCreateWithDefaults("OmnikeyLanReaderAddress"));
            using (WebClient wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                wc.UploadStringCompleted += wc_ATRUploadStringCompleted;
                wc.UploadStringAsync(uri, "POST", "FF680D0000");
            }
        }

        /// <summary>
        /// Returns before any reply arrives and does not pause the timer; the result shows up later
        /// in the messages box.
        /// </summary>
        private void btnTestATR_Click(object sender, EventArgs e)
        {
            getOmnikeyATR();
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the request failed or was cancelled, which sends
                // control to the catch and its "did not respond" text.
                string resultString = e.Result;
                // Only the exact text "9000" counts as success; any other reply, including an
                // empty one, is reported as failed.
                if (resultString == "9000")
                {
                    txtOmnikeyMessagesChange("Omnikey Successfully Reset.");
                }
                else
                {
                    txtOmnikeyMessagesChange("Omnikey Reset Failed.");
                }
            }
            catch (Exception)
            {
                txtOmnikeyMessagesChange("Omnikey Reset Failed. Omnikey did not respond after the reset command.");
            }
        }

        /// <summary>
        /// Shows the reader's reply to the ATR command as it came: the card's ATR with the status
        /// word, or the status word alone.
        /// </summary>
        void wc_ATRUploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                // If the request failed, e.Result throws and the catch shows the failure text.
                txtOmnikeyMessagesChange("Omnikey ATR: " + e.Result);
            }
            catch (Exception)
            {
                txtOmnikeyMessagesChange("Omnikey ATR Failed. Omnikey did not respond to the ATR command.");
            }
        }

        //METHODS FOR THE MDE
        private void btnMDETestImprox_Click(object sender, EventArgs e)
        {
            timer?.Stop();

            //clear results
            DevicesTextBoxChange("");

            try
            {
                // The timeout setting is parsed with Convert.ToInt32. Non-numeric text throws
                // FormatException, which the catch logs before it closes the port.
                int ReadCardTimeout = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("CardCaptureTimeoutInMilliseconds", false, null));

                // When no port matches or the open fails, the block is skipped and nothing is
                // written to the cleared box.
                if (openPort())
                {
                    bool success = false;

                    comm.flushBuffers();

                    //send asic protocol read command
                    string crc = ImproxCommandsAndResponses.getCRC(ImproxCommandsAndResponses.CMD_HEADER + "0002" + ImproxCommandsAndResponses.CMD_REQUEST_TAG_ID);
                    // The CRC is computed over the header, the length field "0002" and the
                    // command, then appended ahead of CR LF. The same concatenation must be used
                    // in both places, or the CRC won't match the sent frame.
                    comm.WriteData(ImproxCommandsAndResponses.CMD_HEADER + "0002" + ImproxCommandsAndResponses.CMD_REQUEST_TAG_ID + crc + "\r\n");

                    string tag_type = string.Empty, tag_number = string.Empty;

                    // A reply counts as complete only once the stream is non-empty and ends with
                    // "\r". With a 5000 ms timeout the loop checks after 0, 500, …, 4500 ms, which
                    // is ten checks, and then stops when the counter reaches 0.
                    do
                    {
                        //parse response to subtags, example: FDC0008502B700000000110000000000F641
                        if (comm.DataStream.ToString().Length > 0 && comm.DataStream.ToString().EndsWith("\r"))
                        {
                            //set found
                            ReadCardTimeout = 0;
                            // Setting success ends the loop after this pass even when the tag type
                            // turns out empty, so an empty-tag reply is reported once and never
                            // retried, and "Read Failed." is not shown.
                            success = true;

                            // The tag type is the two hex characters at offset 16. In the sample
                            // reply above they are "00": leading zeros are trimmed, so "00"
                            // becomes empty and is treated as no tag.
                            tag_type = comm.DataStream.ToString().Substring(16, 2).TrimStart(new char[] { '0' });
                            if (tag_type.Length > 0)
                            {
                                // The hex digits are parsed as a number and cast to the card type
                                // enum; "1A" gives 26. A value with no named member still casts,
                                // and ToString then shows the number.
                                int intTagType = int.Parse(tag_type, System.Globalization.NumberStyles.HexNumber);

                                PortalCardTypes cardType = (PortalCardTypes)intTagType;
                                // Item1 is the start offset and Item2 the length of the tag number
                                // within the reply. If the reply is shorter, Substring throws and
                                // the catch path logs the error, gives the fail beep and closes
                                // the port.
                                var tagIndexInformation = ImproxCommandsAndResponses.getTagcodeIndexLength(cardType);
                                tag_number = comm.DataStream.ToString().Substring(tagIndexInformation.Item1, tagIndexInformation.Item2);

                                //need to add an extra 0 to match portal
                                if (HexEncoding.IsOdd(tag_number.Length)) { tag_number = "0" + tag_number; }

                                //little endian must be swapped
                                byte[] bytes = HexEncoding.stringToBytes(tag_number);
                                // BigInteger reads its bytes least significant first, so the
                                // big-endian bytes parsed from the hex are reversed before the
                                // conversion.
                                if (BitConverter.IsLittleEndian) Array.Reverse(bytes);

                                //convert new portal display
                                BigInteger number = new BigInteger(bytes.Concat(new byte[] { 0 }).ToArray());

                                // Example: "ABC" is padded to "0ABC", giving bytes 0A BC, reversed
                                // to BC 0A, then a 00 byte is appended, which yields 2748. The
                                // extra zero byte keeps a high top bit from making the value
                                // negative.
                                DevicesTextBoxChange("Tag Test Device Successful: " + Environment.NewLine + "Tag Type - " + tag_type + ", " + cardType.ToString() + Environment.NewLine + "Tag Number - " + tag_number + ", " + number);
                                
                                //FOR FARGO CARDS - LONG BEEP
                                comm.WriteData("@" + ImproxCommandsAndResponses.MDE_RS_LONG_BEEP_GREEN_LED_OK + "\r\n");
                            }
                            else
                            {
                                DevicesTextBoxChange("No Tag Response - " + comm.DataStream.ToString());
                            }
                        }
                        // The counter drops by 500 on every pass, including the pass that found a
                        // reply, so the timeout is measured in sleep steps rather than by a clock.
                        ReadCardTimeout -= 500;
                        Thread.Sleep(500);
                    } while (!success && ReadCardTimeout > 0);

                    // The port is closed after the loop, whether the read succeeded or not, and by
                    // the catch path.
                    comm.ClosePort();

                    // Reached after a full timeout with no complete reply.
                    if (!success)
                    {
                        DevicesTextBoxChange("Read Failed.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Information level with a fixed event id. The fail beep is
                // sent only while the port is still open, and the port is then closed.
                LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 2635, "btnMDETestImprox_Click");
                //FOR FARGO CARDS - LONG BEEP, while the port is open; then it is closed
                if (comm.IsOpen)
                    comm.WriteData("@" + ImproxCommandsAndResponses.MDE_RS_LONG_BEEP_RED_LED_FAIL + "\r\n");
                comm.ClosePort();
            }
            timer?.Start();
        }


        /// <summary>
        /// Lists every COM port and keeps the port whose description contains any of the names in
        /// the setting; when several match, the last one found wins. The setting is read again for
        /// each port. The matched port is opened at 38400 baud, 8 data bits, no parity and one stop
        /// bit, and OpenPort's result is returned.
        /// </summary>
        private bool openPort()
        {
            String port = null;


            foreach (COMPortInfo PortInfo in COMPortInfo.GetCOMPortsInfo())
            {
                var nameMatches = PluginHelpers.ContainsAny(PortInfo.Description, PluginHelpers.setOrGetSettingElseCreateWithDefaults("MDE_Comm_Devices_Names", false, null));

                if (nameMatches) { Console.WriteLine("port: " + PortInfo.Name); port = PortInfo.Name; }
            }

            if (port != null)
            {
                Console.WriteLine("port found");
                comm.PortName = port;
                comm.Parity = "None";
                comm.StopBits = "One";
                comm.DataBits = "8";
                comm.BaudRate = "38400";
                return comm.OpenPort();
            }
            else { return false; }
        }

        private void BtnExtensionValidate_Click(object sender, EventArgs e)
        {
            timer?.Stop();

            //clear results
            ExtensionTextBoxChange("");

            try
            {
                string plugin_Extension_Custom_Enroll_Data = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Custom_Enroll_Data", false, null);
                // Builds a single-quoted, JSON-like request of type validatePlugin, with the
                // setting value inserted as it is between quotes, and shows the extension's reply.
                // On an exception only a log entry is made, so the cleared box stays empty.
                string msg = PluginHelpers.loadExtensionAndExecute("{'type':'validatePlugin', 'validatePlugin':'true', 'data':'" + plugin_Extension_Custom_Enroll_Data + "'}");
                ExtensionTextBoxChange(msg);
            }
            catch (Exception ex)
            {
                LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 2690, "BtnExtensionValidate_Click");
            }

            timer?.Start();
        }

        private void BtnExtensionEnroll_Click(object sender, EventArgs e)
        {
            timer?.Stop();

            //clear results
            ExtensionTextBoxChange("");

            try
            {
                string plugin_Extension_Custom_Enroll_Data = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Custom_Enroll_Data", false, null);
                // Same request shape as validation, but of type enroll, and handled the same way
                // on failure.
                string msg = PluginHelpers.loadExtensionAndExecute("{'type':'enroll', 'enroll':'true', 'data':'" + plugin_Extension_Custom_Enroll_Data + "'}");
                ExtensionTextBoxChange(msg);
            }
            catch (Exception ex)
            {
                LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information, 2713, "BtnExtensionEnroll_Click");
            }

            timer?.Start();
        }

        private void BtnTakePhoto_Click(object sender, EventArgs e)
        {
            // The timer is not paused here. Success needs a reply longer than 20 characters with
            // no "Error -" in it; otherwise the reply is shown with the "data=0:statusMsg=Error"
            // text removed.
            var result = PluginHelpers.captureImage();
            if (result.Length > 20 && !result.Contains("Error -"))
            {
                DevicesTextBoxChange("Image capture successful");
            }
            else
            {
                DevicesTextBoxChange("Image capture failed: " + Environment.NewLine +  Environment.NewLine + result.Replace("data=0:statusMsg=Error", ""));
            }
        }

        private void BtnTestMorphoWave_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            // Passes the format as the literal "PKCOMPV2" rather than through the TemplateFormat
            // enum; the other arguments follow the single-device test pattern.
            string response = PluginHelpers.enrollMorphoWave("PKCOMPV2", false, 50, "V10", false, false, false, 0, BiometricFingerPosition.LEFT_THUMB, BioEnrollDevice.SINGLE);
            if (!string.IsNullOrEmpty(response))
            {
                DevicesTextBoxChange("Morpho wave Test Device Successful." + Environment.NewLine + "Template Data: " + response);
            }
            else
            {
                DevicesTextBoxChange("Morpho wave Test Device Failed!");
            }
            timer?.Start();
        }

        private void btnTestAllavan_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            string response = PluginHelpers.enrollAllavan(6, BiometricFingerPosition.RIGHT_INDEX, BioEnrollDevice.SINGLE);
            if (!string.IsNullOrEmpty(response))
            {
                // Only the first 100 characters are shown, and "..." is appended even when the
                // reply was shorter than that.
                string responseMsg = response.Length > 100 ? response.Substring(0, 100) : response;
                DevicesTextBoxChange("Allavan Test Device Successful." + Environment.NewLine + "Template Data: " + responseMsg + "...");
            }
            else
            {
                DevicesTextBoxChange("Allavan Test Device Failed!");
            }
            timer?.Start();
        }

        private void btnTestControlID_Click(object sender, EventArgs e)
        {
            timer?.Stop();
            // Enrolls under the fixed label "TEST_FINGER" and truncates the reply to 100
            // characters in the same way as the test above.
            string response = PluginHelpers.enrollControlID("TEST_FINGER");
            if (!string.IsNullOrEmpty(response))
            {
                string responseMsg = response.Length > 100 ? response.Substring(0, 100) : response;
                DevicesTextBoxChange("ControlID Test Device Successful." + Environment.NewLine + "Template Data: " + responseMsg + "...");
            }
            else
            {
                DevicesTextBoxChange("ControlID Test Device Failed!");
            }
            timer?.Start();
        }

        /// <summary>
        /// Returns false, with a log entry, when the handle is null, not initialized, or reports
        /// zero sensors; otherwise it returns true, whether or not populate is set. With populate,
        /// each sensor is added as "type SN serial(id)", the first entry is selected and the
        /// selected sensor id is reset to 0. All entries are logged at Information level through
        /// LogException.
        /// </summary>
        private bool PopulateAllavanSensorComboBox(bool populate)
        {
            if (m_vcomBiometrics == null)
            {
                LogException(Translations.PluginManager, "m_vcomBiometrics handle is null", EventLogEntryType.Information, 2809, "PopulateAllavanSensorComboBox");
                return false;
            }

            if (!m_vcomBiometrics.IsInitialized())
            {
                LogException(Translations.PluginManager, "m_vcomBiometrics handle is not initialized yet", EventLogEntryType.Information, 2815, "PopulateAllavanSensorComboBox");
                return false;
            }
            else
            {
                LogException(Translations.PluginManager, "m_vcomBiometrics handle is initialized", EventLogEntryType.Information, 2820, "PopulateAllavanSensorComboBox");
            }

            if (m_vcomBiometrics.GetNumOfSensors() == 0)
            {
                LogException(Translations.PluginManager, "No Allavan devices found plugged in", EventLogEntryType.Information, 2823, "PopulateAllavanSensorComboBox");
                return false;
            }
            else
            {
                LogException(Translations.PluginManager, "Found a Allavan device", EventLogEntryType.Information, 2828, "PopulateAllavanSensorComboBox");
            }

            if (populate)
            {
                LogException(Translations.PluginManager, "Populating Allavan device list", EventLogEntryType.Information, 2831, "PopulateAllavanSensorComboBox");

                ArrayList sensorsArray = m_vcomBiometrics.GetSensors();
                foreach (VCOMBiometrics.Sensor sensor in sensorsArray)
                {
                    LogException(Translations.PluginManager, "Add '" + sensor.m_V100InterfaceConfigType.Device_Serial_Number.ToString() + "' too list", EventLogEntryType.Information, 2835, "PopulateAllavanSensorComboBox");
                    cboAllavanDevicesAdd(sensor.GetSensorTypeString() + " SN " + sensor.m_V100InterfaceConfigType.Device_Serial_Number.ToString() + "(" + ((int)sensor.m_nSensorID).ToString() + ")");
                }

                cboAllavanDevices.SelectedIndex = 0;
                m_nSelectedSensorID = 0;
            }

            LogException(Translations.PluginManager, "Populating Allavan device list complete", EventLogEntryType.Information, 2844, "PopulateAllavanSensorComboBox");

            return true;
        }

        private void PortalPluginForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The version shown is that of the assembly holding this form.
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            MessageBox.Show(string.Format("App Version: {0}", version), "About", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // Setting Cancel stops WinForms from entering its usual help mode after the about box
            // is closed.
            e.Cancel = true;
        }

        /// <summary>
        /// Designer disposal: components are disposed only when disposing is true, that is, through
        /// Dispose() rather than a finalizer, and the base class is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
