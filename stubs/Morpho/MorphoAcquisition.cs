// Stand-in for the fingerprint acquisition SDK (Morpho.MorphoAcquisition): only the members
// 002_PortalPluginsManager calls. The scanner sees the finger images put in its input folder
// (FingerTemplate.ScannerFolder) and computes the template and quality from the image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FingerprintStandIn;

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
            return Directory.Exists(FingerTemplate.ScannerFolder) ? new[] { Path.GetFileName(FingerTemplate.ScannerFolder) } : new string[0];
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
            byte[] grey = null;
            int width = 0, height = 0;
            while (grey == null)
            {
                if (cancelled)
                    return EnrollStatus.Cancelled;
                if (DateTime.Now > end)
                    return EnrollStatus.Timeout;
                string file = FingerTemplate.FindImage(finger);
                try
                {
                    if (file != null)
                    {
                        grey = FingerTemplate.ReadImage(file, out width, out height);
                        File.Delete(file);
                    }
                }
                catch (Exception)
                {
                    // Still being written: read it again on the next pass.
                    grey = null;
                }
                if (grey == null)
                    Thread.Sleep(100);
            }

            LiveImageEvent?.Invoke(grey, width, height, 500);
            for (int i = 1; i <= (Consolidation ? 3 : 1); i++)
                EnrolmentEvent?.Invoke(i);

            FingerTemplate features = FingerTemplate.Extract(grey, width, height, (int)CoderAlgorithm, JuvenileMode, Consolidation);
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
