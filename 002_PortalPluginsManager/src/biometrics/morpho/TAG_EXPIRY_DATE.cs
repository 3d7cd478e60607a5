/*
 * Builds the "0A" tag for an expiry time held as 24 hex digits: six 4-digit fields for year,
 * month, day, hour, minute and second. The value is sent only if it is at least 24 characters
 * long, not all zeros, and read by ParseDate as later than the current UTC time. Every other case
 * gets the all-zero form from GetNoTAG_EXPIRY_DATE, so either way the tag carries a 12-byte value.
 */
using System;
using System.Linq;

namespace PortalPluginsManager.biometrics.morpho
{
    public class TAG_EXPIRY_DATE
    {
        private static String TAG_EXPIRY_DATE_TLV = "0A";
        private static int maxLength = 12;

        public static string GetTAG_EXPIRY_DATE(String EXPIRY_DATE)
        {
            string response = string.Empty;

            // The length test also keeps ParseDate from reading past the end of the string, since
            // its last field ends at character 24.
            if (EXPIRY_DATE.Length > 23 && EXPIRY_DATE != "000000000000000000000000")
            {
                if (ParseDate(EXPIRY_DATE))
                {
                    // The hex digits are the bytes of the date, cut to its 12 below, as in the
                    // empty form.
                    byte[] toBeSentExpiryDate = Utils.HexEncoding.stringToBytes(EXPIRY_DATE);
                    if (toBeSentExpiryDate.Length > maxLength)
                    {
                        toBeSentExpiryDate = toBeSentExpiryDate.Take(maxLength).ToArray();
                    }

                    string TAGExpiryDate = "";
                    for (int i = 0; i < toBeSentExpiryDate.Length; i++)
                    {
                        int num = Convert.ToInt32(toBeSentExpiryDate[i]);
                        string hex = num.ToString("X2");
                        TAGExpiryDate += hex;
                    }
                    response = TAG_EXPIRY_DATE_TLV + TLV.formatLengthLittleEndian(toBeSentExpiryDate.Length) + TAGExpiryDate;
                }
                else
                {
                    response = GetNoTAG_EXPIRY_DATE();
                }
            }
            else
            {
                response = GetNoTAG_EXPIRY_DATE();
            }
            return response;
        }

        /// <summary>
        /// Gives "0A" + "0C00" + 24 zeros, with the length 12 written little-endian.
        /// </summary>
        public static string GetNoTAG_EXPIRY_DATE()
        {
            string response = TAG_EXPIRY_DATE_TLV + TLV.formatLengthLittleEndian(12)
                        + "000000000000000000000000";
            return response;
        }

        /// <summary>
        /// Each 4-digit group is read as a hex number, so "000C" becomes 12, and the parts are
        /// joined into an ISO-like text for DateTime.TryParse. An impossible value such as month 13
        /// fails to parse and returns false, while non-hex characters make int.Parse throw, which
        /// is not caught here. The parsed time has no zone, and DateTime comparison ignores Kind,
        /// so it is compared with UtcNow as if it were UTC.
        /// </summary>
        public static bool ParseDate(string dateValue)
        {
            bool reply = false;

            DateTime now = DateTime.UtcNow;

            String inputDate = dateValue.Substring(0, 4);

            int year = int.Parse(dateValue.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
            int month = int.Parse(dateValue.Substring(4, 4), System.Globalization.NumberStyles.HexNumber);
            int day = int.Parse(dateValue.Substring(8, 4), System.Globalization.NumberStyles.HexNumber);
            int hrs = int.Parse(dateValue.Substring(12, 4), System.Globalization.NumberStyles.HexNumber);
            int min = int.Parse(dateValue.Substring(16, 4), System.Globalization.NumberStyles.HexNumber);
            int sec = int.Parse(dateValue.Substring(20, 4), System.Globalization.NumberStyles.HexNumber);
            string newdateValue = year.ToString() + '-' + month.ToString() + '-' + day.ToString() + 'T' + hrs.ToString("00") + ':' + min.ToString("00") + ':' + sec.ToString("00");
            DateTime ValueDate;
            if (DateTime.TryParse(newdateValue, out ValueDate))
            {
                if (ValueDate > now)
                {
                    reply = true;
                }
            }
            return reply;
        }
    }
}
