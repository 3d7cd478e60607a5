/*
 * Probes each supported peripheral family and reports its state as a status string: NOT_VALID when
 * the plugin for that device is not validated or the vendor library cannot be reached, UNPLUGGED
 * when the library answers but no device is found, and VALID when at least one device responds.
 * Each check is gated on PluginHelpers.GetPluginValidation for its own plugin key and then counts,
 * lists or opens devices through that vendor's API. The native-library checks point the DLL search
 * directory at the plugin's portal folder before calling LoadLibrary. The MDE check is the only
 * one that returns a label as well as a status, and it can run a driver installer, tracked through
 * a flag shared in PluginHelpers. A thrown exception does not map to the same status in every
 * check, so each method's catch block decides the result.
 */
using ControliD;
using NITGEN.SDK.NBioBSP;
using Suprema;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using VCOMBiometrics;
using Sagem.MorphoKit;
using Morpho.MorphoAcquisition;
using PortalPluginsManager.Printing;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using PortalPluginsManager.HID;

namespace PortalPluginsManager.Messages
{
    public class DeviceChecks
    {
        /// <summary>
        /// The VCOM constructor below takes a callback for the working database group. It is kept
        /// in this static field for the length of the Allavan check and cleared afterwards.
        /// </summary>
        public delegate void SetWorkingDBText(uint nDBGroup);
        public static DeviceChecks.SetWorkingDBText m_DelegateSetWorkingDBText;
        /// <summary>
        /// Passed to the VCOM constructor as the working database group callback. Its body is
        /// empty, so the group number it receives is not used anywhere.
        /// </summary>
        private static void SetDBGrpSelectedTxt(uint nDBGroup)
        {

        }

        /// <summary>
        /// Adds the certificate file at certPath to both the local machine Root store and the
        /// TrustedPublisher store, opening each store read-write. Writing to LocalMachine stores
        /// needs administrative rights. Any failure, such as a missing file or access denied,
        /// propagates to the caller, where dpinstInstall's catch turns it into a false result.
        /// </summary>
        private static void InstallCertificate(string certPath)
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(new X509Certificate2(X509Certificate2.CreateFromCertFile(certPath)));
            store.Close();
            X509Store publisherStore = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
            publisherStore.Open(OpenFlags.ReadWrite);
            publisherStore.Add(new X509Certificate2(X509Certificate2.CreateFromCertFile(certPath)));
            publisherStore.Close();
        }

        /// <summary>
        /// Installs the certificate and then runs the bundled dpinst driver installer from
        /// driverPath, returning true once the installer process has exited. driverPath is
        /// concatenated directly with the file names, so it must end with a path separator.
        /// </summary>
        private static bool dpinstInstall(string driverPath)
        {
            bool result;

            try
            {
                // The certificate is placed in the stores before dpinst starts. If this step
                // throws, the installer is never launched.
                InstallCertificate($"{driverPath}DallaVel.cer");
                Process process = new Process();

                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                // Both output streams are redirected but never read, and the installer window is
                // hidden, so nothing from the installer is shown or logged.
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;

                // The installer is chosen by the bitness of the operating system, not of this
                // process. For example, "drivers\" on a 64-bit OS becomes "drivers\dpinst64.exe".
                var dpinst = Environment.Is64BitOperatingSystem ? "dpinst64.exe" : "dpinst32.exe";
                process.StartInfo.FileName = driverPath + dpinst;

                process.StartInfo.Arguments = "/q /sw /se /lm";
                process.Start();
                // WaitForExit blocks the calling thread until the installer finishes. The exit
                // code is never read, so true means only that the process ran to completion, not
                // that the driver was installed.
                process.WaitForExit();
                process.Dispose();
                
                result = true;
            }
            catch
            {
                // A failure also sets the shared flag, so a later MDE check does not try the
                // installer again and reports UNPLUGGED straight away.
                PluginHelpers.hasMDEDriverInstallerBeenRunYet = true;
                result = false;
            }

            return result;
        }

        

        /// <summary>
        /// Returns a two-element array. Index 0 holds the status, and index 1 holds a label such as
        /// "MDE (COM3)" when a matching port is found, or "" otherwise. The comPortName argument is
        /// not read.
        /// </summary>
        public static string[] DevicesCheckMDE(Boolean comPortName)
        {
         
                string[] mdeCheck = new string[2];
                mdeCheck[0] = StringConstants.NOT_VALID;
                mdeCheck[1] = "";

                if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MDE) == StringConstants.VALID)
                {
                    try
                    {
                        foreach (COMPortInfo comPort in COMPortInfo.GetCOMPortsInfo())
                        {

                            // A port matches when its description contains any of the names in the
                            // MDE_Comm_Devices_Names setting. The loop does not stop at the first
                            // match, so when several ports match, the label names the last one
                            // enumerated.
                            if (PluginHelpers.ContainsAny(comPort.Description, PluginHelpers.setOrGetSettingElseCreateWithDefaults("MDE_Comm_Devices_Names")))
                            {
                                mdeCheck[0] = StringConstants.VALID;
                                mdeCheck[1] = "MDE (" + comPort.Name.ToString() + ")";

                            }
                        }

                        // The driver install is attempted at most once per process, gated by the
                        // shared flag. After that, a missing device is UNPLUGGED straight away.
                        if (mdeCheck[0] != StringConstants.VALID && !PluginHelpers.hasMDEDriverInstallerBeenRunYet)
                        {
                            // Only when the installer reports success are the COM ports enumerated
                            // again, because a freshly installed driver can make the device appear
                            // under a new port description.
                            if (dpinstInstall(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MDE)))
                            {
                                PluginHelpers.hasMDEDriverInstallerBeenRunYet = true;
                                foreach (COMPortInfo comPort in COMPortInfo.GetCOMPortsInfo())
                                {

                                    if (PluginHelpers.ContainsAny(comPort.Description, PluginHelpers.setOrGetSettingElseCreateWithDefaults("MDE_Comm_Devices_Names")))
                                    {
                                        mdeCheck[0] = StringConstants.VALID;
                                        mdeCheck[1] = "MDE (" + comPort.Name.ToString() + ")";

                                    }
                                }
                                if (mdeCheck[0] != StringConstants.VALID)
                                {
                               
                                    mdeCheck[0] = StringConstants.UNPLUGGED;
                                }
                            }
                            else
                            {
                                
                                mdeCheck[0] = StringConstants.UNPLUGGED;
                            }
                        }
                        else if (mdeCheck[0] != StringConstants.VALID)
                        {
                            mdeCheck[0] = StringConstants.UNPLUGGED;
                        }
                    }
                    catch
                    {
                        // An exception from port enumeration or from the settings lookup reports
                        // UNPLUGGED rather than NOT_VALID, because the plugin itself was already
                        // validated.
                        mdeCheck[0] = StringConstants.UNPLUGGED;
                    }

                }
            else
            {
                mdeCheck[0] = StringConstants.NOT_VALID;
            }

                return mdeCheck;
            
        }

        public static string DevicesCheckMORPHO()
        {
            string morphoCheck = StringConstants.NOT_VALID;
            
                // Despite their names, these flags are true when the corresponding plugin is
                // validated. The check goes ahead if either one is.
                bool skipMOPHO = PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MORPHO) == StringConstants.VALID;
                bool skipIdemiaMorpho = PluginHelpers.GetPluginValidation(StringConstants.COMMAND_IDEMIA) == StringConstants.VALID;

                if (skipIdemiaMorpho || skipMOPHO)
                {
                    try
                    {
                        Boolean bDirSet = false;
                        // When both plugins are validated, the IDEMIA portal folder is the one
                        // used as the DLL directory.
                        if (skipMOPHO && !skipIdemiaMorpho)
                            bDirSet = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MORPHO));

                        else if (skipIdemiaMorpho)
                            bDirSet = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_IDEMIA));


                        // If SetDllDirectory fails, no library is loaded and the result stays
                        // NOT_VALID.
                        if (bDirSet)
                        {

                            // The library is loaded explicitly from the directory set above, so
                            // that the MorphoKit calls made afterwards resolve against it. A load
                            // failure is logged with the Win32 error code and leaves the result at
                            // NOT_VALID.
                            IntPtr dSPHandle = DLLImportHelper.LoadLibrary("Mso_SpUsb.dll");
                            if (dSPHandle == IntPtr.Zero)
                            {
                                PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed for 'Mso_SpUsb.dll' with Error - " + Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information, 152, "DevicesCheckMORPHO");
                            }
                            else
                            {
                                AcquisitionDevice moDevice = new AcquisitionDevice();

                                // Any positive device count gives VALID, and zero gives UNPLUGGED.
                                Int32 numOfDevices = moDevice.GetNumberOfDevices();

                                if (numOfDevices > 0)
                                    morphoCheck = StringConstants.VALID;
                                else
                                    morphoCheck = StringConstants.UNPLUGGED;
                            }

                        }
                    }
                    catch
                    {
                        morphoCheck = StringConstants.UNPLUGGED;
                    }

                }
                else
                {
                    morphoCheck = StringConstants.NOT_VALID;
                }
            
            return morphoCheck;
        }

        public static string DevicesCheckSUPREMA()
        {
            string supremaCheck = StringConstants.NOT_VALID;
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_SUPREMA) == StringConstants.VALID)
            {
                try
                {
                    // The capture form is built only so the scanner manager can be constructed
                    // with it. The form is disposed again after Uninit.
                    SupremaCaptureForm supremaCaptureForm = new SupremaCaptureForm((int)SupremaFormatEnum.UFM_TEMPLATE_TYPE_SUPREMA, BiometricFingerPosition.RIGHT_INDEX);
                    UFScannerManager ufScannerManager = new UFScannerManager(supremaCaptureForm);
                    // Both a failed Init and an Init that succeeds with an empty scanner list
                    // report UNPLUGGED.
                    UFS_STATUS result = ufScannerManager.Init();

                    if (result == UFS_STATUS.UFS_OK)
                    {
                        if (ufScannerManager.Scanners.Count > 0)
                        {
                            supremaCheck = StringConstants.VALID;
                        }
                        else
                        {
                            supremaCheck = StringConstants.UNPLUGGED;
                        }
                    }
                    else
                    {
                        supremaCheck = StringConstants.UNPLUGGED;
                    }

                    // The value returned by Uninit is stored but not checked. If an exception
                    // occurs earlier, Uninit and Dispose are skipped and the result becomes
                    // NOT_VALID.
                    result = ufScannerManager.Uninit();
                    supremaCaptureForm.Dispose();
                }
                catch
                {
                    supremaCheck = StringConstants.NOT_VALID;
                }

            }
            else
            {
                supremaCheck = StringConstants.NOT_VALID;
            }
            return supremaCheck;
        }

        public static string DevicesCheckNITGEN()
        {
            string nitgenCheck = StringConstants.NOT_VALID;
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_NITGEN) == StringConstants.VALID)
            {
                try
                {
                    // The library search directory is set to the NITGEN portal folder first. If
                    // that fails, the result stays NOT_VALID.
                    bool bDirSet = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_NITGEN));

                    if (bDirSet)
                    {
                        // Loading NGStar.dll up front confirms the native library is reachable
                        // before NBioAPI is constructed. A failure is logged with its Win32 error
                        // and leaves the result at NOT_VALID.
                        IntPtr nitgenHandle = DLLImportHelper.LoadLibrary("NGStar.dll");
                        if (nitgenHandle == IntPtr.Zero)
                        {
                            PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed for 'NGStar.dll' with Error - " + Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information, 250, "DevicesCheckNITGEN");
                        }
                        else
                        {
                            NBioAPI nBioAPI = new NBioAPI();
                            // Closing first clears an open left behind by an earlier call, so
                            // OpenDevice does not fail on a device that is already open. The
                            // device opened with 255 (auto) is closed with the same ID.
                            short ntDeviceIdx = NBioAPI.Type.DEVICE_ID.NONE;
                            short autoDevice = NBioAPI.Type.DEVICE_ID.AUTO;
                            nBioAPI.CloseDevice(ntDeviceIdx);
                            uint errorCode = nBioAPI.OpenDevice(autoDevice);

                            // Any error code other than NONE from OpenDevice is treated as no
                            // device attached.
                            if (errorCode == NBioAPI.Error.NONE)
                            {
                                nitgenCheck = StringConstants.VALID;
                            }
                            else
                            {
                                nitgenCheck = StringConstants.UNPLUGGED;
                            }

                            nBioAPI.CloseDevice(autoDevice);
                        }
                    }
                }
                catch
                {
                    nitgenCheck = StringConstants.UNPLUGGED;
                }
            }
            else
            {
                nitgenCheck = StringConstants.NOT_VALID;
            }
            return nitgenCheck;
        }

        /// <summary>
        /// Reports the state of the printer named in the PrinterName setting by looking for that
        /// exact name among the installed Windows printers.
        /// </summary>
        public static string DevicesCheckFARGO()
        {
            string fargoCheck = StringConstants.NOT_VALID;
            string PrinterName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName");
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_PRINT) == StringConstants.VALID)
            {
                try
                {

                    // The method returns VALID as soon as the named printer is found and
                    // PrintersHelper reports it plugged in. Every other printer examined sets
                    // UNPLUGGED. With no printers installed the loop never runs and NOT_VALID is
                    // returned. For example, with installed printers "A" and "B", a setting of
                    // "B", and B not plugged in, the result is UNPLUGGED.
                    foreach (String printer in PrinterSettings.InstalledPrinters)
                    {
                        if (printer == PrinterName)
                        {
                            if (PrintersHelper.isPrinterPluggedIn(PrinterName))
                            {
                                return StringConstants.VALID;
                            }
                            fargoCheck = StringConstants.UNPLUGGED;
                        }
                        else
                        {
                            fargoCheck = StringConstants.UNPLUGGED;
                        }
                    }

                }
                catch
                {
                    fargoCheck = StringConstants.NOT_VALID;
                }
            }
            else
            {
                fargoCheck = StringConstants.NOT_VALID;
            }

            return fargoCheck;
        }

        /// <summary>
        /// The PC/SC wrapper is created before the plugin check, so it is disposed on every path,
        /// the early VALID return included.
        /// </summary>
        public static string DevicesCheckOMNIKEY()
        {
            SCardWrapper pcsc = new SCardWrapper(SCardContextScope.System, SCardShareModes.Shared, SCardProtocol.Any);
            var OMNIKEY = StringConstants.NOT_VALID;
             
            string PrinterName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName");
            if (PluginHelpers.GetPluginValidation("omnikey") == StringConstants.VALID)
            {
                try
                {
                    // The PC/SC context is established before the service check. An exception from
                    // either step gives NOT_VALID.
                    pcsc.EstablishContext();

                    // When the smart card service does not exist, no readers are queried and the
                    // result stays NOT_VALID.
                    if (SmartCardHelpers.DoesSCServiceExist())
                    {
                        List<string> readers = SmartCardHelpers.GetPCSCReaders(pcsc);

                        // A null or empty reader list means the service is running but no reader
                        // is attached, so the result is UNPLUGGED.
                        if (readers != null && readers.Count >= 1)
                        {
                            pcsc.Dispose();
                            return StringConstants.VALID;
                        }
                        OMNIKEY = StringConstants.UNPLUGGED;


                    }
                }
                catch
                {
                    OMNIKEY = StringConstants.NOT_VALID;
                }
            }
            else
            {
                OMNIKEY = StringConstants.NOT_VALID;
            }

            pcsc.Dispose();
            pcsc = null;
          
            return OMNIKEY;
        }


        public static string DevicesCheckCamera()
        {
            string cameraCheck = StringConstants.NOT_VALID;
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CAMERA) == StringConstants.VALID)
            {

                    try
                    {
                        // The DirectShow video input category is enumerated, and any device found
                        // in it counts as a camera.
                        FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

                        if (videoDevices.Count > 0)
                        {
                            cameraCheck = StringConstants.VALID;
                        }
                        else
                        {
                            cameraCheck = StringConstants.UNPLUGGED;
                        }

                        videoDevices.Clear();
                    }
                    catch
                    {
                        cameraCheck = StringConstants.NOT_VALID;
                    }

            }
            else
            {
                cameraCheck = StringConstants.NOT_VALID;
            }
            return cameraCheck;
        }

        public static string DevicesCheckALLAVAN()
        {
            string allavanCheck = StringConstants.NOT_VALID;
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_ALLAVAN) == StringConstants.VALID)
            {
                // The DialogCloser is disposed at the end of this block, after the delegate field
                // has been cleared.
                using (var dialogCloser = new DialogCloser())
                {
                    m_DelegateSetWorkingDBText = new DeviceChecks.SetWorkingDBText(SetDBGrpSelectedTxt);
                    VCOMBiometrics.VCOMBiometrics voBioServices = null;

                    // The default is UNPLUGGED so that a library that fails to initialise reads as
                    // a disconnected sensor. A library that cannot be loaded at all is NOT_VALID.
                    allavanCheck = StringConstants.UNPLUGGED;
                    try
                    {
                        // The constructor receives its own new delegate over SetDBGrpSelectedTxt
                        // rather than the instance held in the static field.
                        voBioServices = new VCOMBiometrics.VCOMBiometrics(new VCOMBiometrics.IDSetWorkingDBText(SetDBGrpSelectedTxt));

                        if (!voBioServices.IsInitialized())
                        {
                            allavanCheck = StringConstants.UNPLUGGED;
                        }
                        else
                        {
                            uint sensors = voBioServices.GetNumOfSensors();
                            // A sensor count of zero from an initialised library is reported as
                            // UNPLUGGED.
                            if (sensors != 0u)
                            {
                                allavanCheck = StringConstants.VALID;
                            }
                            else
                            {
                                allavanCheck = StringConstants.UNPLUGGED;
                            }

                        }
                    }
                    catch (Exception)
                    {
                        allavanCheck = StringConstants.NOT_VALID;

                    }
                    voBioServices = null;
                    m_DelegateSetWorkingDBText = null;
                }

            }
            else
            {
                allavanCheck = StringConstants.NOT_VALID;
            }
            return allavanCheck;
        }
        public static string DevicesCheckCONTROLID()
        {
            string CONTROLIDCheck = StringConstants.NOT_VALID;
            // The CIDBio instance is created before the plugin check, so it is constructed even
            // when the plugin is not validated. This method has no try/catch, so exceptions from
            // the library reach the caller.
            CIDBio cidBio = new CIDBio();
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CONTROLID) == StringConstants.VALID)
            {
                // inits the lib
                RetCode ret = CIDBio.Init();
                // An Init that fails with any code other than RET_OK or RET_ALREADY_INIT leaves
                // the result at NOT_VALID, and GetDeviceInfo is never called.
                if ((ret == (RetCode.RET_OK)) || (ret == RetCode.RET_ALREADY_INIT))
                {
                    CONTROLIDCheck = StringConstants.VALID;
                    //CHECK IF DEVICE IS CONNECTED
                    string serial;
                    string supportedSensor;
                    string firmwareVersion;
                    RetCode retorno = cidBio.GetDeviceInfo(out serial, out firmwareVersion, out supportedSensor);

                    // Negative return codes from GetDeviceInfo are error codes and are read as no
                    // device connected. Zero and positive codes count as connected.
                    if ((((int)retorno) < 0))
                    {
                        CONTROLIDCheck = StringConstants.UNPLUGGED;
                    }
                    else
                    {
                        CONTROLIDCheck = StringConstants.VALID;
                    }
                    //FINISH CHECK IF DEVICE IS CONNECTED

                }
                // Terminate runs only when this check initialised the library, so a user that
                // already holds it keeps it.
                if (ret == RetCode.RET_OK)
                {
                    ret = CIDBio.Terminate();
                }
            }
            else
            {
                CONTROLIDCheck = StringConstants.NOT_VALID;
            }
            return CONTROLIDCheck;
        }
    }
}
