// Stand-in for the contactless card writer's COM server (001_CONTACTLESSCARDLib declares its
// interop types): the members 002_PortalPluginsManager calls. The writer works on the card lying on
// the reader stand-in: the card file $PORTAL_DEVICES/omnikey/card (PORTAL_DEVICES unset: the
// devices folder beside the program). Its memory is the card file's MIFARE line (hex), the data
// area the writer reads and writes from its start. A card buffer is a run of elements
// [tag][length, 2 bytes little-endian][value]; a written buffer is followed by a 0 tag, which ends
// the data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CONTACTLESSCARDLib
{
    public enum STATUS_WORD
    {
        WR_OK = 0,
        WR_ERR_UNKNOWN_WRITER = unchecked((int)0x80040202),
        WR_ERR_CONNECT = unchecked((int)0x80040204),
        WR_ERR_NO_WRITER_SELECTED = unchecked((int)0x80040206),
        WR_ERR_BAD_VARIANT_TYPE = unchecked((int)0x80040207),
        WR_ERR_BAD_BUFFER_TYPE = unchecked((int)0x80040209),
        WR_ERR_NO_CARD = unchecked((int)0x8004020B)
    }

    public interface ICardBuffer
    {
        void Reset();
        object GetBuffer();
        void AddBuffer(ref object pValue, byte type);
        void AddChar(byte value, byte type);
        void AddPk(ref object pPk, byte type);
        object GetFirstElement(out byte pType);
        object GetNextElement(out byte pType);
        int GetNbElem();
        void AddFixedSizeString(string value, int size, byte type);
        int SetTLVBuffer(ref object pValue);
        void AddBiometricData(ref object pPk, byte type);
    }

    public interface ICardWriter
    {
        int SelectCardWriter(byte type);
        int WriteBuffer(CardBuffer buffer);
        int WriteRawBuffer(ref object pValue);
        int GetErrorCode();
        int LoadKeys();
        void ResetKeys();
        void SetParameter(string paramName, ref object pParamValue);
        object ReadMax(int offset, ref int bufferSize);
    }

    public interface CardBuffer : ICardBuffer
    {
    }

    public interface CardWriter : ICardWriter
    {
    }

    public class CardBufferClass : CardBuffer
    {
        private readonly List<KeyValuePair<byte, byte[]>> elements = new List<KeyValuePair<byte, byte[]>>();
        private int cursor;

        public void Reset()
        {
            elements.Clear();
        }

        public object GetBuffer()
        {
            MemoryStream stream = new MemoryStream();
            foreach (KeyValuePair<byte, byte[]> element in elements)
            {
                stream.WriteByte(element.Key);
                stream.WriteByte((byte)element.Value.Length);
                stream.WriteByte((byte)(element.Value.Length >> 8));
                stream.Write(element.Value, 0, element.Value.Length);
            }
            return stream.ToArray();
        }

        public void AddBuffer(ref object pValue, byte type) { elements.Add(new KeyValuePair<byte, byte[]>(type, (byte[])pValue)); }

        public void AddChar(byte value, byte type) { elements.Add(new KeyValuePair<byte, byte[]>(type, new[] { value })); }

        public void AddPk(ref object pPk, byte type) { AddBuffer(ref pPk, type); }

        public void AddBiometricData(ref object pPk, byte type) { AddBuffer(ref pPk, type); }

        /// <summary>
        /// The string's characters, cut or padded with NULs to size bytes.
        /// </summary>
        public void AddFixedSizeString(string value, int size, byte type)
        {
            byte[] bytes = new byte[size];
            byte[] text = Encoding.ASCII.GetBytes(value ?? "");
            Array.Copy(text, bytes, Math.Min(size, text.Length));
            elements.Add(new KeyValuePair<byte, byte[]>(type, bytes));
        }

        /// <summary>
        /// Takes the elements of a buffer read from a card; 0 when the whole buffer parses.
        /// </summary>
        public int SetTLVBuffer(ref object pValue)
        {
            byte[] buffer = pValue as byte[];
            elements.Clear();
            if (buffer == null)
                return (int)STATUS_WORD.WR_ERR_BAD_VARIANT_TYPE;
            for (int pos = 0; pos < buffer.Length; )
            {
                if (pos + 3 > buffer.Length || pos + 3 + (buffer[pos + 1] | buffer[pos + 2] << 8) > buffer.Length)
                    return (int)STATUS_WORD.WR_ERR_BAD_BUFFER_TYPE;
                int length = buffer[pos + 1] | buffer[pos + 2] << 8;
                elements.Add(new KeyValuePair<byte, byte[]>(buffer[pos], buffer.Skip(pos + 3).Take(length).ToArray()));
                pos += 3 + length;
            }
            return 0;
        }

        public int GetNbElem() { return elements.Count; }

        public object GetFirstElement(out byte pType)
        {
            cursor = 0;
            return Element(out pType);
        }

        public object GetNextElement(out byte pType)
        {
            cursor++;
            return Element(out pType);
        }

        /// <summary>
        /// A one-byte element is a character element and comes back as a byte; others as byte[].
        /// </summary>
        private object Element(out byte type)
        {
            type = 0;
            if (cursor >= elements.Count)
                return null;
            type = elements[cursor].Key;
            byte[] value = elements[cursor].Value;
            return value.Length == 1 ? (object)value[0] : value;
        }
    }

    public class CardWriterClass : CardWriter
    {
        /// <summary>
        /// The reader stand-in's name; the writer encodes only through it.
        /// </summary>
        private const string ReaderName = "OMNIKEY Card Reader 0";

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private byte writer;
        private int error;

        public int GetErrorCode() { return error; }

        public void ResetKeys()
        {
            parameters.Clear();
            error = 0;
        }

        /// <summary>
        /// 5: Mifare Standard and Ultralight, 6: DESFire, 8: iClass.
        /// </summary>
        public int SelectCardWriter(byte type)
        {
            writer = type;
            return error = type == 5 || type == 6 || type == 8 ? 0 : (int)STATUS_WORD.WR_ERR_UNKNOWN_WRITER;
        }

        public void SetParameter(string paramName, ref object pParamValue)
        {
            parameters[paramName] = pParamValue;
            error = pParamValue == null ? (int)STATUS_WORD.WR_ERR_BAD_VARIANT_TYPE : 0;
        }

        public int LoadKeys()
        {
            return error = writer == 0 ? (int)STATUS_WORD.WR_ERR_NO_WRITER_SELECTED : CardFile() == null ? error : 0;
        }

        /// <summary>
        /// bufferSize bytes of the card's memory from the start of its data area.
        /// </summary>
        public object ReadMax(int offset, ref int bufferSize)
        {
            string path = CardFile();
            byte[] data = new byte[path == null ? 0 : bufferSize];
            if (path != null)
            {
                byte[] memory = Memory(File.ReadAllLines(path));
                Array.Copy(memory, data, Math.Min(memory.Length, data.Length));
                error = 0;
            }
            return data;
        }

        public int WriteRawBuffer(ref object pValue)
        {
            return Write(pValue as byte[]);
        }

        public int WriteBuffer(CardBuffer buffer)
        {
            return Write(((byte[])buffer.GetBuffer()).Concat(new byte[] { 0 }).ToArray());
        }

        private int Write(byte[] data)
        {
            string path = CardFile();
            if (path == null)
                return error;
            if (data == null)
                return error = (int)STATUS_WORD.WR_ERR_BAD_VARIANT_TYPE;
            string[] lines = File.ReadAllLines(path);
            byte[] memory = Memory(lines);
            if (memory.Length < data.Length)
                Array.Resize(ref memory, data.Length);
            Array.Copy(data, memory, data.Length);
            string hex = string.Concat(memory.Select(b => b.ToString("X2")));
            File.WriteAllLines(path, lines.Where(l => Key(l) != "MIFARE").Concat(new[] { "MIFARE=" + hex }));
            return error = 0;
        }

        /// <summary>
        /// The card file of the card on the encoding device; null, with the error set, when the
        /// device is not the reader or no card lies on it.
        /// </summary>
        private string CardFile()
        {
            object device;
            if (!parameters.TryGetValue("EncodingDevice", out device) || (device as string) != ReaderName)
            {
                error = (int)STATUS_WORD.WR_ERR_CONNECT;
                return null;
            }
            string devices = Environment.GetEnvironmentVariable("PORTAL_DEVICES");
            if (string.IsNullOrEmpty(devices))
                devices = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");
            string path = Path.Combine(devices, "omnikey", "card");
            if (!File.Exists(path) || !File.ReadAllLines(path).Any(l => Key(l) == "ATR" && Value(l).Length > 0))
            {
                error = (int)STATUS_WORD.WR_ERR_NO_CARD;
                return null;
            }
            return path;
        }

        private static byte[] Memory(string[] lines)
        {
            string hex = lines.Where(l => Key(l) == "MIFARE").Select(Value).LastOrDefault() ?? "";
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        private static string Key(string line)
        {
            int eq = line.IndexOf('=');
            return eq < 0 ? "" : line.Substring(0, eq).Trim().ToUpperInvariant();
        }

        private static string Value(string line)
        {
            return new string(line.Substring(line.IndexOf('=') + 1).Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
