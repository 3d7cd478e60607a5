/*
 * Reads card data through a contactless card writer library and through a secure channel to HID
 * readers, and returns results as report strings or a PACSData record. Mifare-style cards go
 * through one shared static writer and buffer: each read, write or clear first loads the key files
 * for the given card-type string, then selects the encoding device and moves a TLV buffer to or
 * from the card. Seos cards go through the Seos helpers, which share this class's static send and
 * receive buffers and the instance's SecureChannel. getPACS is the only method here that opens the
 * secure session; it then wraps one PACS command, sends it through the SCardWrapper, and splits
 * the unwrapped reply into Wiegand facility and card numbers. The four key-reference settings are
 * static, so each new instance reloads them and pushes them into Seos for all instances.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Linq;
using PortalPluginsManager.winscard;
using PortalPluginsManager.biometrics.morpho;
using PortalPluginsManager.Models;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Utils;
using static PortalPluginsManager.Utils.EnumDescriptionHelper;

namespace PortalPluginsManager.HID
{
    //A SC Manager wrapper class
    public class SmartCardManager : IDisposable {



        // Buffer size
        private const int BUFFER_SIZE = 600;

        // Each manager has its own secure channel, so disposing one ends no other's session.
        private SecureChannel hsc;
        /// <summary>
        /// Static, so every SmartCardManager drives the same writer object;
        /// instantiateContactlessCardSDK creates it on first use and disposal never clears it.
        /// </summary>
        private static CONTACTLESSCARDLib.CardWriter _cardWriter;
        /// <summary>
        /// Shared static TLV buffer used to build writes;
        /// setCardCardPluginIdAndWriterKeysByCardType resets it before each operation, so data left
        /// by an earlier early return never reaches the next write.
        /// </summary>
        private static CONTACTLESSCARDLib.CardBuffer _cardBuffer;

        /// <summary>
        /// Set once by _Dispose; later calls to Dispose or the finalizer then do nothing.
        /// </summary>
        private bool m_fDisposed;
        private int m_LastError;
        private string m_LastErrorString;

        public int LastError
        {
            get { return m_LastError; }
            private set { m_LastError = value; }
        }

        public string LastErrorString
        {
            get { return m_LastErrorString; }
            private set { m_LastErrorString = value; }
        }

        // Dispose related...
        public bool IsDisposed { get { return m_fDisposed; } }





        /// <summary>
        /// Each construction rereads the four OMNIKEY settings into the static key fields and
        /// copies them into Seos, so the most recently constructed instance sets the references
        /// every instance uses.
        /// </summary>
        public SmartCardManager()
        {
            m_fDisposed = false;

            // All four reads pass false and null to the same PluginHelpers call, differing only in
            // the setting name.
            oidadf = PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_OID_ADF", false, null);
            refenc = PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_ENC_REF_PROD", false, null);
            refmac = PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_MAC_REF_PROD", false, null);
            refauth = PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_AUTH_REF_PROD", false, null);

            // Must follow the four reads, because it copies the fields just loaded into Seos.
            updateKeys();

            if (hsc == null)
            {
                hsc = new SecureChannel();
            }


        }

        /// <summary>
        /// Copies the static object identifier and the three key references into Seos's own fields,
        /// where its select, authenticate, read and write calls can use them.
        /// </summary>
        private void updateKeys()
        {
            Seos.oidadf = oidadf;
            Seos.refenc = refenc;
            Seos.refmac = refmac;
            Seos.refauth = refauth;
        }



        /// <summary>
        /// Lazily creates the shared static writer and buffer; every Mifare method calls this
        /// before touching them, and an existing object is kept rather than replaced.
        /// </summary>
        private void instantiateContactlessCardSDK()
        {
            if (_cardWriter == null)
            {
                _cardWriter = new CONTACTLESSCARDLib.CardWriter();
            }

            if (_cardBuffer == null)
            {
                _cardBuffer = new CONTACTLESSCARDLib.CardBuffer();
            }
        }

        /// <summary>
        /// Ending the session only drops this instance's channel reference; the static writer,
        /// buffer and Seos key fields stay for other instances. A second call finds the flag set
        /// and returns at once.
        /// </summary>
        private void _Dispose(bool fDisposing)
        {
            if (!m_fDisposed)
            {
                m_fDisposed = true;

                // Clears this instance's channel and so ends its secure session.
                hsc = null;


            }
        }
        /// <summary>
        /// Splits a string of NUL-terminated pieces that ends with an extra NUL and returns the
        /// count. Example: "ab\0c\0\0" adds "ab", moves iChar to 3, adds "c", moves to 5, finds NUL
        /// and returns 2; "\0" alone returns 0.
        /// </summary>
        private int _SplitMultiString(string msz, IList aList)
        {
            int cReturn = 0;
            int iSlice = 0;

            // Each pass scans iSlice to the next NUL, and iChar then jumps one past it; a string
            // with no closing NUL runs iSlice off the end, and the string indexer throws.
            for (int iChar = 0; msz[iChar] != 0; iChar = ++iSlice)
            {
                while (msz[iSlice] != 0) { iSlice++; }
                aList.Add(msz.Substring(iChar, iSlice - iChar));
                cReturn++;
            }

            return cReturn;
        }

        /// <summary>
        /// The finalizer and Dispose share _Dispose; Dispose also suppresses the finalizer because
        /// the work is already done.
        /// </summary>
        ~SmartCardManager() { _Dispose(false); }
        public void Dispose() { _Dispose(true); GC.SuppressFinalize(this); }


        /// <summary>
        /// Counts set bits in the low eight bits only, since the loop shifts by 0 to 7; for example
        /// 0xB1 gives 4.
        /// </summary>
        private static int CountBits(int value)
        {
            int result = 0;
            for (int i = 0; i < 8; i++)
            {
                result += (value >> i) & 1;
            }
            return result;
        }

        /// <summary>
        /// Returns the number of set bits in the XOR of all bytes. Example: {0x0F, 0x03} XOR to
        /// 0x0C, which has 2 set bits. An empty array leaves xor at 0 and returns 0.
        /// </summary>
        public static int CountBitsAfterXor(byte[] array)
        {
            int xor = 0;
            foreach (byte value in array)
            {
                xor ^= value;
            }
            // XOR of bytes stays in 0 to 255, so the index always falls inside the 256-entry
            // table.
            return LookupTable[xor];
        }
        /// <summary>
        /// Built once when the class is initialised, holding CountBits for each value 0 to 255, so
        /// each lookup avoids the per-bit loop.
        /// </summary>
        private static readonly int[] LookupTable = Enumerable.Range(0, 256).Select(CountBits).ToArray();





        /// <summary>
        /// Reads two bytes at offset as a signed 16-bit value in the machine's byte order and
        /// widens it to long. On a little-endian machine bytes 05 00 give 5 and bytes 00 80 give
        /// -32768.
        /// </summary>
        public long ConvByteArraytoInteger(byte[] bytes, int offset = 0)
        {
            Int16 value;

            try
            {
                // BitConverter throws when fewer than two bytes remain from offset, and the catch
                // passes that exception straight on to the caller.
                value = BitConverter.ToInt16(bytes, offset);
            }
            catch (Exception e)
            {
                throw e;

            }
            return value;
        }

        /// <summary>
        /// Resets the shared writer's keys and the shared buffer, then for a recognised card-type
        /// string selects a writer and loads its key files from resources. A string matching no
        /// branch leaves only the reset done.
        /// </summary>
        private void setCardCardPluginIdAndWriterKeysByCardType(string CARD_TYPE)
        {
            object newMifareKeySector1 = "00000000000000000000000000000000";
            object value;
            // Both resets run before any branch, so keys and buffer contents from the previous
            // card type never carry over.
            _cardWriter.ResetKeys();
            _cardBuffer.Reset();

            if (CARD_TYPE == "3B8F8001804F0CA000000306030001000000006A")
            { //Philips 1K
                _cardWriter.SelectCardWriter(5); // Mifare Standard & UL
                value = Properties.Resources.defaultkeys_1K_Philips;
                _cardWriter.SetParameter("DefaultKeyFile", ref value);
                value = Properties.Resources.defaultkeys_1K_Philips;
                _cardWriter.SetParameter("OldKeyFile", ref value);
                value = Properties.Resources.newkeys_1K_Philips;
                _cardWriter.SetParameter("NewKeyFile", ref value);
            }
            else if (CARD_TYPE == "3B8F8001804F0CA00000030603FF88000000001C")
            { //Infineon 1K
                _cardWriter.SelectCardWriter(5); // Mifare Standard & UL
                value = Properties.Resources.defaultkeys_1K_Infineon;
                _cardWriter.SetParameter("DefaultKeyFile", ref value);
                value = Properties.Resources.defaultkeys_1K_Infineon;
                _cardWriter.SetParameter("OldKeyFile", ref value);
                value = Properties.Resources.newkeys_1K_Infineon;
                _cardWriter.SetParameter("NewKeyFile", ref value);
            }
            else if (CARD_TYPE == "3B8F8001804F0CA0000003060300020000000069")
            { //Infineon 4K
                _cardWriter.SelectCardWriter(5); // Mifare Standard & UL
                value = Properties.Resources.defaultkeys_4K_MFPLUS_L3;
                _cardWriter.SetParameter("DefaultKeyFile", ref value);
                value = Properties.Resources.oldkeys_4K_MFPLUS_L3;
                _cardWriter.SetParameter("OldKeyFile", ref value);
                value = Properties.Resources.newkeys_4K_MFPLUS_L3;
                _cardWriter.SetParameter("NewKeyFile", ref value);
            }
            else if (CARD_TYPE == "3B8180018080")
            {
                // This branch also sets a cipher and nine PICC, READ and APP keys, all pointing at
                // the one newMifareKeySector1 object, and prints the writer's error code after
                // each group.
                _cardWriter.SelectCardWriter(6);
                value = Properties.Resources.DefaultKey_Desfire;
                _cardWriter.SetParameter("DefaultKeyFile", ref value);
                value = Properties.Resources.OldKey_Desfire;
                _cardWriter.SetParameter("OldKeyFile", ref value);
                value = Properties.Resources.NewKey_Desfire;
                _cardWriter.SetParameter("NewKeyFile", ref value);
                value = "3DES";
                _cardWriter.SetParameter("CIPHER_TYPE", ref value);
                Console.WriteLine("SetParameter CIPHER_TYPE - " + _cardWriter.GetErrorCode());
                // Set the keys
                _cardWriter.SetParameter("NewPICC_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("OldPICC_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("DefaultPICC_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("NewREAD_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("OldREAD_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("DefaultREAD_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("NewAPP_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("OldAPP_Key", ref newMifareKeySector1);
                _cardWriter.SetParameter("DefaultAPP_Key", ref newMifareKeySector1);
                Console.WriteLine("SetParameter set keys - " + _cardWriter.GetErrorCode());
            }
            else if (CARD_TYPE == "3B8F8001804F0CA0000003060A001C000000007E" || CARD_TYPE == "3B8F8001804F0CA0000003060A001F000000007D")
            { //iClass
                // The two card-type strings in this test share one branch, which sets old and new
                // key files but no DefaultKeyFile.
                _cardWriter.SelectCardWriter(8);
                value = Properties.Resources.iclassoldkey;
                _cardWriter.SetParameter("OldKeyFile", ref value);
                value = Properties.Resources.iclassnewkey;
                _cardWriter.SetParameter("NewKeyFile", ref value);
            }
        }


        /// <summary>
        /// Sets how many bytes ReadMifareCustomData asks for; any card type other than these two
        /// strings, including the other types handled above, gets 3408.
        /// </summary>
        private int getReadMax(string CARD_TYPE)
        {
            if (CARD_TYPE == "3B8F8001804F0CA000000306030001000000006A")
            { //Philips 1K
                return 720;
            }
            else if (CARD_TYPE == "3B8F8001804F0CA0000003060300020000000069")
            {
                return 3405;
            }
            else
            {
                return 3408;
            }
        }

        /// <summary>
        /// First finds how far the TLV records run, then lets a local SDK buffer parse that prefix
        /// and sorts its elements into a TLVData. Parse errors inside the try end up as the text of
        /// message, and the partly filled result is still returned.
        /// </summary>
        public TLVData DecodeMifareBuffer(byte[] objectBuffer)
        {


            // These defaults keep every byte array non-null and empty, so ReadMifareCustomData can
            // read their Length even when the card held no such tag.
            TLVData tlvData = new TLVData();

            tlvData.CARD_MODE = TLV_TAG_CARD_MODE.TAG_CARD_MODE_PKS;
            tlvData.PIN = "";
            tlvData.message = "";
            tlvData.PK1 = new byte[0];
            tlvData.PK2 = new byte[0];
            tlvData.TAG_BIO_DATA1 = new byte[0];
            tlvData.TAG_BIO_DATA2 = new byte[0];
            tlvData.fullBuffer = new byte[0];

            //get the lenght of the data we need to convert from the buffer
            //keep looking until we find end of data or an error.
            int pos = 0; //Start of buffer
            int nextLength = 0;

            // The length read sits outside the try, so a non-zero tag in one of the last two bytes
            // makes BitConverter throw to the caller.
            while (true)
            {
                // Walks the tag/length records without decoding them: a non-zero first byte is a
                // tag, the next two bytes are its length, and the record takes 3 + length bytes.
                // Example: tag 0x10 with length bytes 05 00 advances pos from 0 to 8. Records that
                // fill the buffer exactly end it as a zero tag does.
                if (pos < objectBuffer.Length && Convert.ToInt32(objectBuffer.GetValue(pos)) != 0)
                {
                    nextLength = (int)this.ConvByteArraytoInteger(objectBuffer, pos + 1);
                    // A length of 0x8000 or more reads as negative and stops the walk, as does a
                    // record running past the buffer; pos then keeps the end of the last whole
                    // record.
                    if ((pos + 3 + nextLength) > objectBuffer.Length || nextLength < 0)
                    { //Buffer length exceeded or error
                        break;
                    }
                    else
                    {
                        pos += 3 + nextLength;
                    }
                }
                else
                { //Null tag reached
                    break;
                }
            }

            // Only the bytes up to pos are passed on, so trailing padding or a record cut short
            // never reaches the parser; pos 0 gives an empty array.
            Array sendDataToDevice = Array.CreateInstance(typeof(byte), pos);
            Array.Copy(objectBuffer, sendDataToDevice, pos);

            // A local CardBuffer rather than the shared static one, so decoding never disturbs a
            // write buffer being built.
            CONTACTLESSCARDLib.CardBuffer cardBuffer = new CONTACTLESSCARDLib.CardBuffer();
            object tlvBuffer = sendDataToDevice;
            int ret = cardBuffer.SetTLVBuffer(ref tlvBuffer);
            // Set before ret is checked, so fullBuffer holds the SDK buffer's contents even when
            // parsing reported a non-zero code.
            tlvData.fullBuffer = (byte[])cardBuffer.GetBuffer();


            try
            {


                if (ret == 0)
                {//Ok
                    byte tag;
                    dynamic retElement = null;
                    // Get All elements
                    bool firstKeyHit = false;
                    // Elements are read in order: GetFirstElement for the first, GetNextElement
                    // after it, counted against GetNbElem.
                    int nbBlock = cardBuffer.GetNbElem();
                    for (var elementNumber = 1; elementNumber <= nbBlock; elementNumber++)
                    {
                        if (elementNumber == 1)
                            retElement = cardBuffer.GetFirstElement(out tag);
                        else
                            retElement = cardBuffer.GetNextElement(out tag);

                        switch (tag)
                        {
                            case (byte)includes.VCOM_TAGS.TAG_BIO1: // biometric template
                            case (byte)includes.VCOM_TAGS.TAG_CMOC_ENCRYPTED_ENROL:
                                // firstKeyHit is shared with the TAG_BIO_DATA1 case, so whichever
                                // template tag comes first fills a first slot and any later one
                                // fills a second slot. Example: TAG_BIO1 then TAG_BIO_DATA1 fills
                                // PK1 and TAG_BIO_DATA2; a third template overwrites the second
                                // slot.
                                if (firstKeyHit)
                                {
                                    tlvData.PK2 = (byte[])retElement;
                                }
                                else
                                {
                                    tlvData.PK1 = (byte[])retElement;
                                    firstKeyHit = true;
                                }
                                break;
                            case (byte)TLV_TAG.TAG_BIO_DATA1:
                                if (firstKeyHit)
                                {
                                    tlvData.TAG_BIO_DATA2 = (byte[])retElement;
                                }
                                else
                                {
                                    tlvData.TAG_BIO_DATA1 = (byte[])retElement;
                                    firstKeyHit = true;
                                }
                                break;
                            case (byte)TLV_TAG.TAG_ID: // TAG ID
                                // Trailing NUL characters are trimmed from text fields, so a
                                // padded fixed-size field comes back as its plain text.
                                tlvData.TAG_ID = System.Text.Encoding.ASCII.GetString(retElement).TrimEnd(new char[1] { (Char)0x00 });
                                break;
                            case (byte)TLV_TAG.TAG_NAME:
                                tlvData.NAME = System.Text.Encoding.ASCII.GetString(retElement).TrimEnd(new char[1] { (Char)0x00 });
                                break;
                            case (byte)TLV_TAG.TAG_PIN_2:
                                tlvData.PIN = System.Text.Encoding.ASCII.GetString(retElement).TrimEnd(new char[1] { (Char)0x00 });
                                break;
                            case (byte)TLV_TAG.TAG_CARD_MODE: // Card Mode
                                // The element is cast straight to the card-mode enum; an element
                                // of another type throws, which the catch turns into message.
                                tlvData.CARD_MODE_HEX = (TLV_TAG_CARD_MODE_HEX)retElement;
                                break;
                            case (byte)TLV_TAG.TAG_EXPIRY_DATE:
                                tlvData.TAG_EXPIRY_DATE = System.Text.Encoding.ASCII.GetString(retElement).TrimEnd(new char[1] { (Char)0x00 });
                                break;

                        }

                    }

                }


            }
            catch (Exception e)
            {
                // Fields decoded before the failure keep their values; the rest keep the defaults
                // set above.
                tlvData.message = e.Message;
            }

            return tlvData;

        }

        /// <summary>
        /// Loads keys for CARD_TYPE, selects the encoder, reads up to getReadMax bytes and decodes
        /// them only when the writer reports WR_OK. The result is a multi-line report of each field
        /// in text or hex, or a "Failed - " text if any step throws.
        /// </summary>
        public String ReadMifareCustomData(string m_selectedEncoder, string CARD_TYPE)
        {
            TLVData tlvData = new TLVData();

            // Passed by ref to ReadMax below, so the SDK call receives the length the card type
            // allows.
            int READMAX = getReadMax(CARD_TYPE);

            byte[] receiveBuffer = new byte[READMAX]; // Receive buffer
            try
            {
                instantiateContactlessCardSDK();
                setCardCardPluginIdAndWriterKeysByCardType(CARD_TYPE);

                // Select Device
                object value = m_selectedEncoder;
                _cardWriter.SetParameter("EncodingDevice", ref value);
                receiveBuffer = (byte[])_cardWriter.ReadMax(0x30, ref READMAX); // Max read on multiple pages

                // When the read fails, tlvData stays the fresh object made above and no decode
                // runs.
                if (_cardWriter.GetErrorCode() == (int)CONTACTLESSCARDLib.STATUS_WORD.WR_OK)
                {    // Card

                    tlvData = DecodeMifareBuffer(receiveBuffer);

                }
            }
            catch (Exception e)
            {
                return "Failed - " + e.Message;
            }
            // A null fullBuffer gives the device message; otherwise the byte arrays are
            // hex-printed using their own lengths, which the decode defaults keep non-null.
            if (tlvData.fullBuffer != null)
            {
                return "TAG_ID - " + tlvData.TAG_ID + Environment.NewLine +
                    "Name - " + tlvData.NAME + Environment.NewLine +
                    "PIN - " + tlvData.PIN + Environment.NewLine +
                    "Card Mode - " + tlvData.CARD_MODE_HEX + Environment.NewLine +
                    "TAG_BIO_DATA1 - " + HidUtils.BytesToHexStringBuffer(tlvData.TAG_BIO_DATA1, tlvData.TAG_BIO_DATA1.Length, "") + Environment.NewLine +
                    "TAG_BIO_DATA2 - " + HidUtils.BytesToHexStringBuffer(tlvData.TAG_BIO_DATA2, tlvData.TAG_BIO_DATA2.Length, "") + Environment.NewLine +
                    "Legacy PK1 - " + HidUtils.BytesToHexStringBuffer(tlvData.PK1, tlvData.PK1.Length, "") + Environment.NewLine +
                    "Legacy PK2 - " + HidUtils.BytesToHexStringBuffer(tlvData.PK2, tlvData.PK2.Length, "") + Environment.NewLine +
                    "Message - " + tlvData.message + Environment.NewLine +
                    "Full Buffer " + HidUtils.BytesToHexStringBuffer(tlvData.fullBuffer, tlvData.fullBuffer.Length, "");
            }
            else
            {
                return "Could not communicate with device.";
            }

        }

        /// <summary>
        /// Builds a TLV buffer of ID, name, optional PIN, two templates and card mode, loads keys
        /// and writes it. Returns a success text only when both LoadKeys and WriteBuffer leave
        /// WR_OK; otherwise returns an error text from the writer's code, or "Failed - " with an
        /// exception message.
        /// </summary>
        public String WriteMifareCustomData(TLVData tlvData, bool clearDataFirst, string m_selectedEncoder, string CARD_TYPE)
        {
            try
            {

                instantiateContactlessCardSDK();
                byte defaultOffset = 0x00;
                object tmpDefaultOffset = null;

                // The offset value 4 is boxed into tmpDefaultOffset because SetParameter takes an
                // object by ref.
                defaultOffset = 0x04;
                tmpDefaultOffset = defaultOffset;


                setCardCardPluginIdAndWriterKeysByCardType(CARD_TYPE);
                Console.WriteLine("SetParameter SelectCardWriter and key files set - " + _cardWriter.GetErrorCode());
                // Select Device
                object value;
                value = m_selectedEncoder;
                _cardWriter.SetParameter("EncodingDevice", ref value);
                Console.WriteLine("SetParameter EncodingDevice - " + _cardWriter.GetErrorCode());


                // Card type "3B8180018080", whose branch loads the Desfire key resources, is the
                // one type that gets no DefaultOffset.
                if (CARD_TYPE != "3B8180018080")
                {
                    _cardWriter.SetParameter("DefaultOffset", ref tmpDefaultOffset);
                    Console.WriteLine("SetParameter DefaultOffset - " + _cardWriter.GetErrorCode());
                }

                // Reads the code of the last SetParameter call made, which is DefaultOffset for
                // most types and EncodingDevice for "3B8180018080".
                if (_cardWriter.GetErrorCode() == (int)CONTACTLESSCARDLib.STATUS_WORD.WR_OK)
                {    // Card

                    // The clear is a raw write of one zero byte, made before the new buffer is
                    // built and without its code being checked.
                    if (clearDataFirst)
                    {
                        //Clear Data - Write a blank ID to the card
                        object blankBuffer = new byte[1];
                        _cardWriter.WriteRawBuffer(ref blankBuffer);
                        Console.WriteLine("Clear WriteRawBuffer - " + _cardWriter.GetErrorCode());
                    }

                    // Taken from the enum's numeric value before anything is added; the byte is
                    // written last as the card-mode element.
                    byte cardFormat = Convert.ToByte(tlvData.CARD_MODE_HEX);
                    // ID and name get fixed sizes of 24 and 20, and the PIN below gets 15.
                    _cardBuffer.AddFixedSizeString(tlvData.TAG_ID, 24, (int)TLV_TAG.TAG_ID);
                    _cardBuffer.AddFixedSizeString(tlvData.NAME, 20, (int)TLV_TAG.TAG_NAME);

                    // PIN
                    if (tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PIN || tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PIN_THEN_PK)
                    {
                        // A PIN of only spaces is skipped, so the card then gets no PIN element
                        // even in a PIN mode.
                        if (tlvData.PIN.Trim() != "")
                        {
                            _cardBuffer.AddFixedSizeString(tlvData.PIN, 15, (int)TLV_TAG.TAG_PIN_2);
                        }
                    }

                    // Templates
                    object bioData;
                    // Modes that carry no templates still write two empty template elements, so
                    // the card keeps a fixed set of tags.
                    if (tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_ID_ONLY || tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PIN)
                    { // No templates: ID only, or ID and PIN

                        // Only the exact text "false" picks the newer tags; any other value, such
                        // as "False" or "true", takes the legacy branch.
                        if (PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_MIFARE_TLV_LEGACY_MODE", false, null) == "false")
                        { // Do not write legacy C1/C2 values
                            bioData = new byte[0];
                            _cardBuffer.AddBiometricData(ref bioData, (int)TLV_TAG.TAG_BIO_DATA1);
                            bioData = new byte[0];
                            _cardBuffer.AddBiometricData(ref bioData, (int)TLV_TAG.TAG_BIO_DATA1);
                        }
                        else
                        { //write legacy C1/C2 values with empty values
                            bioData = new byte[0];
                            _cardBuffer.AddPk(ref bioData, (int)includes.VCOM_TAGS.TAG_BIO1);
                            bioData = new byte[0];
                            _cardBuffer.AddPk(ref bioData, (int)includes.VCOM_TAGS.TAG_CMOC_ENCRYPTED_ENROL);
                        }



                    }
                    else if ((tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PKS || tlvData.CARD_MODE_HEX == TLV_TAG_CARD_MODE_HEX.TAG_CARD_MODE_PIN_THEN_PK)
                        && (tlvData.TAG_BIO_DATA1 != null && tlvData.TAG_BIO_DATA2 != null) && !(tlvData.TAG_BIO_DATA1.Length <= 10 || !(tlvData.TAG_BIO_DATA2.Length > 10)))
                    { // PK only
                        // Reaching here needs a PKS or PIN-then-PK mode and both templates longer
                        // than 10 bytes. Example: lengths 11 and 11 pass; 10 and 500 fall to the
                        // failure below.
                        if (PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_MIFARE_TLV_LEGACY_MODE", false, null) == "false")
                        { // Do not write legacy C1/C2 values
                            bioData = tlvData.TAG_BIO_DATA1;
                            _cardBuffer.AddBiometricData(ref bioData, (int)TLV_TAG.TAG_BIO_DATA1);
                            bioData = tlvData.TAG_BIO_DATA2;
                            _cardBuffer.AddBiometricData(ref bioData, (int)TLV_TAG.TAG_BIO_DATA1);
                        }
                        else
                        { //write legacy C1/C2 values
                            bioData = tlvData.TAG_BIO_DATA1;
                            _cardBuffer.AddPk(ref bioData, (int)includes.VCOM_TAGS.TAG_BIO1);
                            bioData = tlvData.TAG_BIO_DATA2;
                            _cardBuffer.AddPk(ref bioData, (int)includes.VCOM_TAGS.TAG_CMOC_ENCRYPTED_ENROL);
                        }
                    }
                    else
                    {
                        // Returns with ID, name and PIN already in the shared buffer; the next
                        // operation's reset clears them.
                        return "Failed - Cannot write templates that do not exist";
                    }


                    // Card mode
                    _cardBuffer.AddChar(cardFormat, (int)TLV_TAG.TAG_CARD_MODE);

                    Console.WriteLine("Data Buffer Create - " + _cardWriter.GetErrorCode());
                    // Check and load keys
                    _cardWriter.LoadKeys();
                    Console.WriteLine("LoadKeys - " + _cardWriter.GetErrorCode());
                    // Only a WR_OK from LoadKeys lets the write go ahead; any other code falls
                    // through to the error text at the end.
                    if (_cardWriter.GetErrorCode() == (int)CONTACTLESSCARDLib.STATUS_WORD.WR_OK)
                    { // keys loaded

                        // The buffer is reset right after the write, while the check below still
                        // reads the writer's code from WriteBuffer.
                        _cardWriter.WriteBuffer(_cardBuffer);
                        Console.WriteLine("WriteBuffer - " + _cardWriter.GetErrorCode());
                        _cardBuffer.Reset();
                        if (_cardWriter.GetErrorCode() == (int)CONTACTLESSCARDLib.STATUS_WORD.WR_OK)
                        {
                            Console.WriteLine("Reset - " + _cardWriter.GetErrorCode());
                            return ContactlessCardAPICodeMessages.getErrorMessage(_cardWriter.GetErrorCode()) + " - Mifare write process complete";
                        }


                    }
                }
                // Reached on any non-OK code from setup, LoadKeys or WriteBuffer, and reports
                // whichever code the writer holds last.
                return "Error - " + ContactlessCardAPICodeMessages.CodeToMessage(_cardWriter.GetErrorCode());
            }
            catch (Exception e)
            {
                return "Failed - " + e.Message;
            }
        }

        /// <summary>
        /// Writes a buffer holding one zero byte under tag 0 through the shared writer. Unlike the
        /// write path it sets no DefaultOffset and calls no LoadKeys, relying on the key files this
        /// type's branch loads.
        /// </summary>
        public String ClearMifareCustomData(string m_selectedEncoder, string CARD_TYPE)
        {
            try
            {
                instantiateContactlessCardSDK();

                // The writer's code after the write decides: any code but WR_OK is reported as
                // the error it names.
                int cw_ret = _cardWriter.GetErrorCode();
                setCardCardPluginIdAndWriterKeysByCardType(CARD_TYPE);
                // Select Device
                object value;
                value = m_selectedEncoder;
                _cardWriter.SetParameter("EncodingDevice", ref value);
                cw_ret = _cardWriter.GetErrorCode();

                //Clear Data - Write a blank ID to the card
                object blankBuffer = new byte[1];
                // Each step's code replaces cw_ret, so an error from the device selection or
                // buffer add is lost if the write later succeeds.
                _cardBuffer.AddBuffer(ref blankBuffer, 0);
                cw_ret = _cardWriter.GetErrorCode();
                _cardWriter.WriteBuffer(_cardBuffer);
                cw_ret = _cardWriter.GetErrorCode();
                _cardBuffer.Reset();
                cw_ret = _cardWriter.GetErrorCode();
                if (cw_ret != (int)CONTACTLESSCARDLib.STATUS_WORD.WR_OK)
                {
                    return "Error - " + ContactlessCardAPICodeMessages.CodeToMessage(cw_ret);
                }
                return "Success - Mifare data cleared OK";

            }
            catch (Exception e)
            {
                return "Failed - " + e.Message;
            }
        }


        /// <summary>
        /// Opens the secure session if needed, exchanges one wrapped PACS command with the reader
        /// and parses the unwrapped reply. Every failure path returns a PACSData whose PACSMessage
        /// starts with "Error" and whose numbers stay empty or zero.
        /// </summary>
        public PACSData getPACS(bool StandardWiegand, SCardWrapper scWrapper)
        {
            PACSData pACSData = new PACSData();

            pACSData.CID_FC = "";
            pACSData.CardNumber = "";
            pACSData.PACS = "";
            pACSData.PACSLength = 0;
            pACSData.PACSUnusedBits = 0;
            pACSData.PACSMessage = "Error";
            pACSData.DetectedCardType = CardBitLengthCheckEnum.UNKNOWN;
            pACSData.rawPacsDataNumberFullParity = "";
            pACSData.rawPacsDataHex = "";
            pACSData.rawBits = 0;
            pACSData.cardType = CardType.Seos;
            pACSData.readType = ReadType.PACS;
            pACSData.Portal_Card_Type = PortalCardTypes.GENERAL_13_56_MHZ;

            // Buffers
            Byte[] commandBuffer = new Byte[BUFFER_SIZE];    // Buffer to send to the reader
            Byte[] receiveBuffer = new Byte[BUFFER_SIZE];    // Buffer to receive card response
            int commandBufferLen = commandBuffer.Length;     // Length of command
            int receiveBufferLen = receiveBuffer.Length;     // Max length of card response

            string tmpPACS = "";


            // The channel is null after Dispose, so this gives a disposed instance a fresh channel
            // with no active session.
            if (hsc == null)
            {
                hsc = new SecureChannel();
            }

            Boolean rv;
            // The secure session lives in this instance's channel, so it is set up only when not
            // already active.
            if (!hsc.secureSessionActive)
            {
                // One attempt, then the loop below makes up to two more, three in all. With
                // countdown 2 the loop runs, drops it to 1 and repeats on failure, then drops to 0
                // and stops.
                if (!General.InitSecureChannel(hsc, scWrapper))
                {
                    bool secureConnection = false;
                    int countdown = 2;
                    Console.WriteLine("start - secureConnection: " + secureConnection + ", countdown: " + countdown);

                    do
                    {
                        secureConnection = General.InitSecureChannel(hsc, scWrapper);
                        countdown--;
                        Console.WriteLine(DateTime.Now.ToString() + " - secureConnection: " + secureConnection + ", countdown: " + countdown);
                    } while ((countdown > 0 && !secureConnection));
                    if (!secureConnection)
                    {
                        pACSData.PACSMessage = "Error - Secure session failed.";
                        return pACSData;
                    }
                }
            }

            // Runs at most once; each break leaves early and tmpPACS stays empty, which the length
            // check below turns into an error result.
            while (true)
            {
                receiveBufferLen = receiveBuffer.Length;
                // The channel wraps the PACS request; receiveBufferLen is reset first because the
                // call uses it as the space available and returns the length written.
                if (!hsc.GetPacsCommand(receiveBuffer, ref receiveBufferLen))
                {
                    break;
                }

                Array.Copy(receiveBuffer, commandBuffer, receiveBufferLen);
                commandBufferLen = receiveBufferLen;
                receiveBufferLen = receiveBuffer.Length;
                HidUtils.DebugPrintBuffer(commandBuffer, commandBufferLen, DateTime.Now.ToString() + " - [> PACS] ");
                rv = scWrapper.SendToReader(commandBuffer, commandBufferLen, receiveBuffer, ref receiveBufferLen, false);
                HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, DateTime.Now.ToString() + " - [< PACS] ");
                // A reply under three bytes cannot hold any payload beyond the two-byte status
                // word, so it is treated as a failure.
                if (!rv || receiveBufferLen < 3)
                {
                    break;
                }
                Array.Copy(receiveBuffer, commandBuffer, receiveBufferLen);
                // The last two bytes, the status word, are dropped before the channel unwraps the
                // reply.
                commandBufferLen = receiveBufferLen - 2;
                receiveBufferLen = receiveBuffer.Length;
                hsc.GetPacsResponse(commandBuffer, commandBufferLen, receiveBuffer, ref receiveBufferLen);


                HidUtils.DebugPrintBuffer(receiveBuffer, receiveBufferLen, DateTime.Now.ToString() + " - [PACS]   ");
                tmpPACS = HexEncoding.BytesToHexString(receiveBuffer, 0, receiveBufferLen);
                break;
            }
            // Fewer than five hex characters cannot hold the header bytes and the status bytes, so
            // this is treated as a failed read and logged.
            if (tmpPACS.Length < 5)
            {
                pACSData.CID_FC = "";
                pACSData.CardNumber = "";
                pACSData.PACS = "";
                pACSData.PACSLength = 0;
                pACSData.PACSUnusedBits = 0;
                pACSData.PACSMessage = "Error - Failed to get PACS data";
                pACSData.DetectedCardType = CardBitLengthCheckEnum.UNKNOWN;
                pACSData.rawPacsDataNumberFullParity = "";
                pACSData.rawPacsDataHex = "";
                pACSData.rawBits = 0;
                PluginHelpers.LogException(DateTime.Now.ToString(), "getPACS() (Omnikey), get PACS failed: " + tmpPACS.ToString(), System.Diagnostics.EventLogEntryType.Information, 792, "getPACS");
            }
            else
            {

                //Parse and Seperate the buffer into its components
                string tmpPACSString = tmpPACS.Substring(0, tmpPACS.Length - 4);
                // After the last four hex characters are dropped, characters 2 to 3 give the
                // length byte and 4 to 5 the unused-bit count, and the data starts at character 6.
                // Example: "030206A5C09000" gives length 2, unused bits 6 and data bytes A5 C0.
                int tempPACSLength = (int)HexEncoding.stringToByte(tmpPACSString.Substring(2, 2));
                int tmpPACSUnusedBits = (int)HexEncoding.stringToByte(tmpPACSString.Substring(4, 2));

                // Cut from the untrimmed string but with the trimmed length less six, so it holds
                // the data bytes without the status word.
                tmpPACSString = tmpPACS.Substring(6, tmpPACSString.Length - 6);

                byte[] tmpPACSBinary = HexEncoding.stringToBytes(tmpPACSString);

                // Drops the unused low bits so the remaining bits form the card number;
                // tmpPACSBinary keeps the unshifted bytes for the Wiegand parse below.
                byte[] tmpPACSShifted = HexEncoding.ShiftByteArrayRight(tmpPACSBinary, tmpPACSUnusedBits);

                var binaryPacs = string.Join("", tmpPACSShifted.Select(x => Convert.ToString(x, 2).PadLeft(8, '0')));

                // byteArray is the same array as tmpPACSShifted, so the reverse below changes it
                // in place.
                byte[] byteArray = tmpPACSShifted;
                // Convert to Little Endian.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(byteArray);

                // BigInteger reads little-endian two's complement, so the appended zero byte keeps
                // a value with its top bit set positive.
                var bigInt = new System.Numerics.BigInteger(byteArray.Concat(new byte[] { 0x00 }).ToArray());
                string tmpPACSHex = (!(HidUtils.ifStringIsNullZeroOrEmptyReturnTrue(bigInt.ToString())) ? HidUtils.getNumberHexValue(bigInt.ToString()) : "");
                PluginHelpers.LogException(DateTime.Now.ToString(), "getPACS() (Omnikey), get wiegand format, unused bits: " + tmpPACSUnusedBits + Environment.NewLine + "PACS String after cleanup: " + tmpPACSString, System.Diagnostics.EventLogEntryType.Information, 822, "getPACS");
                // Example: two data bytes with 6 unused bits give 16 - 6 = 10 bits.
                int tmpPACSBitLength = (tmpPACSBinary.Length * 8) - tmpPACSUnusedBits;
                PluginHelpers.LogException(DateTime.Now.ToString(), "getPACS() (Omnikey), wiegand BitLength:" + tmpPACSBitLength + Environment.NewLine + "PACS Bits: " + HexEncoding.BytesToHexString(tmpPACSBinary, 0, tmpPACSBinary.Length), System.Diagnostics.EventLogEntryType.Information, 827, "getPACS");
                // The Wiegand parse gets the unshifted bytes with the bit length and unused-bit
                // count and returns the facility bits, card-number bits and detected type.
                WiegandBitData tmpWiegandBitData = WiegandBits.GetWiegandCardBits(tmpPACSBinary, tmpPACSBitLength, tmpPACSUnusedBits);
                string tmpPACSBinaryFull = tmpWiegandBitData.CID_FC + tmpWiegandBitData.Card_Number;


                // Standard Wiegand reports facility, card number and their joined bits as
                // decimals; otherwise PACS is the whole shifted value as one decimal number.
                if (StandardWiegand)
                {
                    pACSData.CID_FC = HexEncoding.BinaryToDecimal(tmpWiegandBitData.CID_FC);
                    pACSData.CardNumber = HexEncoding.BinaryToDecimal(tmpWiegandBitData.Card_Number);
                    pACSData.PACS = HexEncoding.BinaryToDecimal(tmpPACSBinaryFull);
                    pACSData.PACSLength = tempPACSLength;
                    pACSData.PACSUnusedBits = tmpPACSUnusedBits;
                    pACSData.PACSMessage = "Success";
                    pACSData.DetectedCardType = tmpWiegandBitData.DetectedCardType;
                    pACSData.rawPacsDataNumberFullParity = bigInt.ToString();
                    pACSData.rawPacsDataHex = tmpPACSHex;
                    pACSData.rawBits = Convert.ToInt32(GetDescriptionFromEnumValue(tmpWiegandBitData.DetectedCardType));
                    PluginHelpers.LogException(DateTime.Now.ToString(), "getPACS() (Omnikey), FC BINARY=" + tmpWiegandBitData.CID_FC.ToString() + Environment.NewLine +
                        "CN BINARY=" + tmpWiegandBitData.Card_Number.ToString() + Environment.NewLine +
                        "PACS BINARY=" + tmpPACSBinaryFull + Environment.NewLine +
                        "PACS=" + pACSData.PACS.ToString(), System.Diagnostics.EventLogEntryType.Information, 855, "getPACS");
                }
                else
                {
                    // In this branch the facility and card number stay empty, while the raw
                    // number, hex, length and detected type are filled as in the standard branch.
                    pACSData.CID_FC = "";
                    pACSData.CardNumber = "";
                    pACSData.PACS = bigInt.ToString();
                    pACSData.PACSLength = tempPACSLength;
                    pACSData.PACSUnusedBits = tmpPACSUnusedBits;
                    pACSData.PACSMessage = "Success";
                    pACSData.DetectedCardType = tmpWiegandBitData.DetectedCardType;
                    pACSData.rawPacsDataNumberFullParity = bigInt.ToString();
                    pACSData.rawPacsDataHex = tmpPACSHex;
                    pACSData.rawBits = Convert.ToInt32(GetDescriptionFromEnumValue(tmpWiegandBitData.DetectedCardType));
                    PluginHelpers.LogException(DateTime.Now.ToString(), "getPACS() (Omnikey), returning full PACS:" + bigInt.ToString(), System.Diagnostics.EventLogEntryType.Information, 874, "getPACS");
                }
            }



            return pACSData;
        }



        /// <summary>
        /// Initial implementation supports reading Morpho biometric 
        /// data object from templates saved to HID Seos smart cards.
        /// </summary>
        /// <returns> String contains TLV data (with biometrics) that was read from the smart card.</returns>
        public String ReadSeosCustomData(SCardWrapper scWrapper)
        {


            // Each of the eight tags is read in turn; a tag whose read fails is skipped without a
            // message, so an empty string means none could be read.
            string[] c_adf_tags = { "C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7" };
            StringBuilder sb = new StringBuilder("");

            // Select HID PIV app - Seos
            if (Seos.SelectSeos(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen))
            {

                // Authenticate Seos - ADF
                if (Seos.AuthenticateCustomADF(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen))
                {

                    // The shared static receive buffer and its length are passed by ref to each
                    // Seos call, so each call works on what the previous one left.
                    foreach (string c in c_adf_tags)
                    {
                        // Read custom ADF (C(x) tag) 
                        if (Seos.ReadCustomADF(hsc, scWrapper, c, ref receiveBuffer, ref receiveBufferLen))
                        {
                            // Two fewer bytes are printed, which leaves out the status word at the
                            // end of each reply.
                            sb.Append(HidUtils.BytesToHexStringBuffer(receiveBuffer, receiveBufferLen - 2, "Data Object (" + c + ") (Hex): ") + Environment.NewLine);
                        }
                    }



                    return sb.ToString();

                }
                else
                {
                    return "Failed to Authenticate ADF!";
                }


            }
            else
            {
                return "Failed to Select Seos!";
            }


        }




        /// <summary>
        /// Selects Seos, authenticates to the custom ADF, then writes data; the first step to fail
        /// decides the returned text. Uses the instance channel as it stands and the static buffers
        /// shared by all instances.
        /// </summary>
        public String WriteSeosCustomData(string data, bool clearDataFirst, SCardWrapper scWrapper)
        {

            // Select HID PIV app - Seos
            if (Seos.SelectSeos(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen))
            {

                // Authenticate Seos - ADF
                if (Seos.AuthenticateCustomADF(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen))
                {


                    // Write custom ADF (C(x) tag) 
                    if (Seos.WriteCustomADF(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen, data, clearDataFirst))
                    {

                        return "Success - Seos data written OK";

                    }
                    else
                    {
                        return "Failed to Write Data to Seos!";
                    }

                }
                else
                {
                    return "Failed to Authenticate ADF!";
                }


            }
            else
            {
                return "Failed to Select Seos!";
            }



        }




        public String ClearSeosCustomData(SCardWrapper scWrapper)
        {

            if (Seos.SelectSeos(hsc, scWrapper, ref receiveBuffer, ref receiveBufferLen))
            {

                // Success is judged by exact comparison with WriteSeosCustomData's success text,
                // so changing that text makes every clear report an error. WriteSeosCustomData
                // selects Seos again before writing "00".
                if (WriteSeosCustomData("00", false, scWrapper) == "Success - Seos data written OK")
                {
                    return "Success - Seos data cleared OK";

                }
                else
                {
                    return "Error clearing data on Seos!";
                }


            }
            else
            {
                return "Failed to Select Seos!";
            }
        }



        /// <summary>
        /// Static, so every instance's Seos calls share these buffers and their lengths.
        /// </summary>
        private static byte[] sendBuffer = new byte[BUFFER_SIZE];    // Buffer to send command
        private static byte[] receiveBuffer = new byte[BUFFER_SIZE];    // Buffer to receive card response
        /// <summary>
        /// Set once from the buffer sizes; the Seos calls can later change receiveBufferLen through
        /// their ref parameters.
        /// </summary>
        private static int sendBufferLen = sendBuffer.Length;
        private static int receiveBufferLen = receiveBuffer.Length;


        // HID Global OID
        private static string oidadf = "";

        // HID Global Keys
        // Encryption key
        private static string refenc = "";
        // MAC key
        private static string refmac = "";
        // Authentication key
        private static string refauth = "";


    } // END of class SmartCardManager




} // END of namespace
