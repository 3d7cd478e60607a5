// Stand-in for the card reader maker's secure-session library (SecureChannel): only the members
// 002_PortalPluginsManager calls. Its envelope is written by the card reader issue.
using System;

namespace PortalPluginsManager.HID
{
    public class SecureChannel
    {
        public bool secureSessionActive { get; set; }
        public bool debugDisplayEncryptedData { get; set; }

        public void InitAuth(byte[] command, ref int commandLen) { throw new NotImplementedException(); }

        public void ContAuth1(byte[] response, int responseLen, byte[] command, ref int commandLen) { throw new NotImplementedException(); }

        public bool ContAuth2(byte[] response, int responseLen) { throw new NotImplementedException(); }

        public void EncodeSecure(string plainHex, byte[] command, ref int commandLen) { throw new NotImplementedException(); }

        public bool DecodeSecure(byte[] response, int responseLen, byte[] plain, ref int plainLen) { throw new NotImplementedException(); }

        public bool GetPacsCommand(byte[] command, ref int commandLen) { throw new NotImplementedException(); }

        public void GetPacsResponse(byte[] response, int responseLen, byte[] plain, ref int plainLen) { throw new NotImplementedException(); }

        public void GetTerminateCommand(byte[] command, ref int commandLen) { throw new NotImplementedException(); }

        public bool CheckTerminateResponse(byte[] response, int responseLen) { throw new NotImplementedException(); }
    }
}
