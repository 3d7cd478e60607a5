/*
 * Checks which device plugins are valid and probes the matching hardware, then shows the result on
 * the form as a status light and a test button for each device. DevicesTryCatchChecks reads
 * settings, turns off the test controls it manages, and runs one DevicesCheck method per device;
 * each method asks PluginHelpers.GetPluginValidation again before probing. The lights follow one
 * scheme in most places: red when the plugin is not valid or the probe fails, blue while probing
 * or when nothing is found, green when a device answers, and the test button is enabled only on
 * green. The two click handlers pause the shared timer field while a test runs and restart it
 * afterwards.
 */
using PortalPluginsManager.HID;
using PortalPluginsManager.Messages;
using PortalPluginsManager.Utils;
using PortalPluginsManager.winscard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form
    {
        #region Load and Populate Devices
        /// <summary>
        /// Rebuilds every device status from scratch. Each device sits in its own try/catch and
        /// if/else, so an error or invalid plugin for one device only turns that device red, and
        /// the later checks still run. The order of the blocks does not matter to the result,
        /// except that settings must be loaded first.
        /// </summary>
        private void DevicesTryCatchChecks()
        {

            // Settings are read before any check, since later checks use fields such as
            // PluginExtensionEnabled and PluginExtensionName.
            getSettings();

            // All test controls listed here start disabled. Only a device that a check finds in
            // this pass enables its button again, so a device unplugged since the last pass loses
            // its button. The printer button is not in this list and is set only by the printer
            // block below.
            TestMDEButtonEnable(false);

            TestSagemButtonEnable(false);
            btnTestSagemCFV170Enable(false);
            TestSupremaButtonEnable(false);
            TestNitgenButtonEnable(false);
            btnTestOmnikeyEnable(false);
            TestMagstripeButtonEnable(false);
            ExtensionControlsEnable(false);
            TestBtnTakePhotoEnable(false);
            TestAllavanButtonEnable(false);
            TestControlIDButtonEnable(false);

            // The plugin is checked here and again inside DevicesCheckMDE. The catch only runs for
            // exceptions raised outside that method's own try, such as from the validation lookup
            // or the label update.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_MDE) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckMDE();
                }
                catch
                {
                    MDELabelChange("MDE");
                    this.TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                MDELabelChange("MDE");
                this.TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }

            // A failed Morpho probe is retried once before the light turns red. DevicesCheckMORPHO
            // catches its own probe errors, so these handlers only see exceptions thrown outside
            // its inner try.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_MORPHO) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckMORPHO();
                }
                catch (Exception eMorpho1)
                {
                    // The first failure is only logged, with a "1 - " prefix, and the light is not
                    // changed before the retry.
                    Utils.PluginHelpers.LogException(language.Translations.PluginManager, "1 - " + eMorpho1.Message, EventLogEntryType.Information);
                    try
                    {
                        // Second attempt. If it also throws, the message is logged with a "2 -"
                        // prefix and the light turns red.
                        DevicesCheckMORPHO();
                    }
                    catch (Exception eMorpho2)
                    {
                        Utils.PluginHelpers.LogException(language.Translations.PluginManager, "2 -" + eMorpho2.Message, EventLogEntryType.Information);
                        SagemStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                }
            }
            else
            {
                SagemStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }


            // Same pattern as the other devices: a valid plugin runs the probe, and an invalid
            // plugin or an escaped exception shows red.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_SUPREMA) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckSUPREMA();
                }
                catch
                {
                    SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }

            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_NITGEN) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckNITGEN();
                }
                catch
                {
                    NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
       
            // The printer has no separate DevicesCheck method. Its probe result is mapped to a
            // light and button state right here.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_PRINT) == Utils.StringConstants.VALID)
            {
                try
                {
                    // The probe returns one of the shared state strings. UNPLUGGED gives blue,
                    // VALID gives green with the test button enabled, and NOT_VALID gives red. Any
                    // other string matches no branch, so the printer button and light stay as they
                    // were before this pass.
                    String FargoComValue = Messages.DeviceChecks.DevicesCheckFARGO();
                    if (FargoComValue == Utils.StringConstants.UNPLUGGED)
                    {
                        TestPrinterEnable(false);
                        pbPrinterStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                        
                    }
                    else if (FargoComValue == Utils.StringConstants.VALID)
                    {
                        TestPrinterEnable(true);
                        pbPrinterStatus.Image = Properties.Resources.Status_LED_GREEN_A_16;
                    }
                    else if (FargoComValue == Utils.StringConstants.NOT_VALID)
                    {
                        TestPrinterEnable(false);
                        pbPrinterStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                }
                catch
                {
                    TestPrinterEnable(false);
                    pbPrinterStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                TestPrinterEnable(false);
                pbPrinterStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }

            // The Omnikey probe is guarded the same way. Inside DevicesCheckOMNIKEY the plugin is
            // looked up by the literal "omnikey", not by a StringConstants value.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_OMNIKEY) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckOMNIKEY();
                }
                catch
                {
                    pbOmnikeyStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                pbOmnikeyStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }

            // A failure or invalid plugin also resets the label to the plain "Magstripe". This
            // removes any port name a previous pass may have added.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_MAGSTRIPE) == Utils.StringConstants.VALID)

            {
                try
                {
                    DevicesCheckMagstripe();
                }
                catch
                {
                    MagstripeLabelChange("Magstripe");
                    pbMagstripeStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                MagstripeLabelChange("Magstripe");
                pbMagstripeStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }


            // The extension is probed only when its plugin is valid and PluginExtensionEnabled is
            // set. Clearing either flag takes the else branch, where the extension label, image
            // and controls follow PluginExtensionEnabled.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_EXTENSION) == Utils.StringConstants.VALID && this.PluginExtensionEnabled)
            {
                try
                {
                    DevicesCheckExtension();
                    // Controls are enabled only after DevicesCheckExtension returns without
                    // throwing. This happens whatever light that method chose, so a red or blue
                    // extension can still have enabled controls while the flag is true.
                    ExtensionControlsEnable(PluginExtensionEnabled);
                }
                catch
                {
                    ExtensionLabelChange(PluginExtensionName);
                    this.pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                ExtensionLabelChange(PluginExtensionName);
                this.pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                ExtensionLabelImageVisible(PluginExtensionEnabled);
                ExtensionControlsEnable(PluginExtensionEnabled);
            }

            // The camera is probed inline. The label, blue light and disabled photo button are set
            // first, so a probe that returns an unknown value leaves the camera in that neutral
            // state.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_CAMERA) == Utils.StringConstants.VALID)
            {
                CameraLabelChange("Camera");
                this.pbCameraStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                TestBtnTakePhotoEnable(false);
                try
                {
                    // Each comparison calls DevicesCheckCamera anew, so up to three probes can run
                    // in one pass. For example, if the first call returns UNPLUGGED, a second call
                    // is made for the UNPLUGGED branch. Only a VALID result enables the photo
                    // button.
                    if (Messages.DeviceChecks.DevicesCheckCamera() == Utils.StringConstants.VALID)
                    {
                        CameraLabelChange("Camera Online");
                        this.pbCameraStatus.Image = Properties.Resources.Status_LED_GREEN_A_16;
                        TestBtnTakePhotoEnable(true);
                    }
                    else if (Messages.DeviceChecks.DevicesCheckCamera() == Utils.StringConstants.UNPLUGGED)
                    {
                        CameraLabelChange("Camera Unplugged");
                        this.pbCameraStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    }
                    else if (Messages.DeviceChecks.DevicesCheckCamera() == Utils.StringConstants.NOT_VALID)
                    {
                        CameraLabelChange("Camera");
                        this.pbCameraStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                }
                catch
                {
                    this.pbCameraStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    CameraLabelChange("Camera");
                }
            }
            else
            {
                CameraLabelChange("Camera");
                this.pbCameraStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }
            
            // Allavan uses the same validation-then-probe pattern. Red here means the plugin is
            // not valid or the probe raised an exception that escaped it.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_ALLAVAN) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckALLAVAN();
                }
                catch
                {
                    AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }


            // Last device in the pass. Its outcome does not affect any of the earlier devices.
            if (Utils.PluginHelpers.GetPluginValidation(Utils.StringConstants.COMMAND_CONTROLID) == Utils.StringConstants.VALID)
            {
                try
                {
                    DevicesCheckControlID();
                }
                catch
                {
                    ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                }
            }
            else
            {
                ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }

        /// <summary>
        /// Shows the MDE tag reader's state. The label text comes from the probe result when the
        /// reader is found.
        /// </summary>
        private void DevicesCheckMDE()
        {
            // This repeats the caller's validation, so the method also works when called on its
            // own. An invalid plugin gives red with the plain "MDE" label.
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MDE) == StringConstants.VALID)
            {
                MDELabelChange("MDE");
                TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;

                try
                {
                    // The result is indexed as an array. Element 0 holds the state, and element 1
                    // holds the text shown in the label when the state is VALID. A result shorter
                    // than two elements with VALID first would throw, and the catch below would
                    // turn the light red.
                    var details = Messages.DeviceChecks.DevicesCheckMDE(true);
                    // Only VALID enables the test button. Any other state shows blue, meaning the
                    // plugin is fine but no reader answered.
                    if (details[0] == StringConstants.VALID)
                    {
                        MDELabelChange(details[1]);
                        this.TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;
                        TestMDEButtonEnable(true);
                    }
                    else
                    {
                        MDELabelChange("MDE");
                        this.TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    }
                }
                catch (Exception ex)
                {
                    MDELabelChange("MDE");
                    this.TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                    Utils.PluginHelpers.LogException(language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }
            }
            else
            {
                MDELabelChange("MDE");
                TagreaderStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Morpho and IDEMIA share one status light and the same native library. The DLL directory
        /// comes from whichever of the two plugins is valid.
        /// </summary>
        private void DevicesCheckMORPHO()
        {
            Boolean invokeMorpho = PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MORPHO) == StringConstants.VALID;
            Boolean invokeIDEMIA = PluginHelpers.GetPluginValidation(StringConstants.COMMAND_IDEMIA) == StringConstants.VALID;

            // The caller enters this method only when Morpho is valid, but here a valid IDEMIA
            // plugin alone is also enough to probe.
            if (invokeIDEMIA || invokeMorpho)
            {
                SagemStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16; 

                try
                {
                    Boolean bLoaded = false;
                    // When both plugins are valid, the IDEMIA portal path is used. The Morpho path
                    // is chosen only when IDEMIA is not valid.
                    if (invokeMorpho && !invokeIDEMIA)
                    {
                        bLoaded = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MORPHO));
                    }
                    else if (invokeIDEMIA)
                    {
                        bLoaded = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_IDEMIA));
                    }


                    // If the DLL directory could not be set, nothing more is done and the light
                    // stays blue without a log entry.
                    if(bLoaded)
                    {
                        // The native library must load from the directory set above before the
                        // managed device object is built. A zero handle is logged with the Win32
                        // error code, and the light stays blue.
                        var loadDLL = DLLImportHelper.LoadLibrary("Mso_SpUsb.dll");
                        if (loadDLL == IntPtr.Zero)
                        {
                            Utils.PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed for 'Mso_SpUsb.dll' with Error - " + Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information);
                        }
                        else
                        {
                            Sagem.MorphoKit.AcquisitionDevice sagem = new Sagem.MorphoKit.AcquisitionDevice();
                            int sagemDevices = sagem.GetNumberOfDevices();
                            // Green requires at least one device. With zero devices there is no
                            // else branch, so the light stays blue, and both Sagem test buttons
                            // stay disabled from the caller's reset.
                            if (sagemDevices > 0)
                            {
                                this.SagemStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;                   
                                TestSagemButtonEnable(true);
                                btnTestSagemCFV170Enable(true);
                            }
                        }
                    }
                }
                catch (System.Exception exModule)
                {
                    SagemStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    // Exceptions whose message contains "VERIF" are not logged, though they still
                    // leave the light blue.
                    if (exModule.Message.Contains("VERIF") == false)
                    {
                        Utils.PluginHelpers.LogException(language.Translations.PluginManager, exModule.Message, EventLogEntryType.Information);
                    }
                }

            }
            else
            {
                SagemStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Probes Suprema scanners through a scanner manager bound to this form. Init must succeed
        /// before the scanner list is read, and Uninit is called after the count is checked.
        /// </summary>
        private void DevicesCheckSUPREMA()
        {


            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_SUPREMA) == StringConstants.VALID)
            {
                SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;


                try
                {
                    Suprema.UFScannerManager ufsm = new Suprema.UFScannerManager(this);
                    Suprema.UFS_STATUS eRet = ufsm.Init();
                    // A non-OK Init status is not treated as an error. It shows blue, the same as
                    // a successful Init that finds zero scanners.
                    if (eRet == Suprema.UFS_STATUS.UFS_OK)
                    {
                        if (ufsm.Scanners.Count > 0)
                        {
                            SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;
                            TestSupremaButtonEnable(true);
                        }
                        else
                        {
                            SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                        }
                    }
                    else
                    {
                        SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    }
                    // Uninit runs on both the OK and non-OK Init paths, once the scanner count has
                    // been read. Its return value is stored but not checked.
                    eRet = ufsm.Uninit();
                }
                catch (Exception ex)
                {
                    SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    PluginHelpers.LogException(PortalPluginsManager.language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }                
            }
            else
            {
                SupremaStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Probes Nitgen readers by loading NGStar.dll from the plugin's portal folder and then
        /// opening a device.
        /// </summary>
        private void DevicesCheckNITGEN()
        {

            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_NITGEN) == StringConstants.VALID)
            {
                NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;

                try
                {
                    // As with Morpho, a failed directory set or a zero library handle leaves the
                    // light blue. Only the library load failure is logged.
                    Boolean bLoaded = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_NITGEN));
                    if (bLoaded)
                    {
                        var loadDLL = DLLImportHelper.LoadLibrary("NGStar.dll");
                        if (loadDLL == IntPtr.Zero)
                        {
                            Utils.PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed for 'NGStar.dll' with Error - " + Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information);
                        }
                        else
                        {
                            NITGEN.SDK.NBioBSP.NBioAPI iNBioAPI = new NITGEN.SDK.NBioBSP.NBioAPI();
                            Int16 uID = NITGEN.SDK.NBioBSP.NBioAPI.Type.DEVICE_ID.NONE;
                            // DEVICE_ID.AUTO is passed as the OpenDevice id. uID 0 is the id handed to
                            // CloseDevice.
                            Int16 autoDevice = NITGEN.SDK.NBioBSP.NBioAPI.Type.DEVICE_ID.AUTO;

                            //close device
                            iNBioAPI.CloseDevice(uID);

                            // OpenDevice returning NBioAPI.Error.NONE gives green and enables the
                            // test button. Any other code gives blue.
                            uint nRetdevice = iNBioAPI.OpenDevice(autoDevice);
                            if (nRetdevice == NITGEN.SDK.NBioBSP.NBioAPI.Error.NONE)
                            {
                                NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;
                                TestNitgenButtonEnable(true);
                            }
                            else
                            {
                                NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                            }
                            // The device is closed again after the probe, on both outcomes. This
                            // way each check leaves the device closed.
                            iNBioAPI.CloseDevice(uID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    PluginHelpers.LogException(PortalPluginsManager.language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }
            }
            else
            {
                NitgenStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Looks for an Omnikey reader among the PC/SC readers reported through the scWrapper
        /// field.
        /// </summary>
        private void DevicesCheckOMNIKEY()
        {

            if (PluginHelpers.GetPluginValidation("omnikey") == StringConstants.VALID)
            {
                try
                {
                    // The wrapper is created once and kept in the field for later passes. The
                    // context is established again on every call.
                    if (scWrapper == null)
                    {
                        scWrapper = new SCardWrapper(SCardContextScope.System, SCardShareModes.Shared, SCardProtocol.Any);
                    }
                    scWrapper.EstablishContext();

                    pbOmnikeyStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    // If the smart card service does not exist, the reader list is not read and
                    // the light stays blue.
                    if (SmartCardHelpers.DoesSCServiceExist())
                    {
                        List<String> readers = SmartCardHelpers.GetPCSCReaders(scWrapper);
                        // Readers are checked in order. A non-matching name sets blue, and the
                        // first name containing "HID" or "OMNIKEY" sets green and stops the loop.
                        // For example, with readers "Reader A" and "OMNIKEY X", the light goes
                        // blue and then green. An empty list leaves the blue set before the
                        // service check.
                        foreach (String reader in readers)
                        {
                            if (reader.Contains("HID") || reader.Contains("OMNIKEY"))
                            {
                                pbOmnikeyStatus.Image = Properties.Resources.Status_LED_GREEN_A_16;
                                btnTestOmnikeyEnable(true);
                                break;
                            }
                            else
                            {
                                pbOmnikeyStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    pbOmnikeyStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    PluginHelpers.LogException(PortalPluginsManager.language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }
            }
            else
            {
                pbOmnikeyStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Finds a magstripe encoder by scanning the COM ports for a description containing
        /// "MSR206".
        /// </summary>
        private void DevicesCheckMagstripe()
        {
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_MAGSTRIPE) == StringConstants.VALID)
            {

                MagstripeLabelChange("Magstripe");
                pbMagstripeStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                try
                {
                    // The loop does not stop at the first match. With several matching ports, the
                    // label shows the last one listed, for example "Magstripe (COM5)" if the
                    // matches were COM3 and COM5 in that order.
                    foreach (COMPortInfo comPort in COMPortInfo.GetCOMPortsInfo())
                    {
                        // Contains is case sensitive, so a description with "msr206" in lowercase
                        // would not match.
                        if (comPort.Description.Contains("MSR206"))
                        {
                            MagstripeLabelChange("Magstripe (" + comPort.Name.ToString() + ")");
                            pbMagstripeStatus.Image = Properties.Resources.Status_LED_GREEN_A_16;
                            TestMagstripeButtonEnable(true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MagstripeLabelChange("Magstripe");
                    pbMagstripeStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    TestMagstripeButtonEnable(false);
                    PluginHelpers.LogException(PortalPluginsManager.language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }
            }
            else
            {
                MagstripeLabelChange("Magstripe");
                pbMagstripeStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                TestMagstripeButtonEnable(false);
            }
        }
        /// <summary>
        /// Shows the configured extension plugin's state, using PluginExtensionName as its label.
        /// </summary>
        private void DevicesCheckExtension()
        {
            // Visibility of the extension label and image follows PluginExtensionEnabled before
            // any validation. This means a disabled extension is hidden even when its plugin is
            // valid.
            ExtensionLabelImageVisible(PluginExtensionEnabled);
            if (PluginHelpers.GetPluginValidation("extension") == StringConstants.VALID && PluginExtensionEnabled)
            {
                ExtensionLabelChange(PluginExtensionName);
                pbExtensionStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                try
                {
                    // The extension state is parsed separately from the validation check above.
                    // VALID gives green, UNPLUGGED gives blue, and NOT_VALID or any unrecognized
                    // string gives red.
                    String PluginState = Messages.ValidationMessages.Parse_Plugin_EXTENSION_Validation_state(StringConstants.COMMAND_EXTENSION);
                    if (PluginState == StringConstants.VALID)
                    {
                        pbExtensionStatus.Image = Properties.Resources.Status_LED_GREEN_A_16;
                    }
                    else if (PluginState == StringConstants.NOT_VALID)
                    {
                        pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                    else if (PluginState == StringConstants.UNPLUGGED)
                    {
                        pbExtensionStatus.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    }
                    else
                    {
                        pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                }
                catch (Exception ex)
                {
                    ExtensionLabelChange(PluginExtensionName);
                    this.pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
                    PluginHelpers.LogException(PortalPluginsManager.language.Translations.PluginManager, ex.Message, EventLogEntryType.Information);
                }
            }
            else
            {
                ExtensionLabelChange(PluginExtensionName);
                this.pbExtensionStatus.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Probes Allavan sensors by filling the sensor combo box. This check changes the combo box
        /// contents as well as the light.
        /// </summary>
        private void DevicesCheckALLAVAN()
        {
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_ALLAVAN) == StringConstants.VALID)
            {
                AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                try
                {
                    // An informational entry is written before every populate attempt, so the
                    // event log shows each pass even when it succeeds.
                    PluginHelpers.LogException(language.Translations.PluginManager, "Populate allavan devices in list", EventLogEntryType.Information);
                    // Passing false to PopulateAllavanSensorComboBox returns whether any sensor
                    // was listed. True turns the light green and enables the test.
                    if (PopulateAllavanSensorComboBox(false))
                    {
                        AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;
                        TestAllavanButtonEnable(true);
                    }
                    else
                    {
                        AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    }
                }
                catch (Exception ex)
                {
                    AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                    // Unlike most checks here, this failure is logged as an Error entry, yet the
                    // light stays blue rather than red.
                    PluginHelpers.LogException(language.Translations.PluginManager, ex.Message, EventLogEntryType.Error);
                }

            }
            else
            {
                AllavanStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        /// <summary>
        /// Probes a ControliD reader through the CIDBio library. A device is treated as present
        /// when it returns device info.
        /// </summary>
        private void DevicesCheckControlID()
        {
            if (PluginHelpers.GetPluginValidation(StringConstants.COMMAND_CONTROLID) == StringConstants.VALID)
            {
                ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                try
                {
                    ControliD.CIDBio cidBio = new ControliD.CIDBio();
                    // Init is called on the type, not on the cidBio instance, and must return
                    // SUCCESS before device info is read. Any other code shows red rather than
                    // blue.
                    ControliD.RetCode res = ControliD.CIDBio.Init();
                    if (res == ControliD.RetCode.RET_OK)
                    {
                        String publickey = "", deviceInfo = "", userAgent = "";
                        // The public key, device info and user agent are read only to test the
                        // call and are not used further.
                        ControliD.RetCode retCode = cidBio.GetDeviceInfo(out publickey, out deviceInfo, out userAgent);
                        // The return code is judged by its sign. A negative value means no usable
                        // device and shows blue. Zero or any positive value shows green and
                        // enables the test button.
                        if ((int) retCode < 0)
                        {
                            ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_BLUE_A_16;
                        }
                        else
                        {
                            ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_GREEN_A_16;
                            TestControlIDButtonEnable(true);
                        }
                    }
                    else
                    {
                        ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                    }
                }
                catch (Exception ex)
                {
                    ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
                    PluginHelpers.LogException(language.Translations.PluginManager, ex.Message, EventLogEntryType.Error);
                }

            }
            else
            {
                ControlIDStatusPictureBox.Image = Properties.Resources.Status_LED_RED_A_16;
            }
        }
        #endregion
        #region Event handlers

        /// <summary>
        /// Opens the magstripe test dialog modally. The timer is stopped first so its ticks do not
        /// run while the dialog is open.
        /// </summary>
        private void btnTestMagstripe_Click(object sender, EventArgs e)
        {
            if(timer != null)
            {
                timer.Stop();
            }
            try
            {
                // The dialog is disposed by the using block when ShowDialog returns. An exception
                // from creating or showing it is written to the devices text box instead of being
                // thrown.
                using (frmMagstripe test = new frmMagstripe())
                {
                    test.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                DevicesTextBoxChange(ex.Message);
            }
            // The timer is restarted after the try/catch, so it resumes whether the dialog closed
            // normally or failed.
            if (timer != null)
            {
                timer.Start();
            }
        }
        /// <summary>
        /// Reads one tag from the MDE reader and reports the result in the devices text box, with
        /// the timer paused during the read.
        /// </summary>
        private void TestMDEButton_Click(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            try
            {
                // SerialCommDll.dll must load from the MDE portal folder before readTagFromMDE can
                // be called. If the directory set fails, nothing is shown. If the library load
                // fails, it is only logged.
                Boolean bLoaded = DLLImportHelper.SetDllDirectory(PluginHelpers.GetPortalPath(StringConstants.COMMAND_MDE));
                if (bLoaded)
                {
                    var loadDLL = DLLImportHelper.LoadLibrary("SerialCommDll.dll");
                    if (loadDLL == IntPtr.Zero)
                    {
                        Utils.PluginHelpers.LogException(DateTime.Now.ToString(), "P/Invoke marshal failed for 'SerialCommDll.dll' with Error - " + Marshal.GetLastWin32Error().ToString(), EventLogEntryType.Information);
                    }
                    else
                    {
                        try
                        {
                            IntPtr tagPtr = PluginHelpers.readTagFromMDE();
                            // The native pointer is read as an ANSI string. The value "0:0;0:0" is
                            // treated as no tag present, and any other value is reported as a
                            // successful read with that value quoted.
                            String em4100_String = Marshal.PtrToStringAnsi(tagPtr);
                            if (em4100_String != "0:0;0:0")
                            {
                                DevicesTextBoxChange("Tag Test Device Successful - Return Value: '" + em4100_String + "'");
                            }
                            else
                            {
                                DevicesTextBoxChange("No Tag available to read!");
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, EventLogEntryType.Information);
                            DevicesTextBoxChange("Tag Test Device Failed!");
                        }
                    }
                }
            }
            catch (Exception exMDE)
            {
                Utils.PluginHelpers.LogException(DateTime.Now.ToString(), exMDE.Message, EventLogEntryType.Information);
            }
            // As in the magstripe handler, the timer restarts on every path because all exceptions
            // are caught above.
            if (timer != null)
            {

                timer.Start();
            }
        }
        #endregion
    }
}
