/*
 * Supplies fixed sample values for dev mode: a filled PACSData record and ten fingerprint template
 * strings, one per finger. All template strings are built from one shared data string and differ
 * only in quality and finger.
 */
using PortalPluginsManager.Models;

namespace PortalPluginsManager.Messages
{
    public partial class DevModeMessages
    {
        /// <summary>
        /// Builds a new PACSData on each call, so a caller can change the returned object without
        /// affecting later calls. The values are literals set side by side, and nothing checks that
        /// they agree with one another.
        /// </summary>
        private static PACSData getPacsDevData() 
        {
            PACSData returnData = new PACSData();

            returnData.PACSMessage = "Success";
            returnData.PACS = "11454911064";
            returnData.Portal_Card_Type = PortalCardTypes.GENERAL_13_56_MHZ;
            returnData.CID_FC = "21848";
            returnData.CardNumber = "266840";
            returnData.DetectedCardType = HID.CardBitLengthCheckEnum.H10302_37BIT;
            returnData.rawPacsDataNumberFullParity = "22909822128";
            returnData.rawPacsDataHex = "5558824B0";
            returnData.rawBits = 37;
            returnData.readType = ReadType.PACS;
            returnData.cardType = CardType.Seos;

            return returnData;
        }

        /// <summary>
        /// Declared before the template fields because static initializers in one file run in text
        /// order. Moved below them, it would still be null while they are built, and concatenating
        /// null adds nothing, so each template would have an empty ":data=" segment.
        /// </summary>
        public static string morphoDummyTemplate = "0221006262FF808086848F9E758F78AA759761AB488C3A8D5E7D7274706C7257D281C29E9B63B170C493958392908C9A5";
        /// <summary>
        /// Each template is colon-separated key=value pairs, with an empty segment before the first
        /// colon and enrollForDeviceType= left empty at the end. The value is fixed at type
        /// initialization, so reassigning morphoDummyTemplate later does not change it.
        /// </summary>
        public static string morphoTemplateLittleLeft = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=97:finger=LEFT_LITTLE:enrollForDeviceType="
        ;
        public static string morphoTemplateRingLeft = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=107:finger=LEFT_RING:enrollForDeviceType="
        ;
        public static string morphoTemplateMiddleLeft = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=131:finger=LEFT_MIDDLE:enrollForDeviceType="
        ;
        public static string morphoTemplateIndexLeft = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=136:finger=LEFT_INDEX:enrollForDeviceType="
        ;
        public static string morphoTemplateThumbLeft = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=138:finger=LEFT_THUMB:enrollForDeviceType="
        ;
        public static string morphoTemplateLittleRight = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=115:finger=RIGHT_LITTLE:enrollForDeviceType="
        ;
        public static string morphoTemplateRingRight = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=133:finger=RIGHT_RING:enrollForDeviceType="
        ;
        public static string morphoTemplateMiddleRight = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=154:finger=RIGHT_MIDDLE:enrollForDeviceType="
        ;
        public static string morphoTemplateIndexRight = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=124:finger=RIGHT_INDEX:enrollForDeviceType="
        ;
        /// <summary>
        /// templateQuality differs for each finger, from 97 for LEFT_LITTLE up to 154 for
        /// RIGHT_MIDDLE; no code here reads or checks these numbers.
        /// </summary>
        public static string morphoTemplateThumbRight = ":data="
        + morphoDummyTemplate
        + ":formatType=PKCOMPV2:templateQuality=112:finger=RIGHT_THUMB:enrollForDeviceType="
        ;
    }
}
