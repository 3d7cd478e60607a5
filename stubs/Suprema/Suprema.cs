// Stand-in for the Suprema fingerprint scanner SDK: only the members 002_PortalPluginsManager calls.
// One scanner, plugged in while the folder $PORTAL_DEVICES/suprema/ exists; the finger on it is an
// image file there (several take turns, the next one after each accepted capture). Capturing runs on
// a worker thread that raises CaptureEvent with a frame every 200 ms until the callback returns 0
// (accepted), AbortCapturing is called or Timeout ms have passed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using FingerSensor;

namespace Suprema
{
    public enum UFS_STATUS
    {
        UFS_OK = 0,
        UFS_ERR_NO_SCANNER = -211,
        UFS_ERR_NO_FINGER = -301,
        UFS_ERR_TEMPLATE_TOO_SMALL = -302
    }

    public class UFScannerManagerScannerEventArgs : EventArgs
    {
        public bool SensorOn { get; set; }
    }

    public delegate void UFS_SCANNER_PROC(object sender, UFScannerManagerScannerEventArgs e);

    public class UFScannerCaptureEventArgs : EventArgs
    {
        public bool FingerOn { get; set; }
        public Bitmap ImageFrame { get; set; }
    }

    public delegate int UFS_CAPTURE_PROC(object sender, UFScannerCaptureEventArgs e);

    public class UFScannerManager
    {
        internal const string Device = "suprema";

        public UFScannerManager(ISynchronizeInvoke owner) { }

        public event UFS_SCANNER_PROC ScannerEvent;

        public List<UFScanner> Scanners { get; } = new List<UFScanner>();

        /// <summary>
        /// Lists the scanners plugged in: the one scanner when its folder exists.
        /// </summary>
        public UFS_STATUS Init()
        {
            Scanners.Clear();
            if (Sensor.Plugged(Device))
                Scanners.Add(new UFScanner { Serial = Sensor.Serial(Device) });
            return UFS_STATUS.UFS_OK;
        }

        public UFS_STATUS Uninit()
        {
            foreach (UFScanner scanner in Scanners)
                scanner.AbortCapturing();
            Scanners.Clear();
            return UFS_STATUS.UFS_OK;
        }
    }

    public class UFScanner
    {
        private const int FramePeriod = 200;
        private readonly object sync = new object();
        private volatile bool abort;
        private Finger frame;

        public event UFS_CAPTURE_PROC CaptureEvent;

        public string Serial { get; set; }
        public int nTemplateType { get; set; }
        public int Timeout { get; set; }
        public bool IsCapturing { get; private set; }

        public UFS_STATUS ClearCaptureImageBuffer()
        {
            lock (sync)
                frame = null;
            return UFS_STATUS.UFS_OK;
        }

        public UFS_STATUS StartCapturing()
        {
            lock (sync)
            {
                if (!Sensor.Plugged(UFScannerManager.Device))
                    return UFS_STATUS.UFS_ERR_NO_SCANNER;
                IsCapturing = true;
                abort = false;
            }
            new Thread(Capture) { IsBackground = true, Name = "Suprema capture" }.Start();
            return UFS_STATUS.UFS_OK;
        }

        private void Capture()
        {
            DateTime end = DateTime.Now.AddMilliseconds(Timeout);
            while (!abort && DateTime.Now < end)
            {
                Finger finger = Sensor.Present(UFScannerManager.Device);
                lock (sync)
                    frame = finger;
                var args = new UFScannerCaptureEventArgs { FingerOn = finger != null, ImageFrame = finger != null ? finger.ToBitmap() : new Bitmap(160, 200) };
                UFS_CAPTURE_PROC handler = CaptureEvent;
                if (!abort && handler != null && handler(this, args) == 0)
                {
                    Sensor.Lift(UFScannerManager.Device);
                    break;
                }
                Thread.Sleep(FramePeriod);
            }
            lock (sync)
                IsCapturing = false;
        }

        /// <summary>
        /// Stops the capture thread; IsCapturing is false on return and no new frame
        /// is raised after it.
        /// </summary>
        public UFS_STATUS AbortCapturing()
        {
            lock (sync)
            {
                abort = true;
                IsCapturing = false;
            }
            return UFS_STATUS.UFS_OK;
        }

        /// <summary>
        /// The template of the finger in the last frame, with its quality.
        /// </summary>
        public UFS_STATUS Extract(byte[] template, out int templateSize, out int enrollQuality)
        {
            templateSize = 0;
            enrollQuality = 0;
            Finger finger;
            lock (sync)
                finger = frame;
            if (finger == null)
                return UFS_STATUS.UFS_ERR_NO_FINGER;
            if (template.Length < finger.Template.Length)
                return UFS_STATUS.UFS_ERR_TEMPLATE_TOO_SMALL;
            Array.Copy(finger.Template, template, finger.Template.Length);
            templateSize = finger.Template.Length;
            enrollQuality = finger.Quality;
            return UFS_STATUS.UFS_OK;
        }

        public void DrawCaptureImageBuffer(Graphics g, Rectangle rect, bool core)
        {
            Finger finger;
            lock (sync)
                finger = frame;
            if (finger != null)
                using (Bitmap bmp = finger.ToBitmap())
                    g.DrawImage(bmp, rect);
        }

        public static UFS_STATUS GetErrorString(UFS_STATUS status, out string errorString)
        {
            errorString = status.ToString();
            return UFS_STATUS.UFS_OK;
        }
    }
}
