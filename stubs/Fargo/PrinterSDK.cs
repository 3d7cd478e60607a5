// Stand-in for the card printer SDK (Fargo.PrinterSDK): only the members 002_PortalPluginsManager calls.
// The printer's behaviour is written by the card printing issue.
using System;

namespace Fargo.PrinterSDK
{
    public enum Station
    {
        Station1,
        MIFARE
    }

    public enum StationStatus
    {
        Empty,
        Occupied
    }

    public enum CurrentActivity
    {
        Idle,
        Ready,
        Dock,
        Print
    }

    public class Movement
    {
        public Movement(string printerName) { }

        public void MoveTo(Station station, int mode) { throw new NotImplementedException(); }
    }

    public class PrinterInfo
    {
        public PrinterInfo(string printerName) { }

        public StationStatus StationStatus(Station station) { throw new NotImplementedException(); }

        public CurrentActivity CurrentActivity() { throw new NotImplementedException(); }
    }
}
