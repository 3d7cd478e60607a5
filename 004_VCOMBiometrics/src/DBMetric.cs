/*
 * Holds a managed copy of a device database's metrics, built field by field from the wrapper's
 * MX00_DB_METRICS value or filled in through properties. Group ID, user limit, fingers per user
 * and instances per finger can be both read and written. The three remaining values can only be
 * written.
 */
using System;

namespace VCOMBiometrics
{
    public class DBMetric
    {
        private uint m_nGroupID;
        private uint m_nMaxUsers;
        private uint m_nFingersPerUser;
        private uint m_nInstancesPerFinger;
        private int m_nFlags;
        private int m_nCurEnrolledUserFingers;
        private int m_nCurEnrolledUsers;
        public DBMetric()
        { 
        }

        /// <summary>
        /// Copies all seven numeric fields by value, so later changes to DBMetrics do not reach
        /// this object and changes made here do not reach DBMetrics.
        /// </summary>
        public DBMetric(VCOMWrapper.VCOMWrapper.MX00_DB_METRICS DBMetrics)
        {
            m_nGroupID = DBMetrics.nGroupID;
            m_nMaxUsers = DBMetrics.nMaxUsers;
            m_nFingersPerUser = DBMetrics.nFingersPerUser;
            m_nInstancesPerFinger = DBMetrics.nInstancesPerFinger;
            m_nFlags = DBMetrics.nFlags;
            m_nCurEnrolledUserFingers = DBMetrics.nCurEnrolledUserFingers;
            m_nCurEnrolledUsers = DBMetrics.nCurEnrolledUsers;
        }

        public uint GroupID
        {
            get
            {
                return m_nGroupID;
            }
            set
            {
                m_nGroupID = value;
            }
        }

        public uint MaxUsers
        {
            get
            {
                return m_nMaxUsers;
            }
            set
            {
                m_nMaxUsers = value;
            }
        }

        public uint FingersPerUser
        {
            get
            {
                return m_nFingersPerUser;
            }
            set
            {
                m_nFingersPerUser = value;
            }
        }
        
        public uint InstancesPerFinger
        {
            get
            {
                return m_nInstancesPerFinger;
            }
            set
            {
                m_nInstancesPerFinger = value;
            }
        }

        /// <summary>
        /// Flags, CurEnrolledUserFingers and CurEnrolledUsers have only setters. A value stored
        /// through them, or copied in by the constructor, cannot be read back through this class.
        /// </summary>
        public int Flags
        {
            set
            {
                m_nFlags = value;
            }
        }

        public int CurEnrolledUserFingers
        {
            set
            {
                m_nCurEnrolledUserFingers = value;
            }
        }

        public int CurEnrolledUsers
        {
            set
            {
                m_nCurEnrolledUsers = value;
            }
        }
    }
}
