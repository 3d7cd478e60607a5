// Stand-in for the Sagem MorphoKit SDK: only the members 002_PortalPluginsManager calls.
// The scanner's behaviour is written by the Morpho issue.
using System;

namespace Sagem.MorphoKit
{
    public enum TemplateFormat
    {
        FMR_V2011,
        MORPHO_PK_MAT
    }

    public class AcquisitionDevice
    {
        public int GetNumberOfDevices() { throw new NotImplementedException(); }
    }

    public class Converter
    {
        public byte[] Convert(byte[] template, TemplateFormat from, byte index, TemplateFormat to) { throw new NotImplementedException(); }
    }

    public class TemplateCompressor
    {
        public byte[] Compress(byte[] template, int maxSize) { throw new NotImplementedException(); }
    }
}
