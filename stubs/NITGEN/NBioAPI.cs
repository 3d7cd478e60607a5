// Stand-in for the NITGEN NBioBSP fingerprint SDK: only the members 002_PortalPluginsManager calls.
// The scanner's behaviour is written by the fingerprint issue.
using System;

namespace NITGEN.SDK.NBioBSP
{
    public class NBioAPI
    {
        public class Type
        {
            public class DEVICE_ID
            {
                public const short NONE = 0;
                public const short AUTO = 255;
            }

            public class HFIR
            {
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
                MINCONV_TYPE_FDP = 0,
                MINCONV_TYPE_FDU = 1,
                MINCONV_TYPE_FDA = 2,
                MINCONV_TYPE_OLD_FDA = 3,
                MINCONV_TYPE_FDAC = 4
            }
        }

        public class Error
        {
            public const uint NONE = 0;

            public static string GetErrorDescription(uint errorCode) { throw new NotImplementedException(); }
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

            public uint NBioBSPToFDx(Type.HFIR fir, out EXPORT_DATA exportData, Type.MINCONV_DATA_TYPE type) { throw new NotImplementedException(); }
        }

        public uint OpenDevice(short deviceId) { throw new NotImplementedException(); }

        public uint CloseDevice(short deviceId) { throw new NotImplementedException(); }

        public uint GetInitInfo(out Type.INIT_INFO_0 initInfo) { throw new NotImplementedException(); }

        public uint SetInitInfo(Type.INIT_INFO_0 initInfo) { throw new NotImplementedException(); }

        public void GetVersion(out Type.VERSION version) { throw new NotImplementedException(); }

        public uint Enroll(ref Type.HFIR storedTemplate, out Type.HFIR newTemplate, Type.FIR_PAYLOAD payload, int timeout, Type.HFIR auditData, Type.WINDOW_OPTION windowOption) { throw new NotImplementedException(); }
    }
}
