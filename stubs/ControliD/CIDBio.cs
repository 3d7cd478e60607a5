// Stand-in for the Control iD fingerprint SDK (CIDBio): only the members 002_PortalPluginsManager calls.
// One scanner, plugged in while the folder $PORTAL_DEVICES/controlid/ exists; the finger on it is an
// image file there (several take turns, one per capture). A capture waits up to 15 s for a finger and
// returns its grey image, its quality and its template (Base64 text).
using System;
using System.Threading;
using FingerSensor;

namespace ControliD
{
    /// <summary>
    /// Negative values are errors, positive values warnings.
    /// </summary>
    public enum RetCode
    {
        RET_OK = 0,
        RET_ALREADY_INIT = 1,
        ERROR_NOT_INIT = -2,
        ERROR_NO_DEVICE = -3,
        ERROR_CAPTURE_TIMEOUT = -4
    }

    public class CIDBio
    {
        private const string Device = "controlid";
        private const int CaptureTimeout = 15000;
        private static volatile bool initialized;

        /// <summary>
        /// Loads the library; calling it again while loaded is harmless.
        /// </summary>
        public static RetCode Init()
        {
            initialized = true;
            return RetCode.RET_OK;
        }

        public static RetCode Terminate()
        {
            if (!initialized)
                return RetCode.ERROR_NOT_INIT;
            initialized = false;
            return RetCode.RET_OK;
        }

        public static string GetErrorMessage(RetCode code)
        {
            switch (code)
            {
                case RetCode.ERROR_NOT_INIT: return "Library not initialised";
                case RetCode.ERROR_NO_DEVICE: return "No fingerprint reader connected";
                case RetCode.ERROR_CAPTURE_TIMEOUT: return "No finger placed on the reader in time";
                default: return code.ToString();
            }
        }

        private static RetCode Ready()
        {
            return !initialized ? RetCode.ERROR_NOT_INIT : !Sensor.Plugged(Device) ? RetCode.ERROR_NO_DEVICE : RetCode.RET_OK;
        }

        public RetCode GetDeviceInfo(out string version, out string serialNumber, out string model)
        {
            RetCode ret = Ready();
            Version v = typeof(CIDBio).Assembly.GetName().Version;
            version = ret == RetCode.RET_OK ? v.Major + "." + v.Minor : "";
            serialNumber = ret == RetCode.RET_OK ? Sensor.Serial(Device) : "";
            model = ret == RetCode.RET_OK ? "USB fingerprint reader" : "";
            return ret;
        }

        public RetCode CaptureImageAndTemplate(out string template, out byte[] imageBuf, out uint width, out uint height, out int quality)
        {
            template = "";
            imageBuf = new byte[0];
            width = height = 0;
            quality = 0;
            DateTime end = DateTime.Now.AddMilliseconds(CaptureTimeout);
            Finger finger;
            while (true)
            {
                RetCode ret = Ready();
                if (ret != RetCode.RET_OK)
                    return ret;
                if ((finger = Sensor.Present(Device)) != null)
                    break;
                if (DateTime.Now >= end)
                    return RetCode.ERROR_CAPTURE_TIMEOUT;
                Thread.Sleep(200);
            }
            Sensor.Lift(Device);
            template = Convert.ToBase64String(finger.Template);
            imageBuf = finger.Grey;
            width = (uint)finger.Width;
            height = (uint)finger.Height;
            quality = finger.Quality;
            return RetCode.RET_OK;
        }
    }
}
