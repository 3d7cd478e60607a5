/*
 * Turns numeric result codes from the contactless card writer into text through two separate
 * lookups, and callers pick one. CodeToMessage switches on the code read as unsigned and returns
 * messages that end in a period, falling back to "Unknown Error.". getErrorMessage compares the
 * signed value directly and returns the same wording without the period, falling back to "Unknown
 * Error". The class holds no state, so the two methods can be called in any order.
 */
using System;
using System.Linq;

namespace PortalPluginsManager.Messages
{
    /// <summary>
    /// Maps card writer result codes to readable messages. Both methods cover the same
    /// 0x80040201-0x80040213 range; only getErrorMessage also knows 0 and 0x80040214.
    /// </summary>
    public class ContactlessCardAPICodeMessages
    {
        public static string CodeToMessage(int errorCode)
        {
            // The default is replaced only when a case matches, so any code outside the table,
            // including 0, comes back as this text. getErrorMessage returns "Success" for 0
            // instead.
            string szMessage = "Unknown Error.";

            // Casting to uint lets the negative HRESULT-style int match the hex case labels; for
            // example, -2147220991 becomes 0x80040201.
            switch ((uint)errorCode)
            {
                // The case labels run consecutively from 0x80040201 through 0x80040213. A new code
                // needs a case here and a matching branch in getErrorMessage, or the two methods
                // will give different answers for it.
                case 0x80040201:
                    szMessage = "Cannot load dll plugin for answered card.";
                    break;
                case 0x80040202:
                    szMessage = "Unknown card writer.";
                    break;
                case 0x80040203:
                    szMessage = "Plugin dll has a bad interface.";
                    break;
                case 0x80040204:
                    szMessage = "Cannot connect to card writer.";
                    break;
                case 0x80040205:
                    szMessage = "Cannot write data into contactless card.";
                    break;
                case 0x80040206:
                    szMessage = "No card writer has been selected.";
                    break;
                case 0x80040207:
                    szMessage = "Bad variant type for a buffer.";
                    break;
                case 0x80040208:
                    szMessage = "No more elements in card buffer.";
                    break;
                case 0x80040209:
                    szMessage = "Bad buffer type.";
                    break;
                case 0x8004020A:
                    szMessage = "Failed to authenticate.";
                    break;
                case 0x8004020B:
                    szMessage = "No card on contactless card writer.";
                    break;
                case 0x8004020C:
                    szMessage = "Buffer too large.";
                    break;
                case 0x8004020D:
                    szMessage = "Cannot change card key.";
                    break;
                case 0x8004020E:
                    szMessage = "Cannot configure writer.";
                    break;
                case 0x8004020F:
                    szMessage = "Cannot load keys into writer.";
                    break;
                case 0x80040210:
                    szMessage = "Cannot read key file.";
                    break;
                case 0x80040211:
                    szMessage = "Cannot read buffer from contactless card.";
                    break;
                case 0x80040212:
                    szMessage = "Cannot perform another operation while trying to read a card.";
                    break;
                case 0x80040213:
                    szMessage = "Invalid parameter.";
                    break;
            }

            // Returned with its trailing period, which is one visible difference from
            // getErrorMessage's string for the same code.
            return szMessage;
        }

        /// <summary>
        /// The same table written as signed decimals: -2147220991 is 0x80040201, and each step of
        /// +1 is the next code. Messages here have no trailing period.
        /// </summary>
        public static string getErrorMessage(int code)
        {
            // Zero is checked first and answered with "Success"; CodeToMessage has no case for it.
            if (code == 0)
            {
                return "Success";
            }
            else if (code == -2147220985)
            {
                // The branches are not in code order: 0x80040207 and 0x80040208 are tested before
                // 0x80040201. Every compared value is distinct, so the order changes no result.
                return "Bad variant type for a buffer"; 
            } 
            else if (code == -2147220984)
            {
                return "No more elements in card buffer";
            }
            else if (code == -2147220991)
            {
                return "Cannot load dll plugin for answered card";
            }
            else if (code == -2147220990)
            {
                return "Unknown card writer";
            }
            else if (code == -2147220989)
            {
                return "Plugin dll has a bad interface";
            }
            else if (code == -2147220988)
            {
                return "Cannot connect to card writer";
            }
            else if (code == -2147220987)
            {
                return "Cannot write data into contactless card";
            } 
            else if (code == -2147220986)
            {
                return "No card writer has been selected";
            }
            else if (code == -2147220983)
            {
                return "Bad buffer type"; 
            } 
            else if (code == -2147220982)
            {
                return "Failed to authenticate";
            }
            else if (code == -2147220981)
            {
                return "No card on contactless card writer";
            }
            else if (code == -2147220980)
            {
                return "Buffer too large";
            }
            else if (code == -2147220979)
            {
                return "Cannot change card key";
            }
            else if (code == -2147220978)
            {
                return "Cannot configure writer";
            }
            else if (code == -2147220977)
            {
                return "Cannot load keys into writer";
            }
            else if (code == -2147220976)
            {
                return "Cannot read key file";
            }
            else if (code == -2147220975)
            {
                return "Cannot read buffer from contactless card";
            }
            else if (code == -2147220974)
            {
                return "Cannot perform another operation while trying to read a card";
            }
            else if (code == -2147220973)
            {
                return "Invalid parameter";
            } else if (code == -2147220972)
            {
                // Worked: -2147220991 + 19 = -2147220972, so this branch is 0x80040201 + 0x13.
                // Passing the same int to CodeToMessage yields "Unknown Error.".
                return "The selected operation is not supported";
            }
            // Reached for any value not matched above, positive or negative. The text lacks the
            // period that CodeToMessage's fallback has, so callers comparing strings must not mix
            // the two methods.
            return "Unknown Error";
        }
    }
}
