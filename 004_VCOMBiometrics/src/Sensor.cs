/*
 * Describes one sensor: its ID, its transport and interface settings, the flag named
 * sensorSupportsID and its database group records. The constructor stores these values and then
 * asks the wrapper for the sensor type. GetSensorTypeString turns that type into a display string.
 */
using System;

namespace VCOMBiometrics
{
    public class Sensor
    {
        public VCOMWrapper.VCOMWrapper.V100_DEVICE_TRANSPORT_INFO m_V100DevTransInfo;
        public VCOMWrapper.VCOMWrapper.V100_INTERFACE_CONFIGURATION_TYPE m_V100InterfaceConfigType;
        public VCOMWrapper.VCOMWrapper._V100_SENSOR_TYPE m_sensorType;
        public UInt32 m_nSensorID;
        public bool m_bSensorSupportsID;
        public DBGroupRecord[] m_DBGroupRecords;

        public Sensor(UInt32 nSensorID, VCOMWrapper.VCOMWrapper.V100_DEVICE_TRANSPORT_INFO V100DevTransInfo, 
            VCOMWrapper.VCOMWrapper.V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType, bool sensorSupportsID, 
            DBGroupRecord[] dbGroupRecords)
        {
            // Starts as UNKNOWN_LUMI_DEVICE so the type has a defined value if the type query below
            // leaves it unset.
            m_sensorType = VCOMWrapper.VCOMWrapper._V100_SENSOR_TYPE.UNKNOWN_LUMI_DEVICE;
            m_nSensorID = nSensorID;
            m_V100DevTransInfo = V100DevTransInfo;
            m_V100InterfaceConfigType = V100InterfaceConfigType;
            m_bSensorSupportsID = sensorSupportsID;
            m_DBGroupRecords = dbGroupRecords;
            // Runs after the fields are set and is given the parameter, not the field. Its return
            // value is ignored, so no failure is reported from here.
            VCOMWrapper.VCOMWrapper.V100_Get_Sensor_Type(ref V100DevTransInfo, ref m_sensorType);
        }
        ~Sensor()
        { 
        }

        public string GetSensorTypeString()
        {
            // Indexes the wrapper's string table by the enum's integer value, so the table needs
            // an entry for each value that m_sensorType can hold.
            return VCOMWrapper.VCOMWrapper._V100_SENSOR_TYPE_STR[(int)m_sensorType];
        }
    }
}
