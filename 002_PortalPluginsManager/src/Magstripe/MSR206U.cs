using System;

namespace PortalPluginsManager.Magstripe
{
    /// <summary>
    /// The magstripe encoder's serial command set. Its commands are written by the magstripe issue.
    /// </summary>
    public class MSR206U : IDisposable
    {
        public enum ERASE_TRACKS
        {
            ERASE_CARD_TRACKS1_2_3
        }

        private bool disposed;

        public bool IsDisposed { get { return disposed; } }

        public MagStripeStatus.magStripeStatus MagAPIState { get; set; }

        public bool Init_Comms() { throw new NotImplementedException(); }

        public string[] Read_Data() { throw new NotImplementedException(); }

        public void Write_Data(string track1, string track2, string track3) { throw new NotImplementedException(); }

        public string Erase_Data(ERASE_TRACKS tracks) { throw new NotImplementedException(); }

        public bool Set_HiLoCo(bool high) { throw new NotImplementedException(); }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
