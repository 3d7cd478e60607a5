/*
 * Declares the managed side of two native libraries: P/Invoke entry points plus the enums and
 * structs whose memory layout those calls marshal. Every import from VCOMExample.dll returns
 * V100_GENERAL_ERROR_CODES, and all of them except V100_Get_Num_USB_Devices take a
 * V100_DEVICE_TRANSPORT_INFO by ref, so a caller holds one instance and passes it to each call,
 * from V100_Open to V100_Close. The single LumiInOpAPI.dll import returns LumiStatus instead. The
 * structs use the default sequential layout, so field order, field types and MarshalAs sizes fix
 * the bytes the native side sees, and changing one field shifts every offset after it. Apart from
 * the sensor-name table, no state is kept here.
 */
using System;
using System.Runtime.InteropServices;

namespace VCOMWrapper
{
	public static class VCOMWrapper
	{
        /// <summary>
        /// Both library names are resolved by the runtime loader on the first call into each
        /// import, not when the class loads, so a missing DLL only surfaces at that first call.
        /// </summary>
        const string LUMI_VCOM_DLL = "VCOMExample.dll";
        const string LUMI_INOP_API_DLL = "LumiInOpAPI.dll";
		
        #region LumiStatus
		/// <summary>
		/// Values up to 16384 are distinct single bits, while most values from 32768 up are 32768
		/// plus one of those bits (32769 = 32768 + 1, 33024 = 32768 + 256), and the last five run
		/// on consecutively from 36880. The enum has no Flags attribute, so a value not listed here
		/// prints as a bare number.
		/// </summary>
		public enum LumiStatus : int
		{
			LUMI_STATUS_OK =                              0,
			LUMI_STATUS_ERROR_DEVICE_OPEN =               1,
			LUMI_STATUS_ERROR_DEVICE_CLOSE =              2,
			LUMI_STATUS_ERROR_CMD_NOT_SUPPORTED =         4,
			LUMI_STATUS_ERROR_COMM_LINK =                 8,
			LUMI_STATUS_ERROR_PREPROCESSOR =              16,
			LUMI_STATUS_ERROR_CALIBRATION =               32,
			LUMI_STATUS_ERROR_BUSY =                      64,
			LUMI_STATUS_ERROR_INVALID_PARAMETER =         128,
			LUMI_STATUS_ERROR_TIMEOUT =                   256,
			LUMI_STATUS_ERROR_INVALID_TEMPLATE =          512,
			LUMI_STATUS_ERROR_MEMORY_ALLOCATION =         1024,
			LUMI_STATUS_ERROR_INVALID_DEVICE_ID =         2048,
			LUMI_STATUS_ERROR_INVALID_CONNECTION_ID =     4096,
			LUMI_STATUS_ERROR_CONFIG_UNSUPPORTED =        8192,
			LUMI_STATUS_UNSUPPORTED =                     16384,
			LUMI_STATUS_INTERNAL_ERROR =                  32768,
			LUMI_STATUS_INVALID_PARAMETER =               32769,
			LUMI_STATUS_DEVICE_TIMEOUT =                  32770,
			LUMI_STATUS_INVALID_OPTION =                  32772,
			LUMI_STATUS_ERROR_MISSING_SPOOFTPL =          32776,
			LUMI_STATUS_CANCELLED_BY_USER =               32784,
			LUMI_STATUS_INVALID_FOLDER =                  32800,
			LUMI_STATUS_DC_OPTIONS_NOT_SET =              32832,
			LUMI_STATUS_INCOMPATIBLE_FIRMWARE =           32896,
			LUMI_STATUS_NO_DEVICE_FOUND =                 33024,
			LUMI_STATUS_ERROR_READ_FILE  =                33280,
			LUMI_STATUS_ERROR_WRITE_FILE =                33792,
			LUMI_STATUS_INVALID_FILE_FORMAT =             34816,
			LUMI_STATUS_ERROR_TIMEOUT_LATENT =            36864,
			LUMI_STATUS_QUALITY_MAP_NOT_GENERATED =       36880,
			LUMI_STATUS_THREAD_ERROR =                    36881,
			LUMI_STATUS_ERROR_SENSOR_COMM_TIMEOUT =       36882,
			LUMI_STATUS_DEVICE_STATUS_ERROR =             36883,
			LUMI_STATUS_ERROR_BAD_INSTALLATION =          36884,
		} // LumiStatus

		/// <summary>
		/// The image array is passed as a pointer with no length, so it must already hold as much
		/// data as the native side reads for the given width, height and other parameters. The
		/// score comes back through nNFIQ, and the status comes back as LumiStatus rather than
		/// V100_GENERAL_ERROR_CODES.
		/// </summary>
		[DllImport(LUMI_INOP_API_DLL,CallingConvention = CallingConvention.Cdecl)]
		public static extern LumiStatus LumiComputeNFIQFromImage(
				                                    byte[]       pImage,                 // In:  
				                                    uint         nWidth,                 // In:  
				                                    uint         nHeight,                // In:  
				                                    uint         nBPP,                   // In:  
				                                    uint         nDPI,                   // In:  
				                                    ref int      nNFIQ                   // Out: 
				                                    );
        #endregion

		#region generic vcom api return status values

		/// <summary>
		/// This is the return type of every VCOMExample.dll import. Values 1 to 64 are single bits,
		/// then 128 to 171 run consecutively, and GEN_LAST = 172 is one past the highest listed
		/// code.
		/// </summary>
		public enum V100_GENERAL_ERROR_CODES : int
		{
			GEN_OK = 0,
			GEN_ENCRYPTION_FAIL = 1,
			GEN_DECRYPTION_FAIL = 2,
			GET_PD_INIT_FAIL = 4,
			PD_HISTOGRAM_FAIL = 8,
			INVALID_ACQ_MODE = 16,
			BURNIN_THREAD_FAIL = 32,
			UPDATER_THREAD_FAIL = 64,
			GEN_ERROR_START = 128,
			GEN_ERROR_PROCESSING = 129,
			GEN_ERROR_VERIFY = 130,
			GEN_ERROR_MATCH = 131,
			GEN_ERROR_INTERNAL = 132,
			GEN_ERROR_INVALID_CMD = 133,
			GEN_ERROR_PARAMETER = 134,
			GEN_NOT_SUPPORTED = 135,
			GEN_INVALID_ARGUEMENT = 136,
			GEN_ERROR_TIMEOUT = 137,
			GEN_ERROR_LICENSE = 138,
			GEN_ERROR_COMM_TIMEOUT = 139,
			GEN_FS_ERR_CD = 140,
			GEN_FS_ERR_DELETE = 141,
			GEN_FS_ERR_FIND = 142,
			GEN_FS_ERR_WRITE = 143,
			GEN_FS_ERR_READ = 144,
			GEN_FS_ERR_FORMAT = 145,
			GEN_ERROR_MEMORY = 146,
			GEN_ERROR_RECORD_NOT_FOUND = 147,
			GEN_VER_INVALID_RECORD_FORMAT = 148,
			GEN_ERROR_DB_FULL = 149,
			GEN_ERROR_INVALID_SIZE = 150,
			GEN_ERROR_TAG_NOT_FOUND = 151,
			GEN_ERROR_APP_BUSY = 152,
			GEN_ERROR_DEVICE_UNCONFIGURED = 153,
			GEN_ERROR_TIMEOUT_LATENT = 154,
			GEN_ERROR_DB_NOT_LOADED = 155,
			GEN_ERROR_DB_DOESNOT_EXIST = 156,
			GEN_ERROR_ENROLLMENTS_DO_NOT_MATCH = 157,
			GEN_ERROR_USER_NOT_FOUND = 158,
			GEN_ERROR_DB_USER_FINGERS_FULL = 159,
			GEN_ERROR_DB_USERS_FULL = 160,
			GEN_ERROR_USER_EXISTS = 161,
			GEN_ERROR_DEVICE_NOT_FOUND = 162,
			GEN_ERROR_DEVICE_NOT_READY = 163,
			GEN_ERROR_PIPE_READ = 164,
			GEN_ERROR_PIPE_WRITE = 165,
			GEN_ERROR_SENGINE_SHUTTING_DOWN = 166,
			GEN_ERROR_SPOOF_DETECTED = 167,
			GEN_ERROR_DATA_UNAVAILABLE = 168,
			GEN_ERROR_CRYPTO_FAIL = 169,
			GEN_ERROR_CAPTURE_CANCELLED = 170,
			GEN_ERROR_ENROLLMENT_INCOMPLETE = 171,
			GEN_LAST = 172,
		} // V100_GENERAL_ERROR_CODES

		/// <summary>
		/// This is the one VCOM call that needs no transport struct. The count is written into
		/// nNumDevices, which keeps its old value if the native side does not write it.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Num_USB_Devices(ref Int32 nNumDevices);

		#endregion

		#region connection functions

		/// <summary>
		/// Passed by ref to every device call, so the native side can both read it and write into
		/// it. Because it is a value type, assigning it to another variable makes a copy, and
		/// anything the native side writes reaches only the instance that was passed. The three
		/// IntPtr fields follow the process pointer width, so the struct size differs between
		/// 32-bit and 64-bit processes, and the loaded DLL has to match that width.
		/// </summary>
		public struct V100_DEVICE_TRANSPORT_INFO
		{
			public uint DeviceNumber;
			public IntPtr hRead;
			public IntPtr hWrite;
			public uint nCOMIndex;
			public uint nBaudRate;
			public IntPtr hInstance;
		} // V100_DEVICE_TRANSPORT_INFO

		/// <summary>
		/// Opening takes the transport struct by ref, so whatever the native side stores in it
		/// during the call stays in the caller's instance for the calls that follow.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Open(ref V100_DEVICE_TRANSPORT_INFO pDev);
		/// <summary>
		/// Close uses the same ref instance that the earlier calls used.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Close(ref V100_DEVICE_TRANSPORT_INFO pDev);

		#endregion

		#region capture data functions

		/// <summary>
		/// Both arrays are passed as raw pointers with no length, so they must be allocated large
		/// enough beforehand. Width, height, template size and Spoof come back through ref.
		/// getComposite and getTemplate are plain 4-byte ints rather than bool, so the caller
		/// passes numeric values for them.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Capture(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pCompositeImage, ref uint nWidth, ref uint nHeight, byte[] pTemplate, ref uint nTemplateSize, ref int Spoof, int getComposite,int getTemplate);

		/// <summary>
		/// Sends one template and its size, and the outcome is reported only through the returned
		/// code.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Verify_378(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTemplate, uint nTemplateSize);

		/// <summary>
		/// Like V100_Verify_378, but spoof and MatchScore are also written back through ref.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Verify(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTemplate, uint nTemplateSize, ref int spoof, ref uint MatchScore);



		#endregion

		#region match functions
		/// <summary>
		/// Each template travels with its own size argument, because the marshaller passes only a
		/// pointer for a byte array.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Match(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pProbeTemplate, uint nProbeTemplateSize, byte[] pGalleryTemplate, uint nGalleryTemplateSize, ref uint MatchScore);
		#endregion

		#region getter/setter functions

		/// <summary>
		/// The configuration struct is passed by ref so the native side can fill it in place. Its
		/// layout is shown below.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Config(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_INTERFACE_CONFIGURATION_TYPE ICT);

		/// <summary>
		/// 46 ushorts come before Struct_Size, then five uints, then six ushorts. Under default
		/// sequential layout this totals 128 bytes, as traced at pImageBuffer, and the native
		/// struct has to agree byte for byte.
		/// </summary>
		public struct V100_INTERFACE_CONFIGURATION_TYPE
		{
			//VID interface definitions
			public ushort Vendor_Id;
			public ushort Product_Id;
			public ushort Device_Serial_Number;  //Must use Device_Serial_Number_Ex to get more then 4 digits for serial number
			public ushort Hardware_Rev;
			public ushort Firmware_Rev;

			//Hardware support definitions
			public ushort Spoof_Rev;
			public ushort PreProc_Rev;
			public ushort Feature_Extractor_Rev;
			public ushort Matcher_Rev;
			public ushort ID_Rev;
			public ushort Imager_Chip_Version;//VID_30X (Cypress) or VID_31X (CCD)
			public ushort Number_Image_Planes;
			public ushort Native_Image_Size_X;
			public ushort Native_Image_Size_Y;
			public ushort Native_DPI;
			
			//Possibly composite images at a different size then the sensor native resolution.
			public ushort Composite_Image_Size_X;
			public ushort Composite_Image_Size_Y;
			public ushort Composite_DPI;
			public ushort Image_Format;

			public ushort Boresight_X;
			public ushort Boresight_Y;

			public ushort LED_Wavelength1;
			public ushort LED_Wavelength2;
			public ushort LED_Wavelength3;
			public ushort LED_Wavelength4;

			public ushort LED_Type1;
			public ushort LED_Type2;
			public ushort LED_Type3;
			public ushort LED_Type4;

			public ushort State1_Exposure;  // Exposure in microseconds
			public ushort State2_Exposure;
			public ushort State3_Exposure;
			public ushort State4_Exposure;

			public ushort State1_Dark_Exposure;  //Exposure in microseconds
			public ushort State2_Dark_Exposure;  //Exposure in microseconds
			public ushort State3_Dark_Exposure;  //Exposure in microseconds
			public ushort State4_Dark_Exposure;  //Exposure in microseconds

			public ushort Phy_Interface_Available;
			public ushort PreProc_Available;
			public ushort Feature_Extract_Available;
			public ushort Template_Match_Available;
			public ushort Template_Format_Available;
			public ushort Template_ID_Available;
			public ushort Presence_Detect_Available;
			public ushort FW_Flash_Available;
			public ushort Spoof_Available;
			
			public ushort Struct_Size;
			/// <summary>
			/// Two padding bytes precede this field: the 47 ushorts through Struct_Size end at byte
			/// 94, so this uint is aligned to byte 96, and the five uints end at 116. The remaining
			/// six ushorts then end at 128.
			/// </summary>
			public uint pImageBuffer;
			public uint pPDBuffer;
			public uint pStaticMask;
			public uint pDarkBuffer;
			public uint pCompositeBuffer;
			public ushort Device_Serial_Number_Ex;
			public ushort MfgStateFlag;
			public ushort RESERVED_2;
			public ushort RESERVED_3;
			public ushort RESERVED_4;
			public ushort RESERVED_5;

		} // V100_INTERFACE_CONFIGURATION_TYPE

		/// <summary>
		/// 32 ushorts with no padding, 64 bytes in all. V100_Set_Cmd passes the whole struct, so
		/// any field left at its default goes out as 0; reading the current values with
		/// V100_Get_Cmd first keeps the fields you do not change.
		/// </summary>
		public struct V100_INTERFACE_COMMAND_TYPE
		{
			public ushort Trigger_Delay;
			public ushort TimeOut;
			public ushort Override_Trigger;
			public ushort Override_HeartBeat_Display;
			public ushort Override_Default_LED;
			public ushort Match_Threshold;
			public ushort Set_Exposure_Mode;
			public ushort Select_PreProc;
			public ushort Select_Identifier;
			public ushort Select_Matcher;
			public ushort Select_Extractor;
			public ushort Select_Spoof_Model;
			public ushort Select_Template_Format;
			public ushort Exposure1;
			public ushort Exposure2;
			public ushort Exposure3;
			public ushort Exposure4;
			public ushort Gain1;
			public ushort Gain2;
			public ushort Gain3;
			public ushort Gain4;
			public ushort Struct_Size;
			public ushort Mfg_Hook;
			public ushort Select_Crop_Level;
			public ushort Calculate_Quality;
			public ushort FW_Class;
			public ushort PAD_0;
			public ushort PAD_1;
			public ushort PAD_2;
			public ushort PAD_3;
			public ushort PAD_4;
			public ushort PAD_5;
		} // V100_INTERFACE_COMMAND_TYPE

		/// <summary>
		/// 16 ushorts, 32 bytes in all, filled by ref through V100_Get_Status.
		/// </summary>
		public struct V100_INTERFACE_STATUS_TYPE
		{
			public ushort General_Error;
			public ushort Service_Error;
			public ushort BIT_Error;
			public ushort COM_Error;
			public ushort USB_Error;
			public ushort Flash_Updater_Status;
			public ushort Struct_Size;
			public ushort Latent_Detected;
			public ushort RESERVED_1;
			public ushort RESERVED_2;
			public ushort RESERVED_3;
			public ushort PAD_0;
			public ushort PAD_1;
			public ushort PAD_2;
			public ushort PAD_3;
			public ushort PAD_4;
		} // V100_INTERFACE_STATUS_TYPE

		/// <summary>
		/// Returned by V100_Get_Acq_Status and also carried in V100_OP_STATUS.eAcqStatus. Values 0
		/// to 12 are consecutive and ACQ_NOOP = 99 stands apart.
		/// </summary>
		public enum V100_ACQ_STATUS_TYPE : int
		{
			ACQ_DONE = 0,
			ACQ_PROCESSING = 1,
			ACQ_BUSY = 2,
			ACQ_TIMEOUT = 3,
			ACQ_NO_FINGER_PRESENT = 4,
			ACQ_MOVE_FINGER_UP = 5,
			ACQ_MOVE_FINGER_DOWN = 6,
			ACQ_MOVE_FINGER_LEFT = 7,
			ACQ_MOVE_FINGER_RIGHT = 8,
			ACQ_FINGER_POSITION_OK = 9,
			ACQ_CANCELLED_BY_USER = 10,
			ACQ_LATENT_DETECTED = 11,
			ACQ_FINGER_PRESENT = 12,
			ACQ_NOOP = 99,
		} // V100_ACQ_STATUS_TYPE

		/// <summary>
		/// Every value is explicit, so declaration order does not matter: CMD_RESET = 194 and
		/// CMD_SET_TAG = 135 sit out of numeric order without any effect. The only place this enum
		/// appears in a signature or struct here is V100_OP_STATUS.eMacroCommand.
		/// </summary>
		public enum V100_COMMAND_SET : int
		{
			CMD_NONE = 0,
			CMD_MATCH = 4,
			CMD_VID_STREAM = 6,
			CMD_GET_IMAGE = 65,
			CMD_SET_IMAGE = 66,
			CMD_GET_COMPOSITE_IMAGE = 67,
			CMD_SET_COMPOSITE_IMAGE = 68,
			CMD_GET_TEMPLATE = 69,
			CMD_SET_TEMPLATE = 70,
			CMD_ARM_TRIGGER = 71,
			CMD_GET_ACQ_STATUS = 72,
			CMD_GET_CONFIG = 73,
			CMD_GET_STATUS = 74,
			CMD_GET_CMD = 76,
			CMD_SET_CMD = 77,
			CMD_SET_LED = 84,
			CMD_CONFIG_COMPORT = 86,
			CMD_PROCESS = 87,
			CMD_SET_OPTION = 88,
			CMD_RESET = 194,
			CMD_TRUNCATE_378 = 89,
			CMD_MATCH_EX = 96,
			CMD_SPOOF_GET_TEMPLATE = 97,
			CMD_SET_GPIO = 98,
			CMD_GET_GPIO = 99,
			CMD_CANCEL_OPERATION = 100,
			CMD_GET_FIR_IMAGE = 101,
			CMD_SET_VERIFICATION_RULES = 128,
			CMD_GET_VERIFICATION_RULES = 129,
			CMD_ENROLL_USER = 130,
			CMD_VERIFY_USER = 131,
			CMD_DELETE_USER = 132,
			CMD_GET_DB_METRICS = 133,
			CMD_FORMAT_DB = 134,
			CMD_GET_USER = 136,
			CMD_ADD_USER = 137,
			CMD_GET_OP_STATUS = 139,
			CMD_SET_TAG = 135,
			CMD_GET_TAG = 140,
			CMD_FILE_DELETE = 181,
			CMD_ID_CREATE_DB = 112,
			CMD_ID_SET_WORKING_DB = 113,
			CMD_ID_VERIFY_USER_RECORD = 115,
			CMD_ID_GET_USER_RECORD = 116,
			CMD_ID_GET_USER_RECORD_HEADER = 163,
			CMD_ID_SET_USER_RECORD = 117,
			CMD_ID_ENROLL_USER_RECORD = 118,
			CMD_ID_IDENTIFY_378 = 119,
			CMD_ID_DELETE_DB = 120,
			CMD_ID_IDENTIFY = 121,
			CMD_ID_GET_DB_METRICS = 122,
			CMD_ID_GET_RESULT = 123,
			CMD_ID_DELETE_USER_RECORD = 124,
			CMD_ID_GET_SYSTEM_METRICS = 125,
			CMD_ID_GET_PARAMETERS = 126,
			CMD_ID_SET_PARAMETERS = 127,
			CMD_ID_VERIFY_378 = 160,
			CMD_SAVE_LAST_CAPTURE = 161,
			CMD_UPDATE_FIRMWARE = 162,
			CMD_ID_VERIFY_MANY = 164,
			CMD_ERROR = 224,
			CMD_LAST = 255,
		} // V100_COMMAND_SET

		/// <summary>
		/// Stored in V100_OP_STATUS.nMode as a 4-byte int.
		/// </summary>
		public enum V100_OP_MODE : int
		{
			NO_OP = 0,
			OP_IN_PROGRESS = 1,
			OP_ERROR = 2,
			OP_COMPLETE = 3,
		} // V100_OP_MODE

		/// <summary>
		/// Four 4-byte fields (both enums are int), 16 bytes with no padding, filled by ref through
		/// V100_Get_OP_Status.
		/// </summary>
		public struct V100_OP_STATUS
		{
			public V100_COMMAND_SET eMacroCommand;
			public V100_OP_MODE nMode;
			public uint nParameter;
			public V100_ACQ_STATUS_TYPE eAcqStatus;
		} // V100_OP_STATUS

		/// <summary>
		/// Errors and non-error outcomes share one range; STATUS_ID_MATCH = 20 and
		/// STATUS_ID_USER_FOUND = 34 are results, not failures. Values 11 to 15 and 42 to 47 are
		/// unused. This type comes back in MX00_ID_RESULT.eLastStatus.
		/// </summary>
		public enum V100_OP_ERROR : int
		{
			STATUS_OK = 0,
			ERROR_UID_EXISTS = 1,
			ERROR_ENROLLMENT_QUALIFICATION = 2,
			ERROR_UID_DOES_NOT_EXIST = 3,
			ERROR_DB_FULL = 4,
			ERROR_QUALIFICATION = 5,
			ERROR_DEV_TIMEOUT = 6,
			ERROR_USER_CANCELLED = 7,
			ERROR_SPOOF_DETECTED = 8,
			ERROR_DB_EXISTS = 9,
			ERROR_DB_DOES_NOT_EXIST = 10,
			ERROR_ID_DB_TOO_LARGE = 16,
			ERROR_ID_DB_EXISTS = 17,
			ERROR_ID_USER_EXISTS = 18,
			ERROR_ID_USER_NOT_FOUND = 19,
			STATUS_ID_MATCH = 20,
			STATUS_ID_NO_MATCH = 21,
			ERROR_ID_PARAMETER = 22,
			ERROR_ID_GENERAL = 23,
			ERROR_ID_FILE = 24,
			ERROR_ID_NOT_INITIALIZED = 25,
			ERROR_ID_DB_FULL = 26,
			ERROR_ID_DB_DOESNT_EXIST = 27,
			ERROR_ID_DB_NOT_LOADED = 28,
			ERROR_ID_RECORD_NOT_FOUND = 29,
			ERROR_ID_FS = 30,
			ERROR_ID_CREATE_FAIL = 31,
			ERROR_ID_INTERNAL = 32,
			ERROR_ID_MEM = 33,
			STATUS_ID_USER_FOUND = 34,
			STATUS_ID_USER_NOT_FOUND = 35,
			ERROR_ID_USER_FINGERS_FULL = 36,
			ERROR_ID_USER_MULTI_FINGERS_NOT_FOUND = 37,
			ERROR_ID_USERS_FULL = 38,
			ERROR_ID_OPERATION_NOT_SUPPORTED = 39,
			ERROR_ID_NOT_ENOUGH_SPACE = 40,
			ERROR_ID_DUPLICATE = 41,
			ERROR_CAPTURE_TIMEOUT = 48,
			ERROR_CAPTURE_LATENT = 49,
			ERROR_CAPTURE_CANCELLED = 50,
			ERROR_CAPTURE_INTERNAL = 51,
			STATUS_NO_OP = 255,
		} // V100_OP_ERROR

		/// <summary>
		/// Single-bit values 1, 4 and 16. MX00_DB_INIT_STRUCT.nFlags is a uint, so these need a
		/// cast when stored there; DB_INIT_FLAG_ID_DEFAULT | DB_INIT_FLAG_ID_ENHANCED, for example,
		/// gives 17.
		/// </summary>
		public enum V100_DB_INIT_FLAGS : int
		{
			DB_INIT_FLAG_ID_DEFAULT = 1,
			DB_INIT_FLAG_VERIFY_ONLY = 4,
			DB_INIT_FLAG_ID_ENHANCED = 16,
		} // V100_DB_INIT_FLAGS

		/// <summary>
		/// Four ints, 16 bytes, filled by ref through V100_Get_DB_Metrics.
		/// </summary>
		public struct V100_DB_METRICS
		{
			public int nNumUserRecordsOnDrive;
			public int nNumUserRecordsFreeEstimate;
			public int nLastMatchScore;
			public int nLastSpoofScore;
		} // V100_DB_METRICS

		/// <summary>
		/// Eight uints, 32 bytes. V100_ID_Create_DB takes it by value, so the native side receives
		/// a copy and nothing is written back into the caller's instance.
		/// </summary>
		public struct MX00_DB_INIT_STRUCT
		{
			public uint nGroupID;
			public uint nUsers;
			public uint nFingersPerUser;
			public uint nInstancesPerFinger;
			public uint nFlags;
			public uint nReserved_0;
			public uint nReserved_1;
			public uint nReserved_2;
		} // MX00_DB_INIT_STRUCT

		/// <summary>
		/// Seven 4-byte fields, 28 bytes, filled by ref through V100_ID_Get_DB_Metrics. The signed
		/// and unsigned fields have the same size, so layout does not depend on which one is used.
		/// </summary>
		public struct MX00_DB_METRICS
		{
			public uint nGroupID;
			public uint nMaxUsers;
			public uint nFingersPerUser;
			public uint nInstancesPerFinger;
			public int nFlags;
			public int nCurEnrolledUserFingers;
			public int nCurEnrolledUsers;
		} // MX00_DB_METRICS

		/// <summary>
		/// Five uints, 20 bytes. V100_ID_Get_Parameters fills it by ref, while
		/// V100_ID_Set_Parameters sends a by-value copy.
		/// </summary>
		public struct MX00_ID_PARAMETERS
		{
			public uint nSecurityLevel;
			public uint nFlags;
			public uint nParm2;
			public uint nParm3;
			public uint nParm4;
		} // MX00_ID_PARAMETERS

		/// <summary>
		/// One int, a 32-character inline string, then one uint and seven ints. With the default
		/// Ansi character set that is 4 + 32 + 32 = 68 bytes. The string field makes the struct
		/// non-blittable, so the marshaller copies it in both directions instead of pinning it.
		/// </summary>
		public struct MX00_ID_RESULT
		{
			public V100_OP_ERROR eLastStatus;
			/// <summary>
			/// ByValTStr reserves 32 inline characters including the terminator, so a user ID
			/// longer than 31 characters is cut off when marshalled to native memory.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szUserID;
			public uint nFinger;
			public int nIDScore;
			public int nM1Score;
			public int nM2Score;
			public int nSpoofScore;
			public int nIDTime;
			public int nC1Time;
			public int nC2Time;
		} // MX00_ID_RESULT

		/// <summary>
		/// A uint, 32 inline characters and two uints, 44 bytes with Ansi characters. The enroll,
		/// verify, set and delete imports take it by value as a copy; only V100_ID_Get_User_Record
		/// and V100_ID_Get_User_Record_Header take it by ref and can change it.
		/// </summary>
		public struct MX00_ID_USER_RECORD
		{
			public uint nGroupID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szUserID;
			public uint nFinger;
			public uint nInstances;
		} // MX00_ID_USER_RECORD

		/// <summary>
		/// Each element occupies 2048 inline bytes in native memory. p378Template has to be
		/// allocated at 2048 bytes, because the marshaller rejects an embedded array shorter than
		/// SizeConst.
		/// </summary>
		public struct MX00_TEMPLATE_INSTANCE
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
			public byte[] p378Template;
		} // MX00_TEMPLATE_INSTANCE

		/// <summary>
		/// Has no fields, so the by-value argument of V100_Save_Last_Capture carries no caller
		/// data.
		/// </summary>
		public struct MX00_SAVE_CAPTURE
		{
		} // MX00_SAVE_CAPTURE

		/// <summary>
		/// Fingers use 0 to 10, plain multi-finger positions 13 to 15, and palms 20 to 36; values
		/// 11, 12 and 16 to 19 are unused. LUMI_FINGER_PALM_POSITION_LAST = 37 is one past the
		/// highest value. This enum is the FingerType argument of V100_Get_FIR_Image.
		/// </summary>
		public enum V100_FINGER_PALM_POSITION : int
		{
			LUMI_FINGER_POSITION_UNKNOWN_FINGER = 0,
			LUMI_FINGER_POSITION_RIGHT_THUMB = 1,
			LUMI_FINGER_POSITION_RIGHT_INDEX_FINGER = 2,
			LUMI_FINGER_POSITION_RIGHT_MIDDLE_FINGER = 3,
			LUMI_FINGER_POSITION_RIGHT_RING_FINGER = 4,
			LUMI_FINGER_POSITION_RIGHT_LITTLE_FINGER = 5,
			LUMI_FINGER_POSITION_LEFT_THUMB = 6,
			LUMI_FINGER_POSITION_LEFT_INDEX_FINGER = 7,
			LUMI_FINGER_POSITION_LEFT_MIDDLE_FINGER = 8,
			LUMI_FINGER_POSITION_LEFT_RING_FINGER = 9,
			LUMI_FINGER_POSITION_LEFT_LITTLE_FINGER = 10,
			LUMI_FINGER_POSITION_PLAIN_RIGHT_FOUR_FINGERS = 13,
			LUMI_FINGER_POSITION_PLAIN_LEFT_FOUR_FINGERS = 14,
			LUMI_FINGER_POSITION_PLAIN_THUMBS = 15,
			LUMI_PALM_POSITION_UNKNOWN_PALM = 20,
			LUMI_PALM_POSITION_RIGHT_FULL_PALM = 21,
			LUMI_PALM_POSITION_RIGHT_WRITERS_PALM = 22,
			LUMI_PALM_POSITION_LEFT_FULL_PALM = 23,
			LUMI_PALM_POSITION_LEFT_WRITERS_PALM = 24,
			LUMI_PALM_POSITION_RIGHT_LOWER_PALM = 25,
			LUMI_PALM_POSITION_RIGHT_UPPER_PALM = 26,
			LUMI_PALM_POSITION_LEFT_LOWER_PALM = 27,
			LUMI_PALM_POSITION_LEFT_UPPER_PALM = 28,
			LUMI_PALM_POSITION_RIGHT_OTHER = 29,
			LUMI_PALM_POSITION_LEFT_OTHER = 30,
			LUMI_PALM_POSITION_RIGHT_INTERDIGITAL = 31,
			LUMI_PALM_POSITION_RIGHT_THENAR = 32,
			LUMI_PALM_POSITION_RIGHT_HYPOTHENAR = 33,
			LUMI_PALM_POSITION_LEFT_INTERDIGITAL = 34,
			LUMI_PALM_POSITION_LEFT_THENAR = 35,
			LUMI_PALM_POSITION_LEFT_HYPOTHENAR = 36,
			LUMI_FINGER_PALM_POSITION_LAST = 37,
		} // V100_FINGER_PALM_POSITION

		/// <summary>
		/// Plain constants that no import here takes as a parameter. Their names pair them with the
		/// two V100_FIR_RECORD_TYPE values used by V100_Get_FIR_Image.
		/// </summary>
		public enum V100_FIR_HEADER_SIZE : int
		{
			ISO_19794_4_HDR_SIZE = 46,
			ANSI_381_HDR_SIZE = 50,
		} // V100_FIR_HEADER_SIZE

		/// <summary>
		/// Passed as FIRType to V100_Get_FIR_Image. LUMI_FIR_LAST = 255 sits far above the two real
		/// values.
		/// </summary>
		public enum V100_FIR_RECORD_TYPE : int
		{
			LUMI_FIR_ISO = 0,
			LUMI_FIR_ANSI = 1,
			LUMI_FIR_LAST = 255,
		} // V100_FIR_RECORD_TYPE

		/// <summary>
		/// Values 0 to 18 are consecutive and IMAGE_LAST = 19 is one past them. This is the type
		/// argument of V100_Get_Image, which writes into a caller-sized array.
		/// </summary>
		public enum V100_IMAGE_TYPE : int
		{
			IMAGE_NONE = 0,
			IMAGE_NATIVE_1 = 1,
			IMAGE_NATIVE_2 = 2,
			IMAGE_NATIVE_3 = 3,
			IMAGE_NATIVE_4 = 4,
			IMAGE_NATIVE_MASK = 5,
			IMAGE_PD = 6,
			IMAGE_DARK_FRAME = 7,
			IMAGE_SCALED_1 = 8,
			IMAGE_SCALED_2 = 9,
			IMAGE_SCALED_3 = 10,
			IMAGE_SCALED_4 = 11,
			IMAGE_SCALED_MASK = 12,
			IMAGE_COMPOSITE = 13,
			IMAGE_VID_STREAM = 14,
			IMAGE_DARK_FRAME_STATE_1 = 15,
			IMAGE_DARK_FRAME_STATE_2 = 16,
			IMAGE_QUALITY = 17,
			IMAGE_WSQ = 18,
			IMAGE_LAST = 19,
		} // V100_IMAGE_TYPE

		/// <summary>
		/// ALL_OFF is 0 and every other value is a distinct bit from 1 to 512, so an OR of two
		/// members such as GREEN_ON | RED_ON gives 5, which has no name here.
		/// </summary>
		public enum V100_LED_CONTROL : int
		{
			ALL_OFF = 0,
			GREEN_ON = 1,
			GREEN_OFF = 2,
			RED_ON = 4,
			RED_OFF = 8,
			GREEN_CYCLE_ON = 16,
			GREEN_CYCLE_OFF = 32,
			RED_CYCLE_ON = 64,
			RED_CYCLE_OFF = 128,
			PD_ON = 256,
			PD_OFF = 512,
		} // V100_LED_CONTROL

		/// <summary>
		/// The first five values are small and consecutive, while the last two are 4097 and 8194.
		/// The option payload goes separately as a byte array plus its size through
		/// V100_Set_Option.
		/// </summary>
		public enum V100_OPTION_TYPE : int
		{
			OPTION_PD_LEVEL = 1,
			OPTION_SET_TWO = 2,
			OPTION_SET_THREE = 3,
			OPTION_SET_TEMPLATE_MODE = 4,
			OPTION_SET_WSQ_COMPRESSION_RATIO = 5,
			OPTION_SET_LATENT_DETECTION_MODE = 4097,
			OPTION_SET_FORCE_FINGER_LIFT_MODE = 8194,
		} // V100_OPTION_TYPE

		/// <summary>
		/// Passed by value to V100_Arm_Trigger. Values 0 to 4 are consecutive, and
		/// CANCEL_VERIFICATION = 153 and TRIGGER_LAST = 154 stand apart.
		/// </summary>
		public enum V100_TRIGGER_MODE : int
		{
			TRIGGER_OFF = 0,
			TRIGGER_ON = 1,
			TRIGGER_MOTION_ON = 2,
			TRIGGER_MOTION_OFF = 3,
			TRIGGER_FINGER_DETECT = 4,
			CANCEL_VERIFICATION = 153,
			TRIGGER_LAST = 154,
		} // V100_TRIGGER_MODE

		public enum V100_VID_STREAM_MODE : int
		{
			VID_STREAM_OFF = 0,
			VID_STREAM_ON = 1,
		} // V100_VID_STREAM_MODE

		/// <summary>
		/// Four uints (16 bytes) plus 255 inline bytes give 271, rounded up to 272 for 4-byte
		/// alignment. MetaData must be allocated at 255 bytes before marshalling. Delete, enroll,
		/// verify and add take this struct by value; V100_Get_User and V100_Get_User_By_Index take
		/// it by ref.
		/// </summary>
		public struct V100_USER_RECORD
		{
			public uint UID;
			public uint nRecords;
			public uint nSizeRecord;
			public uint nSizeMetaData;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
			public byte[] MetaData;
		} // V100_USER_RECORD

		/// <summary>
		/// Seven 4-byte ints, 28 bytes with no padding.
		/// </summary>
		public struct V100_VERIFICATION_RULES
		{
			public int nNumberOfImpressions;
			public int nMaxTemplateSizePerImpression;
			public int nInterEnrollmentThreshold;
			public int nVerificationThreshhold;
			public int nSpoofThreshold;
			public int nInterImpressionTimeOutSeconds;
			public int nFlags;
		} // V100_VERIFICATION_RULES

		/// <summary>
		/// Each value is a distinct bit, but they are not declared in bit order: 256 comes before
		/// 8. The whole set is passed as one int to V100_Set_Verification_Rules, so rules are
		/// combined with |.
		/// </summary>
		public enum VCOM_ID_PARAMETERS_VERIFICATION_RULES : int
		{
			FLAG_OVERWRITE_EXISTING_RECORDS = 1,
			FLAG_FAIL_ENROLL_ON_SPOOF = 2,
			FLAG_FAIL_VERIFY_ON_SPOOF = 4,
			FLAG_FAIL_IDENTIFY_ON_SPOOF = 256,
			FLAG_ENROLLMENT_QUALIFICATION = 8,
			FLAG_VERIFICATION_MUST_MATCH_ONE = 16,
			FLAG_VERIFICATION_MUST_MATCH_ALL = 32,
			FLAG_ENROLLMENT_APPEND_RECORD = 64,
			FLAG_FAIL_ENROLL_ON_DUPLICATE = 128,
		} // VCOM_ID_PARAMETERS_VERIFICATION_RULES

		/// <summary>
		/// The values are implicit and run from 0 to 15 in declaration order. Inserting a member
		/// shifts every later value, and that breaks both the native mapping and
		/// _V100_SENSOR_TYPE_STR.
		/// </summary>
		public enum _V100_SENSOR_TYPE : int
		{
			/// <summary>
			/// Only this first member is given a value explicitly; each later member is one more
			/// than the one before it, so DUALIO ends up at 15.
			/// </summary>
			UNKNOWN_LUMI_DEVICE = 0,
			VENUS_V30X,
			MERCURY_M30X,
			MERCURY_M31X,
			VENUS_V31X,
			VENUS_V371,
			VENUS_V40X,
			VENUS_V42X,
			MERCURY_M32X,
			MERCURY_M42X,
			MERCURY_M21X,
			VENUS_V310_10,
			CLIQ,
			DACTYL,
			MIRLIN,
			DUALIO,
		} // enum _V100_SENSOR_TYPE
        /// <summary>
        /// Indexed by the sensor type's int value, so CLIQ = 12 maps to element 12, "CLIQ". A value
        /// of 16 or more written by V100_Get_Sensor_Type has no entry and would throw
        /// IndexOutOfRangeException when used as an index.
        /// </summary>
        public static string[] _V100_SENSOR_TYPE_STR = new string[] {"UNKNOWN_LUMI_DEVICE","VENUS_V30X","MERCURY_M30X","MERCURY_M31X","VENUS_V31X","VENUS_V371","VENUS_V40X","VENUS_V42X","MERCURY_M32X","MERCURY_M42X","MERCURY_M21X","VENUS_V310_10","CLIQ","DACTYL","MIRLIN","DUALIO"};

		/// <summary>
		/// nTemplateSize is passed by ref, so its current value goes in and whatever the native
		/// side writes comes back. The array's own length is never passed.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Template(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTemplate, ref uint nTemplateSize);


		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Template(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTemplate, uint nTemplateSize);

		/// <summary>
		/// Fills the 16-byte V100_OP_STATUS by ref. Its nMode field holds a V100_OP_MODE value.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_OP_Status(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_OP_STATUS opStatus);
		
		/// <summary>
		/// The out IntPtr receives a raw native pointer whose contents the marshaller neither reads
		/// nor frees. The count arrives in nNumDBsFound, and V100_ID_Release_System_Metrics takes a
		/// pointer of the same kind back.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_System_Metrics(ref V100_DEVICE_TRANSPORT_INFO pDev, out IntPtr dbMetrics, ref uint nNumDBsFound);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Release_System_Metrics(ref V100_DEVICE_TRANSPORT_INFO pDev, IntPtr pDBMetrics);

		/// <summary>
		/// Get takes the parameters struct by ref so it can be filled; the matching setter below
		/// sends a by-value copy.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_Parameters(ref V100_DEVICE_TRANSPORT_INFO pDev, ref MX00_ID_PARAMETERS param);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Set_Parameters(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_ID_PARAMETERS param);

		/// <summary>
		/// The database is named only by a number here, as it is in V100_ID_Set_Working_DB.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Delete_DB(ref V100_DEVICE_TRANSPORT_INFO pDev, uint nDbNo);

		/// <summary>
		/// The whole 272-byte V100_USER_RECORD is copied into the call, including the 255-byte
		/// MetaData array.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Delete_User(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_USER_RECORD UserRecord);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Status(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_INTERFACE_STATUS_TYPE pIST);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Vid_Stream(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_VID_STREAM_MODE mode);

		/// <summary>
		/// The baud rate is a plain uint argument. V100_DEVICE_TRANSPORT_INFO also has an nBaudRate
		/// field, and this call does not set it.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Config_Comport(ref V100_DEVICE_TRANSPORT_INFO pDev, uint nBaudRate);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_LED(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_LED_CONTROL Control);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Serial(ref V100_DEVICE_TRANSPORT_INFO pDev, ref int pSerialNumber);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Reset(ref V100_DEVICE_TRANSPORT_INFO pDev);

		/// <summary>
		/// pData goes as a pointer and nDataSize is the only length the native side receives, so
		/// the array must be at least that long.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Option(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_OPTION_TYPE OptType, byte[] pData, uint nDataSize);
		

		/// <summary>
		/// Unlike V100_Match, this also returns a signed spoof score through ref alongside the
		/// unsigned match score.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Match_Ex(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] Tpl1,  uint nSzT1, byte[] Tpl2, uint nSzT2, ref uint nMatchScore, ref int nSpoofScore);

		/// <summary>
		/// The tag length is a ushort, so a tag can be at most 65535 bytes.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Tag(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTag, ushort nTagLength);

		/// <summary>
		/// nTagLength is ref, so it carries a value in and can be overwritten with the length the
		/// native side reports.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Tag(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTag, ref ushort nTagLength);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Save_Last_Capture(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_SAVE_CAPTURE Record);

		/// <summary>
		/// The firmware image goes as one pointer plus a uint size; nothing here splits it into
		/// parts.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Update_Firmware(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pFirmwareStream, uint nFWStreamSize);

		/// <summary>
		/// Byte arrays are blittable and pinned for the call, so native writes reach the array
		/// directly. [Out] states the direction, and the array's length is not passed.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_GPIO(ref V100_DEVICE_TRANSPORT_INFO pDev, [Out] byte[] mask);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_GPIO(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] mask);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Cancel_Operation(ref V100_DEVICE_TRANSPORT_INFO pDev);
		
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_WaitForFingerClear(ref V100_DEVICE_TRANSPORT_INFO pDev);

		/// <summary>
		/// The rules go as a single int combining VCOM_ID_PARAMETERS_VERIFICATION_RULES bits.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Verification_Rules(ref V100_DEVICE_TRANSPORT_INFO pDev, VCOM_ID_PARAMETERS_VERIFICATION_RULES verRules);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Enroll_User(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_USER_RECORD UserRecord);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Verify_User(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_USER_RECORD UserRecord);


		/// <summary>
		/// V100_USER_RECORD comes back by ref, and pRecordData is a caller-allocated buffer whose
		/// length is not passed.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_User(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_USER_RECORD pUserRecord, byte[] pRecordData);

		/// <summary>
		/// Same as V100_Get_User but selected by a 32-bit index instead of the record's contents.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_User_By_Index(ref V100_DEVICE_TRANSPORT_INFO pDev, UInt32 nIndex, ref V100_USER_RECORD pUserRecord, byte[] pRecordData);

		/// <summary>
		/// The record header goes by value and the data buffer goes as a bare pointer.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Add_User(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_USER_RECORD UserRecord, byte[] pRecordData);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_DB_Metrics(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_DB_METRICS dbMetrics);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Format_DB(ref V100_DEVICE_TRANSPORT_INFO pDev);

		/// <summary>
		/// The 32-byte init struct is copied into the call.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Create_DB(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_DB_INIT_STRUCT dbInitStructIn);

        [DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern V100_GENERAL_ERROR_CODES V100_ID_Set_Working_DB(ref V100_DEVICE_TRANSPORT_INFO pDev, uint nDB);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Enroll_User_Record(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_ID_USER_RECORD UserRecord);

		/// <summary>
		/// A C# bool parameter is marshalled by default as a 4-byte Win32 BOOL, so true arrives as
		/// 1 and false as 0.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_DB_Metrics(ref V100_DEVICE_TRANSPORT_INFO pDev, ref MX00_DB_METRICS dbMetrics, bool bGetCurrent);

		/// <summary>
		/// This is the only import that returns an MX00_ID_RESULT, so identify and verify outcomes
		/// with scores are read back through here.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_Result(ref V100_DEVICE_TRANSPORT_INFO pDev, ref MX00_ID_RESULT res);

		/// <summary>
		/// Input and output templates are separate arrays. Only nMaxTemplateSize bounds the output,
		/// so pOutTemplate must hold at least that many bytes; the size actually written comes back
		/// in nActualSize.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Truncate_378(ref V100_DEVICE_TRANSPORT_INFO pDev, uint nMaxTemplateSize, byte[] pInTemplate, uint nTplSize, byte[] pOutTemplate, ref uint nActualSize);

		/// <summary>
		/// Returns only a status code; any match details are read afterwards through
		/// V100_ID_Get_Result.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Identify_378(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pTemplate, uint nSizeTemplate);

		/// <summary>
		/// Takes no template, only the transport struct.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Identify(ref V100_DEVICE_TRANSPORT_INFO pDev);

		/// <summary>
		/// The record type and finger position go as ints. nFIRImageSize is ref, and pFIRImage is a
		/// caller-allocated buffer with no length passed.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_FIR_Image(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_FIR_RECORD_TYPE FIRType, V100_FINGER_PALM_POSITION FingerType, byte[] pFIRImage,ref uint nFIRImageSize);


		/// <summary>
		/// nConsiderFinger is marshalled as a 2-byte integer, so its type must stay Int16 to match
		/// the native argument.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Verify_User_Record(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_ID_USER_RECORD UserRecord, Int16 nConsiderFinger);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Arm_Trigger(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_TRIGGER_MODE mode);

		/// <summary>
		/// The acquisition status is written back through ref as a 4-byte int.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Acq_Status(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_ACQ_STATUS_TYPE pACQ_Status);

		/// <summary>
		/// Image bytes go into a caller-sized array, and both the spoof value and the byte count
		/// come back through ref.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Composite_Image(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pImage,ref int SpoofValue, ref uint nImageSize);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Composite_Image(ref V100_DEVICE_TRANSPORT_INFO pDev, byte[] pImage, uint nImageSize);

		/// <summary>
		/// The image type selects what is read, and nImageSize is ref so the size can travel in and
		/// come back.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Image(ref V100_DEVICE_TRANSPORT_INFO pDev, V100_IMAGE_TYPE type, byte[] pImage, ref uint nImageSize);


		/// <summary>
		/// Set passes the command struct by ref even though it is input, so the native side is also
		/// able to write into the caller's instance.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Set_Cmd(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_INTERFACE_COMMAND_TYPE pCmd);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Cmd(ref V100_DEVICE_TRANSPORT_INFO pDev, ref V100_INTERFACE_COMMAND_TYPE pCmd);

		/// <summary>
		/// MX00_TEMPLATE_INSTANCE holds an embedded array, so it is not blittable. The marshaller
		/// copies the whole array into native memory (three instances take 6144 bytes), and [In,
		/// Out] is what copies native writes back into the managed elements afterwards.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_User_Record(ref V100_DEVICE_TRANSPORT_INFO pDev, Int16 nIndex, ref MX00_ID_USER_RECORD rec, [In, Out]MX00_TEMPLATE_INSTANCE[] instanceRecords);

		/// <summary>
		/// Reads only the header record, with no template array.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Get_User_Record_Header(ref V100_DEVICE_TRANSPORT_INFO pDev, Int16 nIndex, ref MX00_ID_USER_RECORD rec);

		/// <summary>
		/// The template array is copied to native memory and, because of [In, Out], copied back
		/// after the call.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Set_User_Record(ref V100_DEVICE_TRANSPORT_INFO dev, MX00_ID_USER_RECORD UserRecord, [In, Out]MX00_TEMPLATE_INSTANCE[] instanceRecords);

		/// <summary>
		/// nDeleteAllFingers marshals as a 4-byte BOOL, like bGetCurrent.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Delete_User_Record(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_ID_USER_RECORD rec, bool nDeleteAllFingers);


		/// <summary>
		/// The user record is copied by value, the template goes as a pointer with its size, and
		/// nConsiderFinger is a 2-byte integer.
		/// </summary>
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Verify_378(ref V100_DEVICE_TRANSPORT_INFO pDev, MX00_ID_USER_RECORD UserRecord, byte[] pTemplate, uint nSizeTemplate, Int16 nConsiderFinger);

		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_ID_Verify_Many(ref V100_DEVICE_TRANSPORT_INFO pDev, ref byte[] pTemplates, byte[] pSizeTemplates, uint nNumTemplates);

        //// Not a struct
		[DllImport(LUMI_VCOM_DLL, CallingConvention = CallingConvention.Cdecl)]
		public static extern V100_GENERAL_ERROR_CODES V100_Get_Sensor_Type(ref V100_DEVICE_TRANSPORT_INFO pDev, ref _V100_SENSOR_TYPE sensorType);
        #endregion		
    } // VCOMWrapper
}
