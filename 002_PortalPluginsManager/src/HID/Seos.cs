/*
 * Drives a Seos card application through General.SecureTransceive: it selects the application,
 * reads algorithm and diversifier information, authenticates, and creates, reads and writes a
 * custom ADF. Each sending method treats a reply as good only when its last two bytes are
 * 0x90,0x00, and leaves the reply in the caller's buffer, which is passed by ref. Public static
 * strings hold the ADF identifier, keys and key references that AuthenticateCustomADF and
 * CreateSeosCustomADF splice into their commands when called, so these must hold the wanted values
 * beforehand. CreateSeosCustomADF first runs GetAlgoInfo and AuthenticateGDF and builds its
 * command from the algorithm bytes GetAlgoInfo returns. WriteCustomADF spreads data over objects
 * C0 to C7 through the private put-data builder.
 */
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PortalPluginsManager.HID
{
    class Seos
    {
        /// <summary>
        /// These are read by AuthenticateCustomADF and CreateSeosCustomADF and never assigned in
        /// this class. The ref* fields go only to AuthenticateCustomADF, the *Key fields only to
        /// CreateSeosCustomADF, and oidadf to both.
        /// </summary>
        public static String oidadf = "";
        public static string encKey = "";
        public static string macKey = "";
        public static string authKey = "";
        public static String refenc = "";
        public static String refmac = "";
        public static String refauth = "";

        public static bool SelectSeos(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            Console.WriteLine("Selecting Seos application ...");
            string selectApp = "A006A504A6028000";
            General.SecureTransceive(hsc, rdr, selectApp, receiveBuffer, ref receiveBufferLen, false); //Send
            // The status test indexes the buffer at receiveBufferLen-2, so the reply length left
            // by the send must be at least 2.
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Select Seos application fail");
                return false;
            }
            else
            {
                Console.WriteLine("Select Seos OK");
                return true;
            }
        }

        public static bool GetAlgoInfo(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen, ref string cipherAlgo, ref string hashAlgo)
        {
            Console.WriteLine("Get Seos algo info ...");
            string getAlgoInfo = "A006A504A6028900";
            General.SecureTransceive(hsc, rdr, getAlgoInfo, receiveBuffer, ref receiveBufferLen, false); //Send
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Seos get algorithm info fail");
                return false;
            }
            else
            {
                // The hex text leaves out the two status bytes before it is matched against the
                // format.
                string receivedString = HexEncoding.BytesToHexString(receiveBuffer, 0, receiveBufferLen - 2);
                string format = "30068001XX8101XX";
                if (!HidUtils.responseCheckHex(receivedString, format))
                {
                    Console.WriteLine("Algo Info error ...");
                    return false;
                }
                else
                {
                    // Bytes 4 and 7 are the positions marked XX in the format, counting 30 as byte
                    // 0. Each is returned as hex text, which CreateSeosCustomADF places after its
                    // 80TT and 81TT tags.
                    cipherAlgo = HexEncoding.BytesToHexString(receiveBuffer[4]);
                    hashAlgo = HexEncoding.BytesToHexString(receiveBuffer[7]);
                    Console.WriteLine("CipherAlgo:{0}  HashAlgo:{1}", cipherAlgo, hashAlgo);
                    return true;
                }
            }
        }

        public static bool GetDiversifier(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            Console.WriteLine("Get Seos diversifier ...");
            string getDiversifier = "A006A504A6028500";
            General.SecureTransceive(hsc, rdr, getDiversifier, receiveBuffer, ref receiveBufferLen, false);
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Seos get diversifier fail");
                return false;
            }
            else
            {
                // The diversifier is only logged. The caller gets it as raw bytes in its buffer,
                // with the status word included.
                String response = HexEncoding.BytesToHexString(receiveBuffer, 0, receiveBufferLen - 2);
                Console.WriteLine("Diversifier: {0}", response);
                return true;
            }
        }

        public static bool AuthenticateCustomADF(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            Console.WriteLine("Authenticate SEOS application ...");
            string _ls = "01";
            // The fields go in the order oidadf, refenc, refmac, refauth and the fixed 01 value.
            // The template is then passed by ref to HidUtils.ProcessStringLengths before sending,
            // like every template here that holds LL or TT markers.
            String seosAuthenticate = "A0LLA5LLA6LLA1LL30LL80TT" + oidadf + "81TT" + refenc + "82TT" + refmac + "83TT" + refauth + "84TT" + _ls;
            HidUtils.ProcessStringLengths(ref seosAuthenticate);
            General.SecureTransceive(hsc, rdr, seosAuthenticate, receiveBuffer, ref receiveBufferLen, false);

            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Seos authenticate fail");
                return false;
            }
            else
            {
                Console.WriteLine("Seos authenticate OK");
                return true;
            }
        }

        public static bool ReadCustomADF(SecureChannel hsc, SCardWrapper rdr, String dataObject, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            Console.WriteLine("Reading Custom Seos Application ...");
            // dataObject is appended to the fixed read prefix as hex text with no length
            // processing. The reply, ending in its status bytes, stays in receiveBuffer for the
            // caller.
            string readCommand = "A00AA508A606A204800200";
            readCommand = readCommand + dataObject;
            General.SecureTransceive(hsc, rdr, readCommand, receiveBuffer, ref receiveBufferLen, false);
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Seos read data fail");
                return false;
            }
            else
            {
                Console.WriteLine("Seos read data OK");
                return true;
            }
        }

        /// <summary>
        /// Splits writeData into chunks of `chunkSize` bytes and writes them into objects C0 to C7. It
        /// can clear the objects first when asked or when writeData is "00".
        /// </summary>
        public static bool WriteCustomADF(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen, string writeData, bool clearDataFirst)
        {
            //The chunk size to write is read from the configuration file
            int chunkSize = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("OMNIKEY_WRITE_BUFFER", false));
            // The setting is clamped to at most 100. Values from 75 to 99 become 74, more than 100
            // becomes 100, 74 or less stays as set, and 0 or less becomes 100. For example 80
            // gives 74 and 50 gives 50. A setting that is not a number makes Convert.ToInt32 throw.
            if (chunkSize > 100)
            {
                chunkSize = 100;
            }
            else if (chunkSize > 74 && chunkSize < 100)
            {
                chunkSize = 74;
            }
            else if (chunkSize < 1)
            {
                chunkSize = 100;
            }

            byte[] dataBytes = new byte[0];
            dataBytes = HexEncoding.stringToBytes(writeData);

            // Eight fields are built every time, one each for C0 to C7, and together they cover at
            // most 8*chunkSize bytes (592 at a chunkSize of 74). A chunk past the end of the data
            // is empty. For 100 bytes at 74, C0 takes 74 bytes, C1 takes 26, and C2 to C7 take
            // none.
            List<Tuple<Int32, String>> fields = new List<Tuple<Int32, String>>();
            // Field i takes bytes chunkSize*i to chunkSize*(i+1)-1.
            fields.Add(Tuple.Create<Int32, String>(0, HexEncoding.BytesToHexString(dataBytes.Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(1, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 1).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(2, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 2).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(3, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 3).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(4, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 4).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(5, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 5).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(6, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 6).Take(chunkSize).ToArray())));
            fields.Add(Tuple.Create<Int32, String>(7, HexEncoding.BytesToHexString(dataBytes.Skip(chunkSize * 7).Take(chunkSize).ToArray())));

            // Clearing writes the value 00 to each of C0 to C7 in turn. If only writeData is "00",
            // the method returns true after C7 without writing anything else. With clearDataFirst
            // set, the loop breaks at C7 and the real write below follows.
            if (writeData == "00" || clearDataFirst == true)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    string key = "C" + fields[i].Item1.ToString().ToUpperInvariant();
                    General.SecureTransceive(hsc, rdr, samCommandCardApiSeosPutData("00", key), receiveBuffer, ref receiveBufferLen, false);
                    if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
                    {
                        Console.WriteLine("ERROR: Write SEOS data fail");
                        return false;
                    }

                    if (key=="C7")
                    {
                        Console.WriteLine("Write SEOS data OK");
                        if (clearDataFirst)
                            break;
                        return true;
                    }
                }
            }

            // Data longer than one chunk takes the multi-object path. Data of chunkSize bytes or
            // fewer takes the single write to C0 below.
            if (dataBytes.Length > chunkSize)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    string key = "C" + fields[i].Item1.ToString().ToUpperInvariant();
                    string value = fields[i].Item2.ToString().ToUpperInvariant();
                    string samCommandCardApi;
                    // A short, non-empty chunk is padded with '0' to a full chunkSize*2 hex
                    // characters. An empty chunk is sent empty.
                    if (value.Length < chunkSize * 2 && value.Length > 0)
                    {
                        // With chunkSize 74, C1's 26 bytes are 52 hex characters, which are padded
                        // with '0' to 148.
                        samCommandCardApi = samCommandCardApiSeosPutData(value.PadRight(chunkSize * 2, '0'), key);
                    }
                    else
                    {
                        samCommandCardApi = samCommandCardApiSeosPutData(value, key);
                    }
                    Console.WriteLine("Write to: " + key + ", with data: " + samCommandCardApi);
                    //Send unencrypted
                    General.SecureTransceive(hsc, rdr, samCommandCardApi, receiveBuffer, ref receiveBufferLen, false);

                    if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
                    {
                        // The chunk's data (template data) is not logged, only its object and length.
                        PluginHelpers.LogException(DateTime.Now.ToString(), "ERROR: Write SEOS data fail" + Environment.NewLine + "key: " + key + Environment.NewLine + "length: " + value.Length.ToString(), System.Diagnostics.EventLogEntryType.Information, 340, "WriteCustomADF");

                        Console.WriteLine("ERROR: Write SEOS data fail");
                        return false;
                    }

                    // Every object is written, the ones past the data empty.
                    if (key == "C7")
                    {
                        Console.WriteLine("Write SEOS data OK");
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // Data that fits in one chunk goes to C0 in a single command. This is the only
                // send here with dataForSam set to true.
                string samCommandCardApi = samCommandCardApiSeosPutData(writeData, "C0");
                General.SecureTransceive(hsc, rdr, samCommandCardApi, receiveBuffer, ref receiveBufferLen, true);
                if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
                {
                    Console.WriteLine("ERROR: Write SEOS data fail");
                    return false;
                }
                else
                {
                    Console.WriteLine("Write SEOS data OK");
                    return true;
                }
            }
        }

        /// <summary>
        /// Builds the put-data command for one object: blockObject, such as C3, follows the 80TT
        /// tag and the hex data follows 81TT. The template then goes through ProcessStringLengths.
        /// </summary>
        private static String samCommandCardApiSeosPutData(String data, string blockObject)
        {
            String seosPutData = "A0LLA5LLA6LLA3LL80TT" + blockObject + "81TT" + data;
            HidUtils.ProcessStringLengths(ref seosPutData);
            return seosPutData;
        }

        public static bool CreateSeosCustomADF(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            string cipherAlgo = "";
            string hashAlgo = "";
            // Sets the length to the caller's buffer capacity before the first send in this
            // sequence.
            receiveBufferLen = receiveBuffer.Length;
            if (!GetAlgoInfo(hsc, rdr, ref receiveBuffer, ref receiveBufferLen, ref cipherAlgo, ref hashAlgo))
            {
                Console.WriteLine("Algo Info error ...");
                return false;
            }

            // Authentication comes after GetAlgoInfo and must succeed before the create command is
            // ever sent. Either failure returns false.
            if (!AuthenticateGDF(hsc, rdr, ref receiveBuffer, ref receiveBufferLen))
            {
                Console.WriteLine("Authenticate GDF error ...");
                return false;
            }

            Console.WriteLine("Creating ADF ...");
            String division = "0102030405060708";
            String _oidadf = oidadf;
            String _encKey = encKey;
            String _macKey = macKey;
            String _authKey = authKey;

            //State 80
            String _security = "30KR63HX0234AO626964TR" + _authKey;
            // Each nested template goes through ProcessStringLengths on its own before it is
            // spliced into seosCreateADF, and seosCreateADF is processed again as a whole.
            HidUtils.ProcessStringLengths(ref _security);
            String securityState = _security;
            //State 81
            String _update = "30LL80TT0081TT008782TT" + _encKey + "83TT" + _macKey;
            HidUtils.ProcessStringLengths(ref _update);
            String createNewKey = "C00101";
            String usageLimitChange = "C00101";

            // createNewKey and usageLimitChange hold the same fixed value and go through the same
            // length step.
            HidUtils.ProcessStringLengths(ref createNewKey);
            HidUtils.ProcessStringLengths(ref usageLimitChange);

            // The field order is fixed: the cipher and hash bytes from GetAlgoInfo, oidadf, the
            // fixed division value, the two fixed values, the key update template, and the
            // security template with authKey.
            String seosCreateADF = "A082LLLLA582LLLLA682LLLLA482LLLL80TT" + cipherAlgo + "81TT" + hashAlgo + "82TT" + _oidadf + "83TT" + division + "84TT" + createNewKey + "85TT" + usageLimitChange + "A6TT" + _update + "A7TT" + securityState;
            HidUtils.ProcessStringLengths(ref seosCreateADF);

            General.SecureTransceive(hsc, rdr, seosCreateADF, receiveBuffer, ref receiveBufferLen, false);//Send
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: SEOS create ADF fail");
                return false;
            }
            else
            {
                Console.WriteLine("*** ADF Created OK ***");
                return true;
            }
        }

        /// <summary>
        /// CreateSeosCustomADF calls this after GetAlgoInfo. The template is filled only from the
        /// local fixed values here, not from the static fields.
        /// </summary>
        public static bool AuthenticateGDF(SecureChannel hsc, SCardWrapper rdr, ref byte[] receiveBuffer, ref int receiveBufferLen)
        {
            Console.WriteLine("Authenticate SEOS GDF ...");
            string c0_auth = "000000000000000000000000000000000000";
            string c1_auth = "000000000000000000000000000000000000";
            string c2_auth = "000000000000000000000000000000000000";
            string gpp_ls = "000000";
            String seosAuthenticate = "A0LLA5LLA6LLA1LL30LL800081TT" + c0_auth + "82TT" + c1_auth + "83TT" + c2_auth + "84TT" + gpp_ls;
            HidUtils.ProcessStringLengths(ref seosAuthenticate);

            General.SecureTransceive(hsc, rdr, seosAuthenticate, receiveBuffer, ref receiveBufferLen, false); //Send
            if (receiveBuffer[receiveBufferLen - 2] != 0x90 || receiveBuffer[receiveBufferLen - 1] != 0x00)
            {
                Console.WriteLine("ERROR: Seos authenticate GDF fail");
                return false;
            }
            else
            {
                Console.WriteLine("Seos authenticate GDF OK");
                return true;
            }
        }
    }
}
