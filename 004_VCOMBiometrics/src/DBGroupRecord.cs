/*
 * Keeps one database's metrics, the user records that belong to it and a flag named
 * UsingDefaultGrp together in one object. Each value comes from the constructor or its property,
 * and the class does no checking between them.
 */
namespace VCOMBiometrics
{
    public class DBGroupRecord
    {
        private DBMetric m_dbMetric;
        private UserRecord[] m_userRecords;
        private bool m_bUsingDefaultGrp;
        /// <summary>
        /// Leaves the metric and the records null and the flag false until they are set.
        /// </summary>
        public DBGroupRecord()
        {
        }

        public DBGroupRecord(DBMetric dbMetric, UserRecord[] userRecords, bool bUsingDefaultGrp)
        {
            m_dbMetric = dbMetric;
            m_userRecords = userRecords;
            m_bUsingDefaultGrp = bUsingDefaultGrp;
        }

        public DBMetric DatabaseMetric
        {
            get
            {
                return m_dbMetric;
            }
            set
            {
                m_dbMetric = value;
            }
        }

        public UserRecord[] UserRecords
        {
            get
            {
                return m_userRecords;
            }
            set
            {
                m_userRecords = value;
            }
        }

        public bool UsingDefaultGrp
        {
            get
            {
                return m_bUsingDefaultGrp;
            }
            set
            {
                m_bUsingDefaultGrp = value;
            }
        }
    }
}
