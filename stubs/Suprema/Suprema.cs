// Stand-in for the Suprema fingerprint scanner SDK: only the members 002_PortalPluginsManager calls.
// The scanner's behaviour is written by the fingerprint issue.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Suprema
{
    public enum UFS_STATUS
    {
        UFS_OK = 0,
        UFS_ERROR = -1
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
        public UFScannerManager(ISynchronizeInvoke owner) { }

        public event UFS_SCANNER_PROC ScannerEvent;

        public List<UFScanner> Scanners { get; } = new List<UFScanner>();

        public UFS_STATUS Init() { throw new NotImplementedException(); }

        public UFS_STATUS Uninit() { throw new NotImplementedException(); }
    }

    public class UFScanner
    {
        public event UFS_CAPTURE_PROC CaptureEvent;

        public string Serial { get; set; }
        public int nTemplateType { get; set; }
        public int Timeout { get; set; }
        public bool IsCapturing { get; set; }

        public UFS_STATUS ClearCaptureImageBuffer() { throw new NotImplementedException(); }

        public UFS_STATUS StartCapturing() { throw new NotImplementedException(); }

        public UFS_STATUS AbortCapturing() { throw new NotImplementedException(); }

        public UFS_STATUS Extract(byte[] template, out int templateSize, out int enrollQuality) { throw new NotImplementedException(); }

        public void DrawCaptureImageBuffer(Graphics g, Rectangle rect, bool core) { throw new NotImplementedException(); }

        public static UFS_STATUS GetErrorString(UFS_STATUS status, out string errorString) { throw new NotImplementedException(); }
    }
}
