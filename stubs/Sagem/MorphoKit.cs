// Stand-in for the fingerprint template kit (Sagem.MorphoKit): only the members
// 002_PortalPluginsManager calls. It counts the scanners of the acquisition stand-in and
// converts and compresses the templates that stand-in makes (layout in FingerTemplate.cs).
using System;
using FingerprintStandIn;
using FingerSensor;

namespace Sagem.MorphoKit
{
    public enum TemplateFormat
    {
        FMR_V2011,
        MORPHO_PK_MAT
    }

    public class AcquisitionDevice
    {
        /// <summary>
        /// 1 while the scanner's input folder exists, else 0.
        /// </summary>
        public int GetNumberOfDevices()
        {
            return Sensor.Plugged("morpho") ? 1 : 0;
        }
    }

    public class Converter
    {
        /// <summary>
        /// The same points in the other format (FMR: ISO_19794_2_FMR, PK_MAT: PKMAT). These
        /// templates hold one view, so index must be 0.
        /// </summary>
        public byte[] Convert(byte[] template, TemplateFormat from, byte index, TemplateFormat to)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            FingerTemplate decoded = FingerTemplate.Decode(template);
            decoded.Format = to == TemplateFormat.FMR_V2011 ? 4 : 1;
            decoded.Flags &= ~FingerTemplate.Compressed;
            return decoded.Encode();
        }
    }

    public class TemplateCompressor
    {
        /// <summary>
        /// Exactly maxSize bytes: the strongest points that fit, 3 bytes each.
        /// </summary>
        public byte[] Compress(byte[] template, int maxSize)
        {
            if (maxSize < 8)
                throw new ArgumentOutOfRangeException("maxSize");
            FingerTemplate decoded = FingerTemplate.Decode(template);
            decoded.Flags |= FingerTemplate.Compressed;
            return decoded.Encode(maxSize);
        }
    }
}
