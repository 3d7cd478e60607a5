using System.Windows.Forms;
using PortalPluginsManager.Models;

namespace PortalPluginsManager
{
    /// <summary>
    /// Captures one finger on the Morpho scanner. Written by the Morpho issue.
    /// </summary>
    public class MorphoCaptureForm : Form
    {
        public MorphoCaptureForm(string templateFormatType, bool consolidation, int liveQualityThreshold, string coderAlgorithmType, bool juvenileMode, bool acceptBadQualityEnrollment, bool compressed, int compressedSize, BiometricFingerPosition finger, BioEnrollDevice device)
        {
            Name = "MorphoCaptureForm";
        }

        public string MorphoTemplate { get; private set; } = "";
    }
}
