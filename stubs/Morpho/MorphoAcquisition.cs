// Stand-in for the fingerprint acquisition SDK (Morpho.MorphoAcquisition): only the members
// 002_PortalPluginsManager calls. The scanner sees the finger images put in its input folder
// (stubs/FingerSensor, device "morpho") and computes the template and quality from the image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FingerprintStandIn;
using FingerSensor;

namespace Morpho.MorphoAcquisition
{
    /// <summary>
    /// Values 0..8 in the order of Models.MorphoFormatEnum, which the code casts by value.
    /// </summary>
    public enum TemplateFormat
    {
        CFV = 0,
        PKMAT = 1,
        PKCOMPV2 = 2,
        ANSI_378 = 3,
        ISO_19794_2_FMR = 4,
        ISO_19794_2_Card_Format_Normal_Size = 5,
        ISO_19794_2_Card_Format_Compact_Size = 6,
        PK_FVP = 7,
        PKLITE = 8,
        MORPHO_NO_PK_FFD = 9
    }

    public enum CoderAlgorithm
    {
        V6,
        V9,
        V10,
        EmbeddedCoder
    }

    public enum EnrollStatus
    {
        OK,
        BadQuality,
        Timeout,
        Cancelled
    }

    public delegate void LiveImageEventHandler(byte[] image, int width, int height, int resolution);
    public delegate void EnrolmentEventHandler(int acquisition);

    /// <summary>
    /// One scanner. Enroll waits for the finger (an image in the input folder), takes it off the
    /// scanner (the file is removed) and answers with the template of the format asked.
    /// </summary>
    public class FingerScanner
    {
        private volatile bool cancelled;

        public TemplateFormat TemplateFormat { get; set; } = TemplateFormat.PKCOMPV2;
        public CoderAlgorithm CoderAlgorithm { get; set; } = CoderAlgorithm.V10;
        public bool Consolidation { get; set; }
        public bool JuvenileMode { get; set; }
        public bool AcceptBadQuality { get; set; }
        public int QualityThreshold { get; set; }
        public int Timeout { get; set; } = 30000;

        public event LiveImageEventHandler LiveImageEvent;
        public event EnrolmentEventHandler EnrolmentEvent;

        /// <summary>
        /// The names of the scanners plugged in: the input folder's name while it exists.
        /// </summary>
        public static IList<string> GetDevices()
        {
            return Sensor.Plugged("morpho") ? new[] { "morpho" } : new string[0];
        }

        public FingerScanner(string device)
        {
            if (!GetDevices().Contains(device))
                throw new InvalidOperationException("Device " + device + " is not connected");
        }

        /// <summary>
        /// Waits up to Timeout for the finger, until CancelAcquisition. A quality under
        /// QualityThreshold fails unless AcceptBadQuality.
        /// </summary>
        public EnrollStatus Enroll(string finger, out byte[] template, out int quality)
        {
            template = null;
            quality = 0;
            cancelled = false;
            DateTime end = DateTime.Now.AddMilliseconds(Timeout);
            Finger image = null;
            while (image == null)
            {
                if (cancelled)
                    return EnrollStatus.Cancelled;
                if (DateTime.Now > end)
                    return EnrollStatus.Timeout;
                // The image named after the finger (RIGHT_INDEX.png), else the first; one still
                // being written is read again on the next pass.
                string[] files = Sensor.Files("morpho");
                string file = files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), finger, StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault();
                image = file == null ? null : Sensor.Read(file);
                if (image != null)
                    File.Delete(file);
                else
                    Thread.Sleep(100);
            }

            LiveImageEvent?.Invoke(image.Grey, image.Width, image.Height, 500);
            for (int i = 1; i <= (Consolidation ? 3 : 1); i++)
                EnrolmentEvent?.Invoke(i);

            FingerTemplate features = FingerTemplate.Extract(image.Grey, image.Width, image.Height, (int)CoderAlgorithm, JuvenileMode, Consolidation);
            quality = features.Quality;
            if (quality < QualityThreshold && !AcceptBadQuality)
                return EnrollStatus.BadQuality;
            features.Format = (int)TemplateFormat;
            template = features.Encode();
            return EnrollStatus.OK;
        }

        public void CancelAcquisition()
        {
            cancelled = true;
        }
    }
}
