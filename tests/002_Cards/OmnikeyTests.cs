/*
 * Drives the status window's Omnikey buttons in this process and calls the card parsers directly.
 * Each test gets a fresh devices folder, which PORTAL_DEVICES points the program's reader code at,
 * and a LAN reader process on a port of its own. Settings are written before the form is built.
 * Tests place a card by writing ATR and PACS or UID lines to the folder's card file, then run a
 * handler through Click on the UI thread and read the text box it reports in. Answers that arrive
 * after the handler returns are awaited with Later.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PortalPlugins.Tests.Support;
using PortalPluginsManager;
using PortalPluginsManager.HID;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.Cards
{
    /// <summary>
    /// The status window's Omnikey and encoder buttons and the card parsers, in process: the
    /// omnikey plugin installed beside the program, the reader stand-in reading this test's
    /// devices folder, the LAN reader endpoint stand-in on a free port.
    /// </summary>
    [Collection("In-process program")]
    public class OmnikeyTests : IDisposable
    {
        /// <summary>
        /// The reader name given to the form through the OmnikeyName setting, and the one GetPacs
        /// connects to.
        /// </summary>
        public const string Reader = "OMNIKEY Card Reader 0";
        /// <summary>
        /// The ATR written to the card file decides which card type the reader reports: Seos,
        /// Mifare or the 125 kHz prox card.
        /// </summary>
        public const string SeosAtr = "3B80800101";
        public const string MifareAtr = "3B8F8001804F0CA000000306030001000000006A";
        public const string ProxAtr = "3B8F8001804F0CA0000003064000000000000028";
        // The two PACS examples: 26 bits FC 123 / CN 4567, and 37 bits (03 06 03 2AAC412580).
        public const string Pacs26 = "10111101100010001110101110";
        /// <summary>
        /// The 26-bit string splits into a leading parity bit, 8 bits of facility code (01111011 =
        /// 123), 16 bits of card number (0001000111010111 = 4567) and a trailing parity bit.
        /// </summary>
        public const string Pacs37 = "0010101010101100010000010010010110000";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own folder under the
        /// temp path.
        /// </summary>
        private readonly string devices = Path.Combine(Path.GetTempPath(), "portal-cards-" + Guid.NewGuid().ToString("N"));
        private readonly Process lanReader;
        private readonly PortalPluginForm form;

        public OmnikeyTests()
        {
            Directory.CreateDirectory(Path.Combine(devices, "omnikey"));
            // The variable is process-wide, so Dispose clears it again.
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", devices);
            // Gives the in-process program an omnikey plugin folder beside its assembly.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "omnikey"));

            // Port 0 lets the operating system choose a free port. Standard output is redirected
            // because the process's first line is the address read below.
            lanReader = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "lanreader") + "\" --port 0 --devices \"" + devices + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine blocks until the LAN reader has printed its address, so the address is
            // known before the form is built.
            Set("OmnikeyLanReaderAddress", lanReader.StandardOutput.ReadLine());
            Set("CardCaptureTimeoutInMilliseconds", "1500");
            Set("OmnikeyName", Reader);
            Set("OmnikeyStandardWiegand", "true");
            Set("ReverseMifareCsn", "false");
            Set("PrinterName", "");
            Set("OMNIKEY_MIFARE_TLV_LEGACY_MODE", "true");
            // The form is built on the UI thread, and reading Handle makes it create its window
            // handle there before any handler runs.
            form = Do(() => new PortalPluginForm());
            Do(() => form.Handle);
        }

        /// <summary>
        /// Undoes the constructor: the form is disposed on the UI thread, the variable is cleared,
        /// the LAN reader is killed and the devices folder is deleted along with its card file.
        /// </summary>
        public void Dispose()
        {
            Do(form.Dispose);
            Environment.SetEnvironmentVariable("PORTAL_DEVICES", null);
            lanReader.Kill();
            Directory.Delete(devices, true);
        }

        [Fact]
        public void WriteCardDataOverWebSocketThenReadCardDataGivesItBack()
        {
            // OMNIKEY_WRITE_BUFFER=74 sets the size each written data object takes, which is
            // checked below.
            using (var run = new ProgramRun("omnikey", "CardCaptureTimeoutInMilliseconds=3000", "OMNIKEY_WRITE_BUFFER=74"))
            {
                // The record is written by the separate program but read back through this
                // process's button, so this process must point at the same devices folder and card
                // file.
                Environment.SetEnvironmentVariable("PORTAL_DEVICES", run.Devices);
                Directory.CreateDirectory(Path.Combine(run.Devices, "omnikey"));
                File.WriteAllLines(Path.Combine(run.Devices, "omnikey", "card"), new[] { "ATR=" + SeosAtr, "PACS=" + Pacs26 });

                // A holder name with a comma and a space, as a person writes it.
                string reply = run.Ask("{\"enrollType\":\"omnikey\",\"writeCardData\":\"true\",\"tagCode\":\"4083073642\",\"tagholderName\":\"Example, Ann\"," +
                    "\"tagPin\":\"4321\",\"template1\":\"0102030405060708090A0B0C0D0E0F10\",\"template2\":\"1112131415161718191A1B1C1D1E1F20\"," +
                    "\"expiryDate\":\"07EE0006000F000000000000\",\"tagCardMode\":\"TAG_CARD_MODE_PIN_THEN_PK\"}");
                Assert.Contains("data=8065495:formatType=14:statusMsg=Success - Seos data written OK:facilityCode=123:cardNumber=4567", reply);
                // Each data object takes the 74 bytes the setting asks for.
                Assert.Equal("C0=".Length + 2 * 74, File.ReadAllLines(Path.Combine(run.Devices, "omnikey", "card")).Single(l => l.StartsWith("C0=")).Length);

                // The record is longer than one data object: it runs on from C0 into C1.
                string data = Click("btnReadCardData_Click", "txtOmnikeyMessages").Replace(Environment.NewLine + "Data Object (C1) (Hex): ", "");
                // The expiry date is its 12 bytes, as the empty date's 12 zero bytes are.
                Assert.StartsWith("Read Data Message: " + Environment.NewLine + "Data Object (C0) (Hex): 320A00" + Hex("4083073642") + "200C00" + Hex("Example, Ann") + "330400" + Hex("4321") +
                    "08130002100001020304" + "05060708090A0B0C0D0E0F10" + "08130002100011121314151617" + "18191A1B1C1D1E1F20" + "0A0C00" + "07EE0006000F000000000000" + "35010012", data);
            }
        }

        [Fact]
        public void DiagnosticsReadWriteSampleReadCardDataAndClearAMifareCard()
        {
            // This Mifare card carries only a UID line and no PACS.
            Card("ATR=" + MifareAtr, "UID=04A1B2C3D4E5F6");

            Assert.Contains("PACS/CSN/UID (if successful): 1303689068602870", Click("btnTestOmnikey_Click", "txtOmnikeyMessages"));
            Assert.Equal("Write Data Status: " + Environment.NewLine + "Success - Mifare write process complete", Click("btnWriteToCard_Click", "txtOmnikeyMessages"));

            string data = Click("btnReadCardData_Click", "txtOmnikeyMessages");
            // What the diagnostics write stored comes back field by field, with an empty PIN and
            // the mode TAG_CARD_MODE_PKS.
            Assert.Contains("TAG_ID - 4083073642" + Environment.NewLine + "Name - Bob Hope" + Environment.NewLine + "PIN - " + Environment.NewLine + "Card Mode - TAG_CARD_MODE_PKS", data);
            // The legacy PK lines appear because OMNIKEY_MIFARE_TLV_LEGACY_MODE was set to true in
            // the constructor.
            Assert.Contains("Legacy PK1 - 024D002D5AFF8080", data);
            Assert.Contains("Legacy PK2 - 023800755FFF8080", data);

            Assert.Equal("Clear Data Message: " + Environment.NewLine + "Success - Mifare data cleared OK", Click("btnClearDataFromCard_Click", "txtOmnikeyMessages"));
            // After clearing, a read still succeeds but every field is empty.
            Assert.Contains("TAG_ID - " + Environment.NewLine + "Name - " + Environment.NewLine, Click("btnReadCardData_Click", "txtOmnikeyMessages"));

            // The card taken away: each button reports its failure.
            File.Delete(Path.Combine(devices, "omnikey", "card"));
            Assert.Equal("Error Writing Card Data!", Click("btnWriteToCard_Click", "txtOmnikeyMessages"));
        }

        [Fact]
        public void BothWriterMessageTablesReadTheWritersResultCodesAlike()
        {
            // Nineteen consecutive result codes, both ends included. For each, CodeToMessage must
            // equal getErrorMessage's text with a full stop added.
            for (int code = -2147220991; code <= -2147220973; code++)
                Assert.Equal(ContactlessCardAPICodeMessages.getErrorMessage(code) + ".", ContactlessCardAPICodeMessages.CodeToMessage(code));
        }

        [Fact]
        public void EncoderDebugReadShowsTheProxCardsPacs()
        {
            // The debug read takes 125 kHz cards only, and its window stays open on the result.
            Card("ATR=" + SeosAtr, "PACS=" + Pacs26);
            // A Seos card yields no tag code. closeCaptureWindow lets the click return once the
            // capture window shows its result.
            Assert.Equal("No Tagcode read", Click("btnOmnikeyDebug_Click", "txtCardScanResult", closeCaptureWindow: true));

            // Builds 26 bits: a 1, the facility code 42 as 8 bits (00101010), the card number 1001
            // as 16 bits (0000001111101001) and a 0.
            Card("ATR=" + ProxAtr, "PACS=1" + Convert.ToString(42, 2).PadLeft(8, '0') + Convert.ToString(1001, 2).PadLeft(16, '0') + "0");
            string result = Click("btnOmnikeyDebug_Click", "txtCardScanResult", closeCaptureWindow: true);
            Assert.Contains("Site/Facility Code: 42" + Environment.NewLine + "Card Number: 1001" + Environment.NewLine + "HID Card Type: H10301_26BIT", result);
            Assert.Contains("Message: 'Success'", result);
        }

        [Fact]
        public void ReaderLightIsGreenWithTheReaderAndBlueWithout()
        {
            // Resource properties give a new Bitmap on each access, so the images are compared by
            // their centre pixel rather than by reference.
            PictureBox light = Field<PictureBox>("pbOmnikeyStatus");
            // Runs the form's private device check at once through Member.
            Member(form, "DevicesCheckOMNIKEY");
            Assert.Equal(Centre(PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16), Do(() => Centre(light.Image)));
            Assert.True(Do(() => Field<Button>("btnTestOmnikey").Enabled));

            // Deleting the omnikey devices folder, card included, leaves no reader for the check
            // to find.
            Directory.Delete(Path.Combine(devices, "omnikey"), true);
            Member(form, "DevicesCheckOMNIKEY");
            Assert.Equal(Centre(PortalPluginsManager.Properties.Resources.Status_LED_BLUE_A_16), Do(() => Centre(light.Image)));
        }

        [Fact]
        public void AtrTestAndResetAskTheLanReader()
        {
            Card("ATR=" + SeosAtr);
            // The ATR answer arrives after the handler returns, so Later waits for the box to
            // change from what the click left. With a card present, the reply is the ATR followed
            // by 9000.
            Assert.Equal("Omnikey ATR: " + SeosAtr + "9000", Later("txtOmnikeyMessages", Click("btnTestATR_Click", "txtOmnikeyMessages")));

            File.Delete(Path.Combine(devices, "omnikey", "card"));
            // Without a card file, the reply is only 6A82.
            Assert.Equal("Omnikey ATR: 6A82", Later("txtOmnikeyMessages", Click("btnTestATR_Click", "txtOmnikeyMessages")));

            // The reset: the LAN reader's reset, then a warm-up, connect and release on the reader.
            Card("ATR=" + SeosAtr);
            // The reset reads the form's private OmnikeyName field, which is set here to the
            // reader's name by reflection.
            typeof(PortalPluginForm).GetField("OmnikeyName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Reader);
            string shown = Click("btnOmnikeyReset_Click", "txtOmnikeyMessages");
            // The click returns while the first message is shown, and the reset's result replaces
            // it afterwards.
            Assert.Equal("disconnected card", shown);
            Assert.Equal("Omnikey Successfully Reset.", Later("txtOmnikeyMessages", shown));
        }

        [Fact]
        public void GetPacsOfACardWithNoPacsBitsFailsWithNoNumber()
        {
            Card("ATR=" + SeosAtr);
            // With no PACS line the card has no bits, so getPACS reports the failure in
            // PACSMessage.
            Assert.Equal("Error - Failed to get PACS data", GetPacs(true).PACSMessage);
        }

        [Fact]
        public void MifareDecoderReadsTheRecordsUpToTheEndTag()
        {
            // Tag 20 declares 0x14 = 20 bytes for the name, padded with zero bytes, and tag 33
            // declares 15 bytes for the PIN. Tags 02 and 81 carry PK1 and PK2, and 35 carries the
            // card mode. The 00 ends the records, so the 320200FFFF after it is never read.
            byte[] buffer = Bytes("320A00" + Hex("4083073642") + "201400" + Hex("Ann Example").PadRight(40, '0') + "330F00" + Hex("4321").PadRight(30, '0') +
                "020300AABBCC" + "810200DDEE" + "35010010" + "00" + "320200FFFF");
            using (var manager = new SmartCardManager())
            {
                TLVData tlv = manager.DecodeMifareBuffer(buffer);
                // The name and PIN come back without their padding zeros, and card mode byte 10
                // reads as TAG_CARD_MODE_PIN.
                Assert.Equal("4083073642 Ann Example 4321 TAG_CARD_MODE_PIN AABBCC DDEE", string.Join(" ", tlv.TAG_ID, tlv.NAME, tlv.PIN, tlv.CARD_MODE_HEX,
                    HexEncoding.BytesToHexString(tlv.PK1), HexEncoding.BytesToHexString(tlv.PK2)));
                // fullBuffer stops before the end tag: the 00 byte and the five bytes of
                // 320200FFFF are the 6 bytes left out.
                Assert.Equal(buffer.Length - 6, tlv.fullBuffer.Length);

                // A record running past the end is dropped with what follows.
                tlv = manager.DecodeMifareBuffer(Bytes("320A00" + Hex("4083073642") + "201400" + Hex("Ann")));
                Assert.Equal("4083073642", tlv.TAG_ID);
                Assert.Null(tlv.NAME);
            }
        }

        /// <summary>
        /// Opens a shared system-scope context, connects to the named reader and reads its PACS.
        /// The test fails if the connection fails, and both objects are disposed after the read.
        /// </summary>
        private static PortalPluginsManager.Models.PACSData GetPacs(bool standardWiegand)
        {
            using (var reader = new SCardWrapper(SCardContextScope.System, SCardShareModes.Shared, SCardProtocol.Any))
            using (var manager = new SmartCardManager())
            {
                reader.EstablishContext();
                Assert.True(reader.ConnectReader(Reader));
                return manager.getPACS(standardWiegand, reader);
            }
        }

        private void Card(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(devices, "omnikey", "card"), lines);
        }

        private static void Set(string key, string value)
        {
            PluginHelpers.setOrGetSettingElseCreateWithDefaults(key, true, value);
        }

        private static string Hex(string ascii)
        {
            return HexEncoding.AsciiStringToHexString(ascii);
        }

        private static byte[] Bytes(string hex)
        {
            return HexEncoding.stringToBytes(hex);
        }

        /// <summary>
        /// Reads the middle pixel; the cast throws if the image is not a Bitmap.
        /// </summary>
        private static Color Centre(Image image)
        {
            return ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
        }

        /// <summary>
        /// Reads a private member of the form by name through Member and casts it to T.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)Member(form, name);
        }

        /// <summary>
        /// Clicks a button through its handler and returns the text box it reports in. The card
        /// capture window, when asked, is closed once it shows its result, as a person would.
        /// </summary>
        private string Click(string handler, string textBox, bool closeCaptureWindow = false)
        {
            // Runs on the UI thread. The text box is emptied first, so the returned text is only
            // this click's output.
            return Do(() =>
            {
                Field<TextBox>(textBox).Text = "";
                using (var closer = new Timer { Interval = 100 })
                {
                    // A Windows Forms timer ticks through this thread's message loop, so it can
                    // close a capture window while the handler is still running. A window is
                    // closed only once its cancel button reads Close.
                    closer.Tick += delegate
                    {
                        foreach (Form capture in Application.OpenForms.OfType<frmFargoHIDCapture>().ToList())
                            if (capture.Controls["btnCancel"].Text == "Close")
                                capture.Close();
                    };
                    // The timer starts only when asked; otherwise it is disposed without ever
                    // ticking.
                    closer.Enabled = closeCaptureWindow;
                    // The handler is called with a null sender and empty event arguments.
                    Member(form, handler, null, EventArgs.Empty);
                }
                return Field<TextBox>(textBox).Text;
            });
        }

        /// <summary>
        /// The text box's text once an answer that arrives later has replaced what it showed.
        /// </summary>
        private string Later(string textBox, string shown)
        {
            // Returning null keeps WaitFor polling. Any text other than the shown text ends the
            // wait, and the pattern rules out null.
            return WaitFor(() => Field<TextBox>(textBox).Text is string text && text != shown ? text : null, 10);
        }
    }
}
