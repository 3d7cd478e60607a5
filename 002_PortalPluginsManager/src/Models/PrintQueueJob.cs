/*
 * Describes one queued card print job: its name, job type, ID, front and back images, magnetic
 * encoding message and status. The constructor with arguments fills all seven values at once,
 * while the empty constructor leaves them at their defaults for callers to fill through the
 * properties. Each lower-camel public property reads and writes its private PascalCase backing
 * field directly, with no checks. Images are stored by reference, so the job shares the caller's
 * Image objects.
 */
using PortalPluginsManager.Models;
using PortalPluginsManager.Printing;
using System.Drawing;
using System.Drawing.Printing;
using System.Net.Sockets;

namespace PortalPluginsManager.Models
{
    public class PrintQueueJob
    {
        /// <summary>
        /// Arguments go straight into the backing fields; null images or a null message are kept as
        /// given.
        /// </summary>
        public PrintQueueJob(string printJobName,
                      FargoPrintJobTypeEnum printJobType,
                      int masterID,
                      Image cardFrontImage,
                      Image cardBackImage,
                      string magEncodeMsg,
                      FargoPrintStatus printJobStatus)
        {
            PrintJobName = printJobName;
            PrintJobType = printJobType;
            MasterID = masterID;
            CardFrontImage = cardFrontImage;
            CardBackImage = cardBackImage;
            MagEncodeMsg = magEncodeMsg;
            PrintJobStatus = printJobStatus;
        }

        /// <summary>
        /// Leaves the strings and images null, masterID at 0 and both enums at their zero values.
        /// </summary>
        public PrintQueueJob()
        {
        }
        #region PublicProperties
        public string printJobName
        {
            get
            {
                return PrintJobName;
            }
            set
            {
                PrintJobName = value;
            }
        }

        public FargoPrintJobTypeEnum printJobType
        {
            get
            {
                return PrintJobType;
            }
            set
            {
                PrintJobType = value;
            }
        }

        public int masterID
        {
            get
            {
                return MasterID;
            }
            set
            {
                MasterID = value;
            }
        }

        /// <summary>
        /// The getter returns the stored Image instance itself, so disposing or changing it
        /// elsewhere also changes what this job holds.
        /// </summary>
        public Image cardFrontImage
        {
            get
            {
                return CardFrontImage;
            }
            set
            {
                CardFrontImage = value;
            }
        }

        public Image cardBackImage
        {
            get
            {
                return CardBackImage;
            }
            set
            {
                CardBackImage = value;
            }
        }

        public string magEncodeMsg
        {
            get
            {
                return MagEncodeMsg;
            }
            set
            {
                MagEncodeMsg = value;
            }
        }
     
        public FargoPrintStatus printJobStatus
        {
            get
            {
                return PrintJobStatus;
            }
            set
            {
                PrintJobStatus = value;
            }
        }
        #endregion public properties
        #region PrivateProperties
        /// <summary>
        /// These fields back the properties above and differ from them only in case.
        /// </summary>
        private string PrintJobName;
        private FargoPrintStatus PrintJobStatus;
        private FargoPrintJobTypeEnum PrintJobType;
        private int MasterID;
        private Image CardFrontImage;
        private Image CardBackImage;
        private string MagEncodeMsg;
        #endregion privateProperties
    }
}
