/*
 * Identifies one finger of one user by user ID and finger number, and gets a readable finger name
 * from that number. It orders records by user and then by finger, so arrays of records can be
 * sorted.
 */
using System;

namespace VCOMBiometrics
{
    public class UserRecord : IComparable
    {
        private string m_strUserID;
        private UInt32 m_nFingerID;
        private string m_strFinger;
        /// <summary>
        /// Skips the name lookup, so the finger ID stays 0 and FingerName stays null rather than
        /// becoming "Left Pinky".
        /// </summary>
        public UserRecord()
        {
        }

        public UserRecord(string strUserID, UInt32 nFingerID)
        {
            m_strUserID = strUserID;
            m_nFingerID = nFingerID;
            SetFingerName();
        }

        public string UserID
        {
            get
            {
                return m_strUserID;
            }
            set
            {
                m_strUserID = value;
            }
        }

        /// <summary>
        /// The readable finger name; GetFingerID returns the number, and
        /// setting this does not change that number.
        /// </summary>
        public string FingerName
        {
            get
            {
                return m_strFinger;
            }
            set
            {
                m_strFinger = value;
            }
        }

        public UInt32 GetFingerID()
        {
            return m_nFingerID;
        }

        /// <summary>
        /// Maps 0 through 4 to the left hand from pinky to thumb, then 5 through 9 to the right
        /// hand from thumb to pinky. For example, 6 gives "Right Index". Any number above 9 gives
        /// an empty name.
        /// </summary>
        private void SetFingerName()
        {
            switch (m_nFingerID)
            {
                case 0:
                    m_strFinger = "Left Pinky";
                    break;
                case 1:
                    m_strFinger = "Left Ring";
                    break;
                case 2:
                    m_strFinger = "Left Middle";
                    break;
                case 3:
                    m_strFinger = "Left Index";
                    break;
                case 4:
                    m_strFinger = "Left Thumb";
                    break;
                case 5:
                    m_strFinger = "Right Thumb";
                    break;
                case 6:
                    m_strFinger = "Right Index";
                    break;
                case 7:
                    m_strFinger = "Right Middle";
                    break;
                case 8:
                    m_strFinger = "Right Ring";
                    break;
                case 9:
                    m_strFinger = "Right Pinky";
                    break;
                default:
                    m_strFinger = "";
                    break;
            }
        }

        /// <summary>
        /// Compares user IDs as strings first and uses finger numbers only to break ties: ("A", 7)
        /// sorts after ("A", 2) but before ("B", 0). An argument that is not a UserRecord fails the
        /// cast. A null argument, or a null UserID on this record, throws when its ID is read.
        /// </summary>
        public int CompareTo(object obj)
        {
            UserRecord userRecord = (UserRecord)obj;
            int result = this.m_strUserID.CompareTo(userRecord.m_strUserID);
            if (0 == result)
                result = this.m_nFingerID.CompareTo(userRecord.m_nFingerID);
            return result;
        }
    }
}
