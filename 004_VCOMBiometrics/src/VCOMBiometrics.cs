/*
 * Wraps a native fingerprint sensor API, imported statically from VCOMWrapper, into one object
 * that finds attached sensors and runs database, enrollment, identification, capture and matching
 * operations on them. The constructor calls LoadSensors, which opens each device and stores a
 * Sensor with its configuration and cached database records in m_LumiSensorList; public methods
 * then pick a sensor by its position in that list. Most device operations are two-step: a native
 * call starts the work, then WaitForOperationCompletion polls the device and streams preview
 * images to an optional callback until a final status arrives. Most public methods set the shared
 * m_SelectedSensorID, which WaitForOperationCompletion reads to choose how previews are produced,
 * so it must be set before any wait. Each change of working database is reported through the
 * delegate given to the constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;
using static VCOMWrapper.VCOMWrapper;

namespace VCOMBiometrics
{

	/// <summary>
	/// Holds all sensor state for the application; the caller passes sensor IDs that are indexes
	/// into m_LumiSensorList, and an out-of-range ID makes the ArrayList indexer throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public class VCOMBiometrics
	{
		/// <summary>
		/// Set only in the constructor from the result of LoadSensors; methods that check it return
		/// BIO_ERR_NOT_INITIALIZED or false without touching any device.
		/// </summary>
		private Boolean m_Initialized = false;
		/// <summary>
		/// Sensor objects in the order they were added. A device is skipped when it fails to open
		/// or has no PreProc support, so a list position matches the native device number only when
		/// no earlier device was skipped.
		/// </summary>
		private ArrayList m_LumiSensorList;
		/// <summary>
		/// Rebuilt by GetDBList whenever the device reports at least one database, and handed to
		/// the caller as the list it receives.
		/// </summary>
		private ArrayList m_LumiSensorDBList;
		/// <summary>
		/// Filled by GetUsers with CurrentUserRecord entries that keep the native user record and
		/// its template instances; DeleteUser searches it right after refreshing it.
		/// </summary>
		private ArrayList m_CurrentUserRecords;
		/// <summary>
		/// List index of the sensor last used by a public method; WaitForOperationCompletion reads
		/// it to get the sensor type for preview images, so a wait on one sensor after another
		/// sensor was selected would use the wrong type.
		/// </summary>
		private uint m_SelectedSensorID = 0;
		/// <summary>
		/// Called with a group ID each time a working database is set on a device: during
		/// enumeration, after CreateDB and after SetWorkingDB.
		/// </summary>
		private IDSetWorkingDBText m_IDSetWorkingDBText;

		/// <summary>
		/// Win32 LoadLibrary from kernel32, with the file name marshaled as a UTF-16 string.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr LoadLibrary(string lpFileName);

		/// <summary>
		/// The constructor runs device enumeration at once, so creating this object can block while
		/// each database on each sensor is read.
		/// </summary>
		public VCOMBiometrics(IDSetWorkingDBText delegateSetWorkingDBText)
		{
			// Stored before LoadSensors runs, because LoadSensors reaches GetDBGroupRecords, which
			// calls this delegate for every database it visits.
			m_IDSetWorkingDBText = delegateSetWorkingDBText;

			// Load Allavan Sensors, if any present
			if (LoadSensors() == false)
			{
				// The object is still usable for queries such as IsInitialized, but every method
				// that checks m_Initialized refuses work.
				m_Initialized = false;
				// A Windows Forms message box, so the constructor blocks until the user closes it.
				MessageBox.Show("No compatible Allavan Sensors found.");
			}
			else
			{
				m_Initialized = true;
			}
		}

		/// <summary>
		/// This rebuilds the sensor list from scratch. It returns false when the count fails or
		/// when no devices are attached.
		/// </summary>
		private Boolean LoadSensors()
		{
			// The list is replaced, not cleared, so a caller holding the old list from GetSensors
			// keeps the old Sensor objects.
			m_LumiSensorList = new ArrayList();
			int nNumOfSensors = 0;
            // The count of attached USB devices; each is then opened by its number from 0 to count
            // minus one.
            V100_GENERAL_ERROR_CODES hr = V100_Get_Num_USB_Devices(ref nNumOfSensors);

			if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
				return false;

			if (nNumOfSensors == 0)
				return false;

            // Devices that fail to open are skipped without any report, so fewer sensors may end
            // up in the list than were counted.
            for (int i = 0; i < nNumOfSensors; i++)
            {
                V100_DEVICE_TRANSPORT_INFO V100DevTransInfo = new V100_DEVICE_TRANSPORT_INFO();
                V100DevTransInfo.DeviceNumber = (uint)i;

                // V100_Open fills the transport structure, which later native calls take by
                // reference to address this device.
                hr = V100_Open(ref V100DevTransInfo);
                if (hr == V100_GENERAL_ERROR_CODES.GEN_OK)
                {
                    V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType = new V100_INTERFACE_CONFIGURATION_TYPE();
                    // The configuration supplies ID_Rev and PreProc_Available used below, plus the
                    // image sizes the capture methods use for their buffers.
                    hr = V100_Get_Config(ref V100DevTransInfo, ref V100InterfaceConfigType);

                    _V100_SENSOR_TYPE eSensorType = new _V100_SENSOR_TYPE();
                    // The sensor type decides the ID support rule below and, later, whether
                    // previews come from the device or are blank frames.
                    hr = V100_Get_Sensor_Type(ref V100DevTransInfo, ref eSensorType);

                    // ID support defaults to true; only the two sensor types tested below can turn
                    // it off.
                    bool bSupportsID = true;
                    if ((eSensorType == _V100_SENSOR_TYPE.CLIQ && V100InterfaceConfigType.ID_Rev == 0) ||
                        (eSensorType == _V100_SENSOR_TYPE.DACTYL && V100InterfaceConfigType.ID_Rev == 0))
                    {
                        // A CLIQ or DACTYL sensor whose ID revision is zero does not support ID;
                        // it is still added, and the other sensors with it.
                        bSupportsID = false;
                    }

                    // Only devices that report PreProc_Available above zero become Sensor entries;
                    // others are opened but never added to the list.
                    if (V100InterfaceConfigType.PreProc_Available > 0)
                    {
                        // Database records are read during enumeration, so each database on the
                        // device is made the working database in turn and the delegate fires for
                        // each one before the constructor returns.
                        DBGroupRecord[] arrgroupRecords = GetDBGroupRecords(V100DevTransInfo, bSupportsID, V100InterfaceConfigType);
                        // The Sensor keeps the device number i, the transport info, the
                        // configuration, the ID flag and the cached records that GetDBGroupList
                        // serves later.
                        Sensor ls = new Sensor((uint)i, V100DevTransInfo, V100InterfaceConfigType, bSupportsID, arrgroupRecords);

                        m_LumiSensorList.Add(ls);
                    }
                }
            }
            // Returns true once the count is nonzero, even if no device opened or passed the
            // PreProc test, so m_Initialized can be true while the list is empty.
            return true;
		}

		public _V100_SENSOR_TYPE GetSensorType(int nIndex)
		{
			// The cast assumes every list entry is a Sensor, which holds because LoadSensors adds
			// nothing else.
			Sensor ls = (Sensor)m_LumiSensorList[nIndex];
			return ls.m_sensorType;
		}

		public Boolean IsInitialized()
		{
			// Reflects only the constructor outcome; it is not recomputed if devices are added or
			// removed later.
			return m_Initialized;
		}

		public uint GetNumOfSensors()
		{
			// Counts Sensor entries, not attached devices, so skipped devices are not included.
			return (uint)m_LumiSensorList.Count;
		}

		public ArrayList GetSensors()
		{
			// Returns the class's own ArrayList, so changes the caller makes to it change the list
			// every other method indexes.
			return m_LumiSensorList;
		}

		/// <summary>
		/// Reads every database on one device and returns a DBGroupRecord per database with its
		/// metrics and enrolled user IDs and fingers. As a side effect it leaves the last listed
		/// database as the device's working database.
		/// </summary>
		private DBGroupRecord[] GetDBGroupRecords(V100_DEVICE_TRANSPORT_INFO V100DevTransInfo, bool bSupportsID, V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType)
		{
			// Get System Metrics
			V100_GENERAL_ERROR_CODES hr;

			IntPtr ptr = IntPtr.Zero;
			uint nNumOfDBs = 0;
			// The device returns a pointer to a native array of MX00_DB_METRICS and the number of
			// entries in it.
			hr = V100_ID_Get_System_Metrics(ref V100DevTransInfo, out ptr, ref nNumOfDBs);

			DBGroupRecord[] arrgroupRecords;
			// With no databases, or when the sensor lacks ID support, an empty array is returned,
			// which GetDBGroupList reports as BIO_ERR_NO_DBS_FOUND.
			if (nNumOfDBs == 0 || bSupportsID == false)
			{
				arrgroupRecords = new DBGroupRecord[0];
				return arrgroupRecords;
			}

			arrgroupRecords = new DBGroupRecord[nNumOfDBs];

			// Managed copies are needed because the native block is released right after the loop
			// below.
			MX00_DB_METRICS[] groupMetrics = new MX00_DB_METRICS[nNumOfDBs];
			int nSize = 0;

			for (int i = 0; i < nNumOfDBs; i++)
			{
				// Entries are packed one after another, so entry i sits at i times the structure
				// size; with a size of 40 bytes, entry 2 starts at ptr plus 80. The offset is read
				// before nSize grows, so entry 0 is at ptr itself.
				IntPtr recordPtr = new IntPtr(ptr.ToInt64() + nSize);
				// Marshal.SizeOf on the default struct value gives the marshaled size, which is
				// the same for every entry.
				nSize += Marshal.SizeOf(groupMetrics[i]);
				groupMetrics[i] = (MX00_DB_METRICS)Marshal.PtrToStructure(recordPtr, typeof(MX00_DB_METRICS));
			}

			// Every entry has been copied into groupMetrics by now, so the native block is no
			// longer read after this release.
			hr = V100_ID_Release_System_Metrics(ref V100DevTransInfo, ptr);

			GC.KeepAlive(ptr);

			// Each database must be the working database before its metrics and user records can
			// be read, so the loop switches to it first.
			for (int i = 0; i < nNumOfDBs; i++)
			{
                // Set the working DB on the sensor
                hr = V100_ID_Set_Working_DB(ref V100DevTransInfo, groupMetrics[i].nGroupID);
                // No callback is passed, so no preview images are produced while the working
                // database changes.
                V100_OP_ERROR eOPErr = WaitForOperationCompletion(ref V100DevTransInfo, V100InterfaceConfigType, null);
                // The delegate is told of each switch, so a caller showing the working database
                // ends on the last group in this loop.
                m_IDSetWorkingDBText(groupMetrics[i].nGroupID);

                UserRecord[] userRecords;
                MX00_DB_METRICS dbMetric = new MX00_DB_METRICS();
                // Passing true reads the metrics of the working database just set, including how
                // many user fingers are enrolled and how many instances each has.
                hr = V100_ID_Get_DB_Metrics(ref V100DevTransInfo, ref dbMetric, true);

                // Get Enrolled Users

                if (dbMetric.nCurEnrolledUserFingers <= 0)
                {
                    userRecords = new UserRecord[1];
                    userRecords[0] = new UserRecord("No Users enrolled", 0x2a);
                }
                else
                {
                    // One UserRecord per enrolled user finger, fetched by index 0 to count minus
                    // one; the index is a short, as the native call expects.
                    userRecords = new UserRecord[dbMetric.nCurEnrolledUserFingers];
                    for (short j = 0; j < dbMetric.nCurEnrolledUserFingers; j++)
                    {
                        MX00_ID_USER_RECORD userRecord = new MX00_ID_USER_RECORD();
                        userRecord.nGroupID = dbMetric.nGroupID;

                        // Each template instance gets its own 2048-byte buffer so the native call
                        // has room to write template data for every instance of the finger.
                        MX00_TEMPLATE_INSTANCE[] templateInstances = new MX00_TEMPLATE_INSTANCE[dbMetric.nInstancesPerFinger];
                        for (int k = 0; k < dbMetric.nInstancesPerFinger; k++)
                           templateInstances[k].p378Template = new byte[2048];

                        // The record's group ID is set beforehand so the device reads the record
                        // at index j from this group.
                        hr = V100_ID_Get_User_Record(ref V100DevTransInfo, j, ref userRecord, templateInstances);
                        
                        // Only the user ID string and finger number are kept; the template data
                        // read above is dropped here.
                        userRecords[j] = new UserRecord(userRecord.szUserID, userRecord.nFinger);
                    }
                }

                // The metrics are wrapped in a DBMetric together with the user list for this
                // group.
                DBGroupRecord groupRecord = new DBGroupRecord(new DBMetric(dbMetric), userRecords, false);
                arrgroupRecords[i] = groupRecord;
            }
            return arrgroupRecords;
        }

        /* Get the number of local databases for the selected sensor */
        public VCOM_BIO_ERROR_CODES GetNumOfDatabases(uint nSensorID, ref uint nNumOfDBs)
        {
            // Returns before touching the list when enumeration failed, so nNumOfDBs keeps
            // whatever value the caller passed in.
            if (!m_Initialized)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NOT_INITIALIZED;

            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;
            IntPtr ptr = IntPtr.Zero;
            uint nDBCount = 0;

            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            // Only the count is needed, so the native metrics array is released right away without
            // being read.
            hr = V100_ID_Get_System_Metrics(ref ls.m_V100DevTransInfo, out ptr, ref nDBCount);
            // The count starts at 0, so a device that reports nothing gives the caller 0 while the
            // method still returns BIO_OK.
            nNumOfDBs = nDBCount;
            hr = V100_ID_Release_System_Metrics(ref ls.m_V100DevTransInfo, ptr);

            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Create a database on the sensor */
        public VCOM_BIO_ERROR_CODES CreateDB(uint nSensorID, DBMetric dbMetrics, bool bDeleteGrpId)
        {
            if (!m_Initialized)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NOT_INITIALIZED;

            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;
            V100_OP_ERROR eOPErr;

            // No ID support check is made here; the device itself decides whether a database can
            // be created.
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            MX00_DB_INIT_STRUCT dbInit = new MX00_DB_INIT_STRUCT();

            // A fixed flag value passed unchanged to the device in the init structure.
            dbInit.nFlags = 17;

            // Group ID, instances per finger, fingers per user and maximum users come from the
            // caller's DBMetric; other DBMetric fields are not sent.
            dbInit.nGroupID = dbMetrics.GroupID;
            dbInit.nInstancesPerFinger = dbMetrics.InstancesPerFinger;
            dbInit.nFingersPerUser = dbMetrics.FingersPerUser;
            dbInit.nUsers = dbMetrics.MaxUsers;

            // A non-OK result here means the request was not accepted, which is reported as a
            // general create failure.
            hr = V100_ID_Create_DB(ref ls.m_V100DevTransInfo, dbInit);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return VCOM_BIO_ERROR_CODES.BIO_ERR_CREATE_DB_FAILED;
            }

            // The create call only starts the operation. The outcome comes from the device status
            // once it reaches OP_COMPLETE.
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, null);
            if (eOPErr != V100_OP_ERROR.STATUS_OK)
            {
                // Two device errors get their own codes so callers can tell an existing group or
                // an oversized database from other failures.
                if (eOPErr == V100_OP_ERROR.ERROR_ID_DB_EXISTS)
                    return VCOM_BIO_ERROR_CODES.BIO_ERR_DB_EXISTS;
                else
                    if (eOPErr == V100_OP_ERROR.ERROR_ID_DB_TOO_LARGE)
                        return VCOM_BIO_ERROR_CODES.BIO_ERR_DB_TOO_LARGE;
                    else
                    return VCOM_BIO_ERROR_CODES.BIO_ERR_CREATE_DB_FAILED;
            }

            // After a successful create the new group becomes the working database, so later
            // enrollments go into it.
            hr = V100_ID_Set_Working_DB(ref ls.m_V100DevTransInfo, dbMetrics.GroupID);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_SET_DB_FAILED;
            // Setting the working database is also asynchronous, so its outcome is read only after
            // the wait.
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, null);
            if (eOPErr != V100_OP_ERROR.STATUS_OK)
            {
                return VCOM_BIO_ERROR_CODES.BIO_ERR_SET_DB_FAILED;
            }
            // The delegate fires only when both create and switch succeeded; a failed switch
            // leaves the new database on the device but returns BIO_ERR_SET_DB_FAILED.
            m_IDSetWorkingDBText(dbMetrics.GroupID);
            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Delete a database */
        public Boolean DeleteDB(uint nSensorID, DBMetric dbMetric)
        {
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;
            V100_OP_ERROR eOPErr;

            // Deletes the group by ID; the cached m_DBGroupRecords on the Sensor still lists it
            // until GetDBGroupList runs with bUpdateSensor set.
            hr = V100_ID_Delete_DB(ref ls.m_V100DevTransInfo, dbMetric.GroupID);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return false;

            // True only when the device both accepted the request and reported STATUS_OK at
            // completion.
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, null);
            if (eOPErr != V100_OP_ERROR.STATUS_OK)
                return false;
            return true;
        }

        /* Does Allavan sensor support ID */
        public Boolean SensorSupportsID(uint nSensorID)
        {
            // Checked first so an uninitialized object answers false without indexing the list.
            if (!m_Initialized)
                return false;

            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            // The flag LoadSensors set: false for a CLIQ or DACTYL sensor with ID revision zero.
            if (!ls.m_bSensorSupportsID)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the sensor's database records through dbList, reading them from the device first
        /// when bUpdateSensor is true and otherwise using the records cached at enumeration.
        /// </summary>
        public VCOM_BIO_ERROR_CODES GetDBGroupList(uint nSensorID, ref ArrayList dbList, bool bUpdateSensor)
        {
            if (!m_Initialized)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NOT_INITIALIZED;

            m_SelectedSensorID = nSensorID;
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];

            // The list is cleared before the ID check, so a sensor without ID support leaves the
            // caller with an empty list.
            dbList.Clear();

            if (ls.m_bSensorSupportsID == false)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_SENSOR_DOES_NOT_SUPPORT_ID;

            // A refresh rereads the configuration and every database; like enumeration, it leaves
            // the last listed database as the working database and fires the delegate for each.
            if (bUpdateSensor == true)
            {
                V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType = new V100_INTERFACE_CONFIGURATION_TYPE();
                V100_GENERAL_ERROR_CODES hr = V100_Get_Config(ref ls.m_V100DevTransInfo, ref V100InterfaceConfigType);

                // True is passed for ID support because the check above has already passed.
                DBGroupRecord[] dbGroupRecords = GetDBGroupRecords(ls.m_V100DevTransInfo, true, V100InterfaceConfigType);
                // The cache is replaced, so later calls with bUpdateSensor false see these fresh
                // records.
                ls.m_DBGroupRecords = dbGroupRecords;
            }

            // Zero cached records means the device reported no databases, and the caller gets an
            // empty list with BIO_ERR_NO_DBS_FOUND.
            if (ls.m_DBGroupRecords.Length < 1) 
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NO_DBS_FOUND;

            for (int i = 0; i < ls.m_DBGroupRecords.Length; i++)
            {
                // The list receives the same DBGroupRecord objects as the cache, not copies.
                dbList.Add(ls.m_DBGroupRecords[i]);
            }

            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Get metric for a database */
        public VCOM_BIO_ERROR_CODES GetDBMetric(uint nSensorID, uint nGrpID, ref DBMetric dbMetric)
        {
            // No m_Initialized check is made here; the sensor ID is recorded so the wait below
            // uses this sensor's type.
            m_SelectedSensorID = nSensorID;

            V100_OP_ERROR eOPErr;

            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            V100_GENERAL_ERROR_CODES hr = V100_GENERAL_ERROR_CODES.GEN_OK;

            MX00_DB_METRICS dbMetricIn = new MX00_DB_METRICS();
            // Passing false reads the metrics of the group nGrpID, not of the working database.
            dbMetricIn.nGroupID = nGrpID;
            hr = V100_ID_Get_DB_Metrics(ref ls.m_V100DevTransInfo, ref dbMetricIn, false);

            // The wait's result is not used; the metrics read above are copied out whatever status
            // the device ends with.
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, null);

            // Only four fields are copied; any other fields of the caller's DBMetric keep their
            // previous values.
            dbMetric.GroupID = dbMetricIn.nGroupID;
            dbMetric.MaxUsers = dbMetricIn.nMaxUsers;
            dbMetric.FingersPerUser = dbMetricIn.nFingersPerUser;
            dbMetric.InstancesPerFinger = dbMetricIn.nInstancesPerFinger;

            // BIO_OK is returned even when the native read failed, in which case the copied values
            // are those the structure held before the call.
            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Get databases */
        public VCOM_BIO_ERROR_CODES GetDBList(uint nSensorID, ref ArrayList dbList)
        {
            // Clear the list containing the sensor database info
            dbList.Clear();

            // The list was already cleared, so an uninitialized object returns an empty list with
            // the error code.
            if (!m_Initialized)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NOT_INITIALIZED;

            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;
            IntPtr ptr = IntPtr.Zero;
            uint nNumOfDBs = 0;

            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];

            // check if sensor supports ID
            if (!ls.m_bSensorSupportsID)
            {
                return VCOM_BIO_ERROR_CODES.BIO_ERR_SENSOR_DOES_NOT_SUPPORT_ID;
            }

            // The device returns a native array of database metrics and its entry count, copied
            // out below before the array is released.
            hr = V100_ID_Get_System_Metrics(ref ls.m_V100DevTransInfo, out ptr, ref nNumOfDBs);

            // With no databases, the caller gets one default DBMetric (group 0, 10 fingers per
            // user, 3 instances per finger, 100 users) along with BIO_ERR_NO_DBS_FOUND, so the
            // list is not empty in this error case.
            if (nNumOfDBs == 0)
            {
                DBMetric dbMetricIn = new DBMetric();
                dbMetricIn.GroupID = 0;
                dbMetricIn.CurEnrolledUsers = 0;
                dbMetricIn.FingersPerUser = 10;
                dbMetricIn.Flags = 0;
                dbMetricIn.InstancesPerFinger = 3;
                dbMetricIn.MaxUsers = 100;

                dbList.Add(dbMetricIn);
                return VCOM_BIO_ERROR_CODES.BIO_ERR_NO_DBS_FOUND;
            }

            MX00_DB_METRICS[] groupMetrics = new MX00_DB_METRICS[nNumOfDBs];
            int nSize = 0;

            for (int i = 0; i < nNumOfDBs; i++)
            {
                // Same packed layout as in GetDBGroupRecords: entry i starts at i times the
                // structure size from ptr.
                IntPtr recordPtr = new IntPtr(ptr.ToInt64() + nSize);
                nSize += Marshal.SizeOf(groupMetrics[i]);
                groupMetrics[i] = (MX00_DB_METRICS)Marshal.PtrToStructure(recordPtr, typeof(MX00_DB_METRICS));
            }

            // A new list is built each call, so a list returned by an earlier call is not changed.
            m_LumiSensorDBList = new ArrayList();
            for (int i = 0; i < nNumOfDBs; i++)
                m_LumiSensorDBList.Add(new DBMetric(groupMetrics[i]));

            // The caller's variable now refers to the class's own list; the list the caller passed
            // in stays cleared and is no longer the one returned.
            dbList = m_LumiSensorDBList;

            // Released only after every entry was copied, since the DBMetric objects are built
            // from the managed copies.
            hr = V100_ID_Release_System_Metrics(ref ls.m_V100DevTransInfo, ptr);
            GC.KeepAlive(ptr);

            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Get number of user finger records */
        public Boolean GetNumOfUserFingers(uint nSensorID, uint nSelectedGroupID, ref int nNumOfUserFingers)
        {
            // No m_Initialized check is made, so an empty sensor list makes this indexer throw.
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;
            
            MX00_DB_METRICS dbMetricIn = new MX00_DB_METRICS();
            dbMetricIn.nGroupID = nSelectedGroupID;
            // Passing false reads the group given by ID without changing the working database.
            hr = V100_ID_Get_DB_Metrics(ref ls.m_V100DevTransInfo, ref dbMetricIn, false);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return false;
            // On native failure the method returns false above and the caller's count is left
            // untouched.
            nNumOfUserFingers = dbMetricIn.nCurEnrolledUserFingers;

            return true;
        }

        /* Delete a user */
        public Boolean DeleteUser(uint nSensorID, uint nSelectedGroupID, UserRecord userRecord)
        {
            // Get the Users enrolled in the DB. The users are read fresh from the device, because
            // m_CurrentUserRecords is replaced on every successful call to GetUsers; a failed
            // read deletes nothing.
            if (!GetUsers(nSensorID, nSelectedGroupID) || m_CurrentUserRecords.Count==0)
                return false;

            m_SelectedSensorID = nSensorID;

            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            V100_GENERAL_ERROR_CODES hr;

            // Find the correct enrolled user to Delete
            foreach (CurrentUserRecord currentUserRecord in m_CurrentUserRecords)
            {
                // A record matches only when group, user ID string and finger all agree; C# string
                // comparison with == compares by value.
                if (currentUserRecord.UserRecord.nGroupID == nSelectedGroupID &&
                    currentUserRecord.UserRecord.szUserID == userRecord.UserID &&
                    currentUserRecord.UserRecord.nFinger == userRecord.GetFingerID())
                {
                    // Deletes the stored native record itself, which already carries the group,
                    // user and finger the device needs.
                    hr = V100_ID_Delete_User_Record(ref ls.m_V100DevTransInfo, currentUserRecord.UserRecord, false);
                    if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                        return false;
                    // Only the first matching record is deleted, even if more than one matches.
                    break;
                }
            }
            // Returns true also when no record matched, so true does not prove a record was
            // deleted.
            return true;
        }

        /* Get the User Records within a DB */
        private Boolean GetUsers(uint nSensorID, uint nSelectedGroupID)
        {
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr;

            MX00_DB_METRICS dbMetricIn = new MX00_DB_METRICS();
            dbMetricIn.nGroupID = nSelectedGroupID;
            hr = V100_ID_Get_DB_Metrics(ref ls.m_V100DevTransInfo, ref dbMetricIn, false);
            // On failure the previous contents of m_CurrentUserRecords are kept, which is why
            // DeleteUser stops on a false result.
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return false;
            // Replaced only after the metrics read succeeds, so the list always belongs to one
            // group.
            m_CurrentUserRecords = new ArrayList();

            // One entry is added per index, so the list length equals nCurEnrolledUserFingers;
            // zero enrolled fingers gives an empty list.
            for (short i = 0; i < dbMetricIn.nCurEnrolledUserFingers; i++)
            {
                MX00_ID_USER_RECORD userRecord = new MX00_ID_USER_RECORD();
                userRecord.nGroupID = nSelectedGroupID;

                // One template buffer per instance, each 2048 bytes, as in GetDBGroupRecords.
                MX00_TEMPLATE_INSTANCE[] templateInstances = new MX00_TEMPLATE_INSTANCE[dbMetricIn.nInstancesPerFinger];
                for (int k = 0; k < dbMetricIn.nInstancesPerFinger; k++)
                    templateInstances[k].p378Template = new byte[2048];

                hr = V100_ID_Get_User_Record(ref ls.m_V100DevTransInfo, i, ref userRecord, templateInstances);
                // Unlike GetDBGroupRecords, this keeps the full native record and its templates,
                // since deletion needs the native record.
                m_CurrentUserRecords.Add(new CurrentUserRecord(userRecord, templateInstances));
            }

            return true;
        }

        /* Enroll a user */
        public VCOM_BIO_ERROR_CODES Enroll(uint nSensorID, uint nSelectedGroupID, String strUserName, int nFingerID, int nInstancesPerFinger, IDCallbackDelegate callbackFunc)
        {
            // No m_Initialized check is made; nFingerID and nInstancesPerFinger are cast to uint,
            // so a negative value would wrap to a very large number.
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            V100_GENERAL_ERROR_CODES hr;

            MX00_ID_USER_RECORD usrRecordIn = new MX00_ID_USER_RECORD();
            usrRecordIn.nFinger = (uint)nFingerID;
            usrRecordIn.nGroupID = nSelectedGroupID;
            usrRecordIn.nInstances = (uint)nInstancesPerFinger;
            usrRecordIn.szUserID = strUserName;
            V100_OP_ERROR eOPErr;
            V100_GENERAL_ERROR_CODES eGErr = 0;

            // Set before the wait so preview images come from this sensor's type.
            m_SelectedSensorID = nSensorID;

            V100_INTERFACE_COMMAND_TYPE V100InterfaceCommandType = new V100_INTERFACE_COMMAND_TYPE();
            // The command settings are read, the TimeOut is set to 15 and written back, so the
            // change lasts for later operations on this device until another method sets it.
            hr = V100_Get_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);
            V100InterfaceCommandType.TimeOut = 15;
            hr = V100_Set_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);

            // Starts enrollment into group nSelectedGroupID with the user name and finger given;
            // the result of the operation comes from the wait below.
            hr = V100_ID_Enroll_User_Record(ref ls.m_V100DevTransInfo, usrRecordIn);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_ERROR;
            }

            // The caller's callback gets preview images while the finger is captured; returning -2
            // from it cancels the enrollment.
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, callbackFunc);

            // Four device errors get their own codes; any other non-OK status, including one
            // produced by a cancel from the callback, is reported as BIO_ERR_ENROLL_ERROR unless
            // the device reports ERROR_CAPTURE_CANCELLED.
            if (eOPErr != V100_OP_ERROR.STATUS_OK)
            {
                if (eOPErr == V100_OP_ERROR.ERROR_ID_USER_EXISTS)
                    return VCOM_BIO_ERROR_CODES.BIO_ERR_USER_FINGER_RECORD_EXISTS;

                else
                    if (eOPErr == V100_OP_ERROR.ERROR_ID_DB_FULL)
                        return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_USER_FINGER_FULL;

                    else
                        if (eOPErr == V100_OP_ERROR.ERROR_CAPTURE_CANCELLED)
                            return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_CANCELED;

                        else
                            if (eOPErr == V100_OP_ERROR.ERROR_ID_DUPLICATE)
                                return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_DUPLICATE;

                            else
                                return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_ERROR;

            }

            int pnCurrentCapturedImageOrderingIndex = 0;
            uint pnCompositeImageSize = 0;
            // One byte per pixel: a 300 by 400 composite size gives a 120000-byte buffer.
            byte[] compImgBuf = new byte[ls.m_V100InterfaceConfigType.Composite_Image_Size_X * ls.m_V100InterfaceConfigType.Composite_Image_Size_Y];

            // The ordering index written by the device is passed on to the final callback.
            eGErr = V100_Get_Composite_Image(ref ls.m_V100DevTransInfo, compImgBuf, ref pnCurrentCapturedImageOrderingIndex, ref pnCompositeImageSize);
            if(eGErr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return VCOM_BIO_ERROR_CODES.BIO_ERR_ENROLL_ERROR;

            MX00_ID_RESULT pResult = new MX00_ID_RESULT();
            // The final callback gets the composite image with STATUS_COMPOSITE_IMAGE, an empty
            // result and eOPErr, which is STATUS_OK at this point; its return value is not used.
            callbackFunc(compImgBuf, ls.m_V100InterfaceConfigType.Composite_Image_Size_X,
                                                       ls.m_V100InterfaceConfigType.Composite_Image_Size_Y,
                                                       1, pnCurrentCapturedImageOrderingIndex,
                                                       VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, pResult, eOPErr, V100_ACQ_STATUS_TYPE.ACQ_DONE, 0);

            return VCOM_BIO_ERROR_CODES.BIO_OK;
        }

        /* Set the working database */
        public Boolean SetWorkingDB(uint nSensorID, uint nSelectedGroupID)
        {
            // No m_Initialized check is made here; the sensor ID is recorded so the wait uses this
            // sensor's type.
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;

            V100_GENERAL_ERROR_CODES hr = V100_GENERAL_ERROR_CODES.GEN_OK;

            // Changing the working database is asynchronous, so success is decided by the status
            // after the wait.
            hr = V100_ID_Set_Working_DB(ref ls.m_V100DevTransInfo, nSelectedGroupID);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return false;
            V100_OP_ERROR eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, null);
            if (eOPErr != V100_OP_ERROR.STATUS_OK)
            {
                return false;
            }
            // The delegate fires only after the device confirmed the switch.
            m_IDSetWorkingDBText(nSelectedGroupID);
            return true;
        }

        /* Identify a user */
        public Boolean Identify(uint nSensorID, uint nSelectedGroupID, IDCallbackDelegate callbackFunc)
        {
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;

            V100_INTERFACE_COMMAND_TYPE V100InterfaceCommandType = new V100_INTERFACE_COMMAND_TYPE();
            // Unlike Enroll and CaptureImage, a failure reading the command settings stops the
            // identify before anything starts.
            V100_GENERAL_ERROR_CODES hr = V100_Get_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return false;
            }
            // Capture with no timeout
            V100InterfaceCommandType.TimeOut = 0;
            // A TimeOut of 0 is written back to the device, so it also applies to later operations
            // until another method sets a new TimeOut.
            hr = V100_Set_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);

            // Identification runs against the device's working database, not against
            // nSelectedGroupID, which is not sent to the device here.
            hr = V100_ID_Identify(ref ls.m_V100DevTransInfo);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return false;
            }

            // The callback receives preview images during the capture and can cancel by returning
            // -2.
            V100_OP_ERROR eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, ls.m_V100InterfaceConfigType, callbackFunc);
            // No match and user not found are normal outcomes of identification, so they continue
            // to the result fetch; any other non-OK status ends with false.
            if (eOPErr != V100_OP_ERROR.STATUS_ID_NO_MATCH &&
                eOPErr != V100_OP_ERROR.STATUS_ID_USER_NOT_FOUND)
            {
                if (eOPErr != V100_OP_ERROR.STATUS_OK)
                    return false;
            }

            MX00_ID_RESULT res = new MX00_ID_RESULT();
            // The match result is read only after the operation finished, since it is produced by
            // the completed identify.
            hr = V100_ID_Get_Result(ref ls.m_V100DevTransInfo, ref res);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return false;
            }

            int pnCurrentCapturedImageOrderingIndex = 0;
            uint pnCompositeImageSize = 0;
            // Sized from the stored configuration at one byte per pixel.
            byte[] compImgBuf = new byte[ls.m_V100InterfaceConfigType.Composite_Image_Size_X * ls.m_V100InterfaceConfigType.Composite_Image_Size_Y];

            hr = V100_Get_Composite_Image(ref ls.m_V100DevTransInfo, compImgBuf, ref pnCurrentCapturedImageOrderingIndex, ref pnCompositeImageSize);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                return false;

            // The final callback carries the composite image, the match result and the completion
            // status, so the caller can tell a match from no match; the method returns true for
            // both.
            callbackFunc(compImgBuf, ls.m_V100InterfaceConfigType.Composite_Image_Size_X,
                                     ls.m_V100InterfaceConfigType.Composite_Image_Size_Y,
                                     1, pnCurrentCapturedImageOrderingIndex,
                                     VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, res, eOPErr, V100_ACQ_STATUS_TYPE.ACQ_DONE, 0);
            return true;
        }

        /// <summary>
        /// This polls the device every 100 ms until it leaves acquisition mode. OP_COMPLETE returns
        /// the operation's error code, taken from nParameter, and OP_ERROR returns that code at once.
        /// </summary>
        private V100_OP_ERROR WaitForOperationCompletion(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType, IDCallbackDelegate callbackFunc)
        {
            // Reused across polls; each V100_Get_OP_Status call overwrites it.
            V100_OP_STATUS opStatus = new V100_OP_STATUS();
            while (true)
            {
                V100_GENERAL_ERROR_CODES hr = V100_Get_OP_Status(ref pDev, ref opStatus);
                // A failed status read is returned as ERROR_ID_PARAMETER, which callers cannot
                // tell apart from the same code reported by the device.
                if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                {
                    return V100_OP_ERROR.ERROR_ID_PARAMETER;
                }
                switch (opStatus.nMode)
                {
                    case V100_OP_MODE.OP_IN_PROGRESS:
                        // All of these acquisition states keep the wait going and produce one
                        // preview per poll when a callback is given.
                        switch (opStatus.eAcqStatus)
                        {
                            case V100_ACQ_STATUS_TYPE.ACQ_DONE:
                            case V100_ACQ_STATUS_TYPE.ACQ_PROCESSING:
                            case V100_ACQ_STATUS_TYPE.ACQ_NOOP:
                            case V100_ACQ_STATUS_TYPE.ACQ_BUSY:
                            case V100_ACQ_STATUS_TYPE.ACQ_NO_FINGER_PRESENT:
                            case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_UP: 
                            case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_DOWN: 
                            case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_LEFT: 
                            case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_RIGHT: 
                            case V100_ACQ_STATUS_TYPE.ACQ_FINGER_POSITION_OK:
                            {   
                                // Guards the index below; with an empty list no preview is made
                                // and polling continues.
                                if (m_LumiSensorList.Count > 0)
                                {
                                    V100_GENERAL_ERROR_CODES ret = V100_GENERAL_ERROR_CODES.GEN_ERROR_DEVICE_NOT_FOUND;
                                    // The sensor type comes from m_SelectedSensorID, not from
                                    // pDev, so the caller must have selected the sensor being
                                    // waited on.
                                    Sensor ls = (Sensor)m_LumiSensorList[(int)m_SelectedSensorID];
                                    uint pnImageSize = 0;
                                    // The buffer size comes from the configuration passed in, one
                                    // byte per pixel of the native image.
                                    byte[] previewImage = new byte[V100InterfaceConfigType.Native_Image_Size_X * V100InterfaceConfigType.Native_Image_Size_Y];
                                    // MIRLIN and DUALIO sensors get no image from the device
                                    // during the wait; instead the frame is filled with 255 in
                                    // every byte.
                                    if ((ls.m_sensorType != _V100_SENSOR_TYPE.MIRLIN) &&
                                        (ls.m_sensorType != _V100_SENSOR_TYPE.DUALIO))
                                    {
                                        // The native image is read into the buffer; only a GEN_OK
                                        // result lets the callback see it.
                                        ret = V100_Get_Image(ref pDev, V100_IMAGE_TYPE.IMAGE_NATIVE_1, previewImage, ref pnImageSize);
                                    }
                                    else
                                    {
                                        ret = V100_GENERAL_ERROR_CODES.GEN_OK;
                                        for (int i = 0; i < ls.m_V100InterfaceConfigType.Native_Image_Size_X * ls.m_V100InterfaceConfigType.Native_Image_Size_Y; i++)
                                            previewImage[i] = 255;
                                    }
                                    if (ret == V100_GENERAL_ERROR_CODES.GEN_OK)
                                    {
                                        // With a null callback, as in most internal waits, the
                                        // image is read but not passed on.
                                        if (callbackFunc != null)
                                        {
                                            int userCancelled = callbackFunc(previewImage,
                                                                             V100InterfaceConfigType.Native_Image_Size_X,
                                                                             V100InterfaceConfigType.Native_Image_Size_Y,
                                                                             1, 0,
                                                                             VCOM_BIO_STATUS_TYPE.STATUS_PD_IMAGE,
                                                                             new MX00_ID_RESULT(), V100_OP_ERROR.STATUS_OK, opStatus.eAcqStatus, opStatus.nParameter);
                                            if (userCancelled == -2)//user cancels
                                            {
                                                // The cancel is sent to the device, then a new wait
                                                // with no callback runs until the device reports
                                                // completion or error; its status becomes this
                                                // method's result.
                                                V100_Arm_Trigger(ref pDev, V100_TRIGGER_MODE.CANCEL_VERIFICATION);
                                                return WaitForOperationCompletion(ref pDev, V100InterfaceConfigType, null);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                            // A timeout during acquisition does not end the loop. The wait goes on
                            // until the device reports OP_COMPLETE or OP_ERROR.
                            case V100_ACQ_STATUS_TYPE.ACQ_TIMEOUT:
                            {
                                break;
                            }
                        }
                        // Leaves the mode switch, so the loop sleeps and polls again.
                        break;
                    case V100_OP_MODE.OP_COMPLETE:
                        {
                            // The callback gets a null image with the final code so the caller can
                            // see that the operation ended.
                            if (callbackFunc != null)
                                callbackFunc(null, 0, 0, 0, 0, VCOM_BIO_STATUS_TYPE.STATUS_PD_IMAGE, new MX00_ID_RESULT(), (V100_OP_ERROR)opStatus.nParameter, opStatus.eAcqStatus, opStatus.nParameter);
                            // On completion nParameter carries the operation's result; STATUS_OK
                            // means success, as the callers test.
                            return (V100_OP_ERROR)opStatus.nParameter;
                        }
                    case V100_OP_MODE.OP_ERROR:
                        // An error ends the wait without a callback; the caller gets the code from
                        // nParameter.
                        return (V100_OP_ERROR)opStatus.nParameter;
                    default:
                        // Any other mode, such as an idle device, keeps polling, so a device that
                        // never completes keeps this loop running.
                        break;
                }
                // About ten polls a second; each one can produce one preview image.
                System.Threading.Thread.Sleep(100);
            }
        }

        /* Capture image from sensor */
        public Boolean CaptureImage(uint nSensorID, CaptureCallbackDelegate callbackFunc)
        {
            // No template is wanted, so the template size is a local that is discarded.
            uint templateSize = 0;
            return CaptureImage(nSensorID, callbackFunc, null, ref templateSize);
        }
        /// <summary>
        /// Captures one finger, sending a preview image to the callback on each poll and the
        /// composite image at the end; with a non-null pTemplate it also fills the template and its
        /// size.
        /// </summary>
        public Boolean CaptureImage(uint nSensorID, CaptureCallbackDelegate callbackFunc, byte[] pTemplate, ref uint nTemplateSize)
        {
            if (!m_Initialized)
                return false;

            V100_GENERAL_ERROR_CODES hr = V100_GENERAL_ERROR_CODES.GEN_OK;

            // m_SelectedSensorID is not changed here, since this method polls the device itself
            // instead of using WaitForOperationCompletion.
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];

            V100_INTERFACE_COMMAND_TYPE V100InterfaceCommandType = new V100_INTERFACE_COMMAND_TYPE();
            hr = V100_Get_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);
            // Same TimeOut value as Enroll and EnrollandVerify, written back to the device before
            // the trigger is armed.
            V100InterfaceCommandType.TimeOut = 15;
            hr = V100_Set_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);

            V100_ACQ_STATUS_TYPE eVCOM_sts = V100_ACQ_STATUS_TYPE.ACQ_NOOP;
            // Arms the device to capture when a finger is detected; the loop below then polls the
            // acquisition status.
            hr = V100_Arm_Trigger(ref ls.m_V100DevTransInfo, V100_TRIGGER_MODE.TRIGGER_FINGER_DETECT);
            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
            {
                return false;
            }

            while (true)
            {
                // Polls every 10 ms, more often than WaitForOperationCompletion.
                System.Threading.Thread.Sleep(10);

                // The status is read before the image, and the switch below acts on this value
                // after the callback has seen it.
                hr = V100_Get_Acq_Status(ref ls.m_V100DevTransInfo, ref eVCOM_sts);
                if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                {
                    return false;
                }

                // Get the image
                uint imageSize = 0;
                // A new buffer of one byte per native pixel is allocated on every poll.
                byte[] imageBuf = new byte[ls.m_V100InterfaceConfigType.Native_Image_Size_X * ls.m_V100InterfaceConfigType.Native_Image_Size_Y];

                if ((ls.m_sensorType != _V100_SENSOR_TYPE.MIRLIN) &&
                    (ls.m_sensorType != _V100_SENSOR_TYPE.DUALIO))
                {
                    // A failed image read ends the capture at once with false.
                    hr = V100_Get_Image(ref ls.m_V100DevTransInfo, V100_IMAGE_TYPE.IMAGE_NATIVE_1, imageBuf, ref imageSize);
                    if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                    {
                        return false;
                    }
                    // Every poll shows the callback the live image and the current status;
                    // callbackFunc must not be null here, since it is called without a check.
                    int nUserCancelledFromCaptureCB = callbackFunc(imageBuf,
                                                                   ls.m_V100InterfaceConfigType.Native_Image_Size_X,
                                                                   ls.m_V100InterfaceConfigType.Native_Image_Size_Y,
                                                                   1, 0,
                                                                   VCOM_BIO_STATUS_TYPE.STATUS_PD_IMAGE, eVCOM_sts);
                    // A return of -2 from the callback cancels the device trigger and ends the
                    // capture with false.
                    if (nUserCancelledFromCaptureCB == -2)
                    {
                        hr = V100_Arm_Trigger(ref ls.m_V100DevTransInfo, V100_TRIGGER_MODE.CANCEL_VERIFICATION);
                        return false;
                    }
                }
                else
                {
                    // MIRLIN and DUALIO sensors are not asked for a live image; the callback gets
                    // a frame with 255 in every byte.
                    for (int i = 0; i < ls.m_V100InterfaceConfigType.Native_Image_Size_X * ls.m_V100InterfaceConfigType.Native_Image_Size_Y; i++)
                        imageBuf[i] = 255;
                    int nUserCancelledFromCaptureCB = callbackFunc(imageBuf,
                                                                   ls.m_V100InterfaceConfigType.Native_Image_Size_X,
                                                                   ls.m_V100InterfaceConfigType.Native_Image_Size_Y,
                                                                   1, 0,
                                                                   VCOM_BIO_STATUS_TYPE.STATUS_PD_IMAGE, eVCOM_sts);
                    if (nUserCancelledFromCaptureCB == -2)
                    {
                        hr = V100_Arm_Trigger(ref ls.m_V100DevTransInfo, V100_TRIGGER_MODE.CANCEL_VERIFICATION);
                        return false;
                    }
                }

                switch (eVCOM_sts)
                {
                    // Only ACQ_DONE ends with true; the composite image is fetched after capture
                    // finishes.
                    case V100_ACQ_STATUS_TYPE.ACQ_DONE:
                        {
                            int pnCurrentCapturedImageOrderingIndex = 0;
                            uint pnCompositeImageSize = 0;
                            byte[] compImgBuf = new byte[ls.m_V100InterfaceConfigType.Composite_Image_Size_X * ls.m_V100InterfaceConfigType.Composite_Image_Size_Y];

                            hr = V100_Get_Composite_Image(ref ls.m_V100DevTransInfo, compImgBuf, ref pnCurrentCapturedImageOrderingIndex, ref pnCompositeImageSize);
                            if (hr != V100_GENERAL_ERROR_CODES.GEN_OK)
                                return false;

                            if (pTemplate != null)
                            {
                                // The template is written into pTemplate and its length into
                                // nTemplateSize; the caller sizes the buffer.
                                V100_Get_Template(ref ls.m_V100DevTransInfo, pTemplate, ref nTemplateSize);
                            }

                            // The final callback uses STATUS_COMPOSITE_IMAGE and the device's
                            // ordering index; its return value is not used.
                            callbackFunc(compImgBuf, ls.m_V100InterfaceConfigType.Composite_Image_Size_X,
                                                   ls.m_V100InterfaceConfigType.Composite_Image_Size_Y,
                                                   1, pnCurrentCapturedImageOrderingIndex,
                                                   VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, eVCOM_sts);
                            return true;
                        }
                    // These states keep polling; only the preview above was sent for them.
                    case V100_ACQ_STATUS_TYPE.ACQ_PROCESSING:
                    case V100_ACQ_STATUS_TYPE.ACQ_NOOP:
                    case V100_ACQ_STATUS_TYPE.ACQ_BUSY:
                    case V100_ACQ_STATUS_TYPE.ACQ_NO_FINGER_PRESENT:
                    case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_UP:
                    case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_DOWN:
                    case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_LEFT:
                    case V100_ACQ_STATUS_TYPE.ACQ_MOVE_FINGER_RIGHT:
                    case V100_ACQ_STATUS_TYPE.ACQ_FINGER_POSITION_OK:
                    {
                        // No change from previous polling status
                        break;
                    }
                    // A cancel reported by the device ends with false after an error callback with
                    // no image and an index of -1.
                    case V100_ACQ_STATUS_TYPE.ACQ_CANCELLED_BY_USER:
                        {
                            if (callbackFunc != null)
                                callbackFunc(null, ls.m_V100InterfaceConfigType.Composite_Image_Size_X,
                                                   ls.m_V100InterfaceConfigType.Composite_Image_Size_Y,
                                                   0, -1,
                                                   VCOM_BIO_STATUS_TYPE.STATUS_ERROR, eVCOM_sts);
                            return false;
                        }                       
                    // A device timeout ends the capture the same way as a cancel; statuses not
                    // listed in this switch keep the loop polling.
                    case V100_ACQ_STATUS_TYPE.ACQ_TIMEOUT:
                        {
                            if (callbackFunc != null)
                                callbackFunc(null, ls.m_V100InterfaceConfigType.Composite_Image_Size_X,
                                                   ls.m_V100InterfaceConfigType.Composite_Image_Size_Y,
                                                   0, -1,
                                                   VCOM_BIO_STATUS_TYPE.STATUS_ERROR, eVCOM_sts);
                            return false;
                        }
                    }
                }
            }

        /// <summary>
        /// Compares two templates on the device and writes the score into nMatchScore; the native
        /// result code is not passed back, so on failure the caller sees whatever the score holds.
        /// </summary>
        public void Match(uint nSensorID, byte[] pTemplate1, uint nTemplateSize1, byte[] pTemplate2, uint nTemplateSize2, ref uint nMatchScore)
        {
            // A 10 ms pause before the match call, matching the poll interval CaptureImage uses.
            System.Threading.Thread.Sleep(10);
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];
            m_SelectedSensorID = nSensorID;
            V100_GENERAL_ERROR_CODES hr;

            hr = V100_Match(ref ls.m_V100DevTransInfo, pTemplate1, nTemplateSize1, pTemplate2, nTemplateSize2, ref nMatchScore);
        }

        /* Enroll and verify a fingerprint */
        public VCOM_BIO_ENROLL_VERIFY_CODES EnrollandVerify(uint nSensorID, EnrollandVerifyCallbackDelegate callbackFunc)
        {
            if (!m_Initialized)
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_ERR;

            V100_GENERAL_ERROR_CODES hr = V100_GENERAL_ERROR_CODES.GEN_OK;

            // Set before any wait so the previews, if any, use this sensor's type.
            m_SelectedSensorID = nSensorID;
            Sensor ls = (Sensor)m_LumiSensorList[(int)nSensorID];

            V100_INTERFACE_COMMAND_TYPE V100InterfaceCommandType = new V100_INTERFACE_COMMAND_TYPE();
            hr = V100_Get_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);
            V100InterfaceCommandType.TimeOut = 15;
            hr = V100_Set_Cmd(ref ls.m_V100DevTransInfo, ref V100InterfaceCommandType);

			// This status is never updated in this method, so every callback here reports
			// ACQ_NOOP.
			V100_ACQ_STATUS_TYPE eVCOM_sts = V100_ACQ_STATUS_TYPE.ACQ_NOOP;

            // ************************ Enroll and Verify ************************

            V100_INTERFACE_CONFIGURATION_TYPE V100InterfaceConfigType = new V100_INTERFACE_CONFIGURATION_TYPE();
            // The configuration is read fresh here rather than taken from the Sensor, and it sizes
            // all image buffers below.
            V100_GENERAL_ERROR_CODES ret = V100_Get_Config(ref ls.m_V100DevTransInfo, ref V100InterfaceConfigType);

            uint nComSizeX = V100InterfaceConfigType.Composite_Image_Size_X;
            uint nComSizeY = V100InterfaceConfigType.Composite_Image_Size_Y;
            

            // One composite buffer per capture step, one byte per pixel; the fourth capture reuses
            // the third buffer.
            byte[] compImageEnroll = new byte[nComSizeX * nComSizeY];
            byte[] compImageVerify = new byte[nComSizeX * nComSizeY];
            byte[] compImageSecondVerify = new byte[nComSizeX * nComSizeY];

            // Each template buffer holds 2048 bytes, the same size used for template instances
            // elsewhere in this class.
            byte[] TemplateEnroll = new byte[2048];
            byte[] TemplateVerify = new byte[2048];
            byte[] TemplateSecondVerify = new byte[2048];
            
            int pnLiveTemplateOrderingIndex = 0;
            // The sizes are filled by each capture and passed to V100_Match so only the written
            // part of each template is compared.
            uint pTemplateSizeEnroll_1 = 0, pTemplateSizeVerify_1 = 0, pTemplateSizeSecondVerify_1 = 0, nReceivedMatchScore_sameFinger = 0, nReceivedMatchScore_secondFinger = 0;

            // A failure of this first capture is the only capture failure that ends the method
            // early; later capture results are not tested.
            ret = V100_Capture(ref ls.m_V100DevTransInfo, compImageEnroll, ref nComSizeX, ref nComSizeY, TemplateEnroll, ref pTemplateSizeEnroll_1, ref pnLiveTemplateOrderingIndex, 1, 1);
            if (ret != V100_GENERAL_ERROR_CODES.GEN_OK)
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_ERR;

            // Waits without a callback, so no preview images appear during any of the four
            // captures.
            V100_OP_ERROR eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, V100InterfaceConfigType, null);
            // The callback sees each composite image after its capture; its return value is stored
            // but no cancel is acted on.
            int nUserCancelledFromCaptureCB = callbackFunc(compImageEnroll, V100InterfaceConfigType.Composite_Image_Size_X, V100InterfaceConfigType.Composite_Image_Size_Y, 1, 0, VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, eVCOM_sts);
            // A 100 ms pause separates each capture from the next.
            System.Threading.Thread.Sleep(100);
            
            ret = V100_Capture(ref ls.m_V100DevTransInfo, compImageVerify, ref nComSizeX, ref nComSizeY, TemplateVerify, ref pTemplateSizeVerify_1, ref pnLiveTemplateOrderingIndex, 1, 1);
                 
            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, V100InterfaceConfigType, null);
            nUserCancelledFromCaptureCB = callbackFunc(compImageVerify, V100InterfaceConfigType.Composite_Image_Size_X, V100InterfaceConfigType.Composite_Image_Size_Y, 1, 0, VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, eVCOM_sts);
            
            // First check: the enrollment capture against the second capture.
            ret = V100_Match(ref ls.m_V100DevTransInfo, TemplateEnroll, pTemplateSizeEnroll_1, TemplateVerify, pTemplateSizeVerify_1, ref nReceivedMatchScore_sameFinger);

            // A score below 30000 ends the flow before the third capture.
            if (nReceivedMatchScore_sameFinger < 30000)
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_ERR_DIFF_FINGER;

            System.Threading.Thread.Sleep(100);
            ret = V100_Capture(ref ls.m_V100DevTransInfo, compImageSecondVerify, ref nComSizeX, ref nComSizeY, TemplateSecondVerify, ref pTemplateSizeSecondVerify_1, ref pnLiveTemplateOrderingIndex, 1, 1);

            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, V100InterfaceConfigType, null);
            nUserCancelledFromCaptureCB = callbackFunc(compImageSecondVerify, V100InterfaceConfigType.Composite_Image_Size_X, V100InterfaceConfigType.Composite_Image_Size_Y, 1, 0, VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, eVCOM_sts);
            // Second check: the enrollment capture against the third capture, with the same 30000
            // threshold.
            ret = V100_Match(ref ls.m_V100DevTransInfo, TemplateEnroll, pTemplateSizeEnroll_1, TemplateSecondVerify, pTemplateSizeSecondVerify_1, ref nReceivedMatchScore_secondFinger);
            
            if (nReceivedMatchScore_secondFinger < 30000)
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_ERR_DIFF_FINGER;

            uint nReceivedScore = 0;

            System.Threading.Thread.Sleep(100);
            // The fourth capture overwrites the third capture's image, template and size buffers.
            ret = V100_Capture(ref ls.m_V100DevTransInfo, compImageSecondVerify, ref nComSizeX, ref nComSizeY, TemplateSecondVerify, ref pTemplateSizeSecondVerify_1, ref pnLiveTemplateOrderingIndex, 1, 1);

            eOPErr = WaitForOperationCompletion(ref ls.m_V100DevTransInfo, V100InterfaceConfigType, null);
            nUserCancelledFromCaptureCB = callbackFunc(compImageSecondVerify, V100InterfaceConfigType.Composite_Image_Size_X, V100InterfaceConfigType.Composite_Image_Size_Y, 1, 0, VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE, eVCOM_sts);
            
            // The last check compares the second capture with the fourth, not with the enrollment
            // capture.
            ret = V100_Match(ref ls.m_V100DevTransInfo, TemplateVerify, pTemplateSizeVerify_1, TemplateSecondVerify, pTemplateSizeSecondVerify_1, ref nReceivedScore);
            
            // A score of exactly 28000 passes; only a lower score gives BIO_ENV_ERR_VERIFY.
            if (nReceivedScore < 28000)
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_ERR_VERIFY;
            else
                return VCOM_BIO_ENROLL_VERIFY_CODES.BIO_ENV_OK;
        }
    }
}
