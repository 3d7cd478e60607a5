// Stand-in for the Control iD fingerprint SDK (CIDBio): only the members 002_PortalPluginsManager calls.
// The scanner's behaviour is written by the fingerprint issue.
using System;

namespace ControliD
{
    /// <summary>
    /// Negative values are errors, positive values warnings.
    /// </summary>
    public enum RetCode
    {
        RET_OK = 0,
        RET_ALREADY_INIT = 1,
        ERROR_UNKNOWN = -1,
        ERROR_NOT_INIT = -2,
        ERROR_NO_DEVICE = -3,
        ERROR_CAPTURE_TIMEOUT = -4
    }

    public class CIDBio
    {
        public static RetCode Init() { throw new NotImplementedException(); }

        public static RetCode Terminate() { throw new NotImplementedException(); }

        public static string GetErrorMessage(RetCode code) { throw new NotImplementedException(); }

        public RetCode GetDeviceInfo(out string version, out string serialNumber, out string model) { throw new NotImplementedException(); }

        public RetCode CaptureImageAndTemplate(out string template, out byte[] imageBuf, out uint width, out uint height, out int quality) { throw new NotImplementedException(); }
    }
}
