// Stand-in for the NITGEN NBioBSP fingerprint SDK: only the members 002_PortalPluginsManager calls.
// One scanner, plugged in while the folder $PORTAL_DEVICES/nitgen/ exists; the fingers on it are the
// image files there. A file whose name starts with a finger ID (1-5: right thumb to little finger,
// 6-10: left thumb to little finger) is that finger; the others take the free IDs in name order.
// Enroll takes every finger of at least the EnrollImageQuality set, waiting up to its timeout for one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FingerSensor;

namespace NITGEN.SDK.NBioBSP
{
    public class NBioAPI
    {
        private const string Device = "nitgen";
        private Type.INIT_INFO_0 initInfo = new Type.INIT_INFO_0 { MaxFingersForEnroll = 10, SamplesPerFinger = 2, DefaultTimeout = 10000, EnrollImageQuality = 50, VerifyImageQuality = 30, IdentifyImageQuality = 50, SecurityLevel = 5 };
        private short openDevice = Type.DEVICE_ID.NONE;

        public class Type
        {
            public class DEVICE_ID
            {
                public const short NONE = 0;
                public const short AUTO = 255;
            }

            /// <summary>
            /// An enrolled record: the template of each finger by finger ID.
            /// </summary>
            public class HFIR
            {
                internal SortedDictionary<byte, byte[]> Fingers = new SortedDictionary<byte, byte[]>();
            }

            public class FIR_PAYLOAD
            {
            }

            public class WINDOW_OPTION
            {
            }

            public struct INIT_INFO_0
            {
                public uint StructureType;
                public uint MaxFingersForEnroll;
                public uint SamplesPerFinger;
                public uint DefaultTimeout;
                public uint EnrollImageQuality;
                public uint VerifyImageQuality;
                public uint IdentifyImageQuality;
                public uint SecurityLevel;
            }

            public struct VERSION
            {
                public ushort Major;
                public ushort Minor;
            }

            public enum MINCONV_DATA_TYPE
            {
                MINCONV_TYPE_FDAC = 4
            }
        }

        public class Error
        {
            public const uint NONE = 0;
            public const uint INVALID_HANDLE = 0x0001;
            public const uint INVALID_PARAMETER = 0x0002;
            public const uint DEVICE_OPEN_FAIL = 0x0101;
            public const uint DEVICE_NOT_OPENED = 0x0104;
            public const uint CAPTURE_TIMEOUT = 0x0204;

            public static string GetErrorDescription(uint errorCode)
            {
                switch (errorCode)
                {
                    case NONE: return "No error";
                    case INVALID_HANDLE: return "Invalid handle";
                    case INVALID_PARAMETER: return "Invalid parameter";
                    case DEVICE_OPEN_FAIL: return "Device open failed (no device)";
                    case DEVICE_NOT_OPENED: return "Device not opened";
                    case CAPTURE_TIMEOUT: return "Capture timeout (no finger)";
                    default: return "Unknown error 0x" + errorCode.ToString("X4");
                }
            }
        }

        public class Export
        {
            public class TEMPLATE_DATA
            {
                public byte[] Data;
            }

            public class FINGER_DATA
            {
                public byte FingerID;
                public TEMPLATE_DATA[] Template;
            }

            public class EXPORT_DATA
            {
                public int FingerNum;
                public FINGER_DATA[] FingerData;
            }

            public Export(NBioAPI api) { }

            /// <summary>
            /// One FINGER_DATA per enrolled finger; its template is prefixed with the format number.
            /// </summary>
            public uint NBioBSPToFDx(Type.HFIR fir, out EXPORT_DATA exportData, Type.MINCONV_DATA_TYPE type)
            {
                exportData = null;
                if (fir == null)
                    return Error.INVALID_HANDLE;
                exportData = new EXPORT_DATA
                {
                    FingerNum = fir.Fingers.Count,
                    FingerData = fir.Fingers.Select(f => new FINGER_DATA { FingerID = f.Key, Template = new[] { new TEMPLATE_DATA { Data = new[] { (byte)type }.Concat(f.Value).ToArray() } } }).ToArray()
                };
                return Error.NONE;
            }
        }

        public uint OpenDevice(short deviceId)
        {
            if (deviceId != Type.DEVICE_ID.AUTO || !Sensor.Plugged(Device))
                return Error.DEVICE_OPEN_FAIL;
            openDevice = deviceId;
            return Error.NONE;
        }

        public uint CloseDevice(short deviceId)
        {
            if (openDevice == Type.DEVICE_ID.NONE)
                return Error.DEVICE_NOT_OPENED;
            openDevice = Type.DEVICE_ID.NONE;
            return Error.NONE;
        }

        public uint GetInitInfo(out Type.INIT_INFO_0 initInfo)
        {
            initInfo = this.initInfo;
            return Error.NONE;
        }

        public uint SetInitInfo(Type.INIT_INFO_0 initInfo)
        {
            if (initInfo.EnrollImageQuality > 100 || initInfo.SecurityLevel < 1 || initInfo.SecurityLevel > 9)
                return Error.INVALID_PARAMETER;
            this.initInfo = initInfo;
            return Error.NONE;
        }

        /// <summary>
        /// Reports this stub assembly's own version, not the NITGEN SDK version that the real call
        /// returns.
        /// </summary>
        public void GetVersion(out Type.VERSION version)
        {
            Version v = typeof(NBioAPI).Assembly.GetName().Version;
            version = new Type.VERSION { Major = (ushort)v.Major, Minor = (ushort)v.Minor };
        }

        /// <summary>
        /// Enrolls the fingers presented; timeout in ms.
        /// </summary>
        public uint Enroll(ref Type.HFIR storedTemplate, out Type.HFIR newTemplate, Type.FIR_PAYLOAD payload, int timeout, Type.HFIR auditData, Type.WINDOW_OPTION windowOption)
        {
            newTemplate = null;
            if (openDevice == Type.DEVICE_ID.NONE)
                return Error.DEVICE_NOT_OPENED;
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (true)
            {
                var fir = new Type.HFIR();
                string[] files = Sensor.Files(Device);
                var named = files.ToDictionary(f => f, f => FingerIdOf(Path.GetFileName(f)));
                var free = new Queue<byte>(Enumerable.Range(1, 10).Select(i => (byte)i).Except(named.Values));
                foreach (string file in files)
                {
                    byte id = named[file] != 0 ? named[file] : free.Count > 0 ? free.Dequeue() : (byte)0;
                    Finger finger = Sensor.Read(file);
                    if (id != 0 && finger != null && finger.Quality >= initInfo.EnrollImageQuality)
                        fir.Fingers[id] = finger.Template;
                }
                if (fir.Fingers.Count > 0)
                {
                    newTemplate = fir;
                    return Error.NONE;
                }
                if (DateTime.Now >= end)
                    return Error.CAPTURE_TIMEOUT;
                Thread.Sleep(200);
            }
        }

        private static byte FingerIdOf(string fileName)
        {
            string digits = new string(fileName.TakeWhile(char.IsDigit).ToArray());
            int id;
            return int.TryParse(digits, out id) && id >= 1 && id <= 10 ? (byte)id : (byte)0;
        }
    }
}
