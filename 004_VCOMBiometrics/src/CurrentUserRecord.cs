/*
 * Pairs one user record from the wrapper with the array of template instances that goes with it,
 * so both can be passed around as one object. Both values are stored exactly as given, through the
 * constructor or the properties, and nothing is checked.
 */
namespace VCOMBiometrics
{
    public class CurrentUserRecord
    {
        private VCOMWrapper.VCOMWrapper.MX00_ID_USER_RECORD m_UserRecord;
        private VCOMWrapper.VCOMWrapper.MX00_TEMPLATE_INSTANCE[] m_InstanceRecords;
        /// <summary>
        /// Leaves both fields at their defaults, so InstanceRecords stays null until it is set.
        /// </summary>
        public CurrentUserRecord()
        {
        }

        public CurrentUserRecord(VCOMWrapper.VCOMWrapper.MX00_ID_USER_RECORD userRecord,
            VCOMWrapper.VCOMWrapper.MX00_TEMPLATE_INSTANCE[] instanceRecords)
        {
            m_UserRecord = userRecord;
            m_InstanceRecords = instanceRecords;
        }
        public VCOMWrapper.VCOMWrapper.MX00_ID_USER_RECORD UserRecord
        {
            get
            {
                return m_UserRecord;
            }
            set
            {
                m_UserRecord = value;
            }
        }

        public VCOMWrapper.VCOMWrapper.MX00_TEMPLATE_INSTANCE[] InstanceRecords
        {
            get
            {
                return m_InstanceRecords;
            }
            set
            {
                m_InstanceRecords = value;
            }
        }

    }
}
