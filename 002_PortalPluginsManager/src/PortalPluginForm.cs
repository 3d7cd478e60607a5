/*
 * A Windows Forms status and settings window for the card, biometric, printer and camera devices
 * on this PC. On load it reads stored settings into fields, fills combo boxes with installed
 * printers, printer stations, PC/SC readers, DirectShow video devices and extension assemblies,
 * and initialises the Allavan biometrics library. A System.Timers.Timer then reruns the device
 * checks and reader enumeration at the interval held in PluginManagerStatusCheck. Control change
 * handlers copy the user's choices back into the same fields, and both save buttons hand off to
 * saveSettings. Extension selection cascades through library, then class, then method, with each
 * step clearing and refilling the next combo box.
 */
using AForge.Video.DirectShow;
using Fargo.PrinterSDK;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form
    {
        /// <summary>
        /// Passed to HID.SmartCardHelpers.GetPCSCReaders when listing readers. It is disposed and
        /// set to null after each reader enumeration and at load, so every pass starts without a
        /// live wrapper.
        /// </summary>
        private winscard.SCardWrapper scWrapper;
        /// <summary>
        /// DirectShow video input devices found at load, whose names fill cbWebcams.
        /// </summary>
        private FilterInfoCollection CaptureDevice;
        /// <summary>
        /// Status-check timer created at the end of PortalPluginForm_Load. It is set back to null
        /// on close so that a tick still running does not restart it.
        /// </summary>
        private System.Timers.Timer timer;
        private string PrinterName;
        private string OmnikeyName;
        private string PrinterReaderStation;

        /// <summary>
        /// The serial port manager is closed and disposed in PortalPluginForm_FormClosing, which
        /// then sets this field to null.
        /// </summary>
        Utils.COMPortManager comm = new Utils.COMPortManager();
        HID.OmnikeyFargoMovement omnikeyfargoMove = new HID.OmnikeyFargoMovement();

        /// <summary>
        /// Interval in milliseconds for the status timer, used when the timer is created and again
        /// each time it is restarted; getSettings overwrites the default of 30000.
        /// </summary>
        int PluginManagerStatusCheck = 30000;
        /// <summary>
        /// Only pushed into ServiceTimerCheckTextBox by getSettings in the code shown here.
        /// </summary>
        int PluginManagerCheck = 60000;
        bool MonitorOtherApplications = true;
        bool ReverseMifare = false;

        private bool printerMDECardRead = false;    // for setting the serial comport to download from printer on MDE PC setup
        private int PrintJobRetryInMilliseconds = 5000;      // 5 seconds wait time
        private int PrintJobTimeoutInMilliseconds = 60000;   // 60 seconds timeout

        /// <summary>
        /// These four defaults are replaced by stored values in getSettings and then shown in the
        /// Nitgen controls.
        /// </summary>
        String NitgenSecurityLevel = "5";    //default value
        String NitgenEnrollQuality = "50";   //default value
        String NitgenVerifyQuality = "30";   //default value
        String NitgenIdentifyQuality = "50";   //default value

        // Extension options
        bool PluginExtensionEnabled = false;
        /// <summary>
        /// These extension fields hold the current selection. ChkEnableExtension_CheckedChanged
        /// empties all five when the box is unchecked, and the combo box handlers overwrite them as
        /// items are picked.
        /// </summary>
        string PluginExtensionName = "";
        string PluginExtensionLibrary = "";
        string PluginExtensionClassName = "";
        string PluginExtensionMethodName = "";
        string PluginExtensionCustomData = "";
        
        // default camera
        String DefaultCamera = "";

        // Collection of .dll found under Extensions directory
        Type[] ExtensionClassTypes = null;

        // Collection of methods in Class
        MethodInfo[] ExtensionClassMethodInfos = null;

        /// <summary>
        /// Container for designer-created components.
        /// </summary>
        private IContainer components = null;

        private TabControl PluginStatusTabControl;
        private TabPage StatusTabPage;
        private PictureBox TagreaderStatusPictureBox;
        private TabPage DiagnosticsTabPage;
        private Label NitgenStatusLabel;
        private PictureBox NitgenStatusPictureBox;
        private Label SupremaStatusLabel;
        private PictureBox SupremaStatusPictureBox;
        private Label SagemStatusLabel;
        private PictureBox SagemStatusPictureBox;
        private GroupBox LegendGroupBox;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label1;
        private PictureBox LegendYellowPictureBox;
        private PictureBox LegendRedPictureBox;
        private PictureBox LegendGreenPictureBox;
        private PictureBox LegendOrangePictureBox;
        private Button TestNitgenButton;
        private Button TestSupremaButton;
        private Button TestSagemButton;
        private Button TestMDEButton;
        private TextBox DevicesTextBox;
        public Label MDELabel;
        private Label label5;
        private TabPage SettingsTabPage;
        private Button SaveSettingsButton;
        private TextBox WarningTextBox;
        private Label ServiceTimerCheckLabel;
        private TextBox ServiceTimerCheckTextBox;
        private Label StatusTimerCheckLabel;
        private TextBox StatusTimerCheckTextBox;
        private TabPage CardTabPage;
        private Label label6;
        private TextBox txtCardScanResult;
        private Button btnPrinterDebugOnly;
        private Label label7;
        private PictureBox pbPrinterStatus;
        private Label label9;
        private ComboBox cboPrinters;
        private Label lblOmnikeyStatus;
        private PictureBox pbOmnikeyStatus;
        private Label label8;
        private TextBox txtPrintJobRetry;
        private Button btnOmnikeyDebug;
        private Button btnEjectCard;
        private ComboBox cboEncoderNames;
        private Label label10;
        private TabPage tabOmnikey;
        private Button btnTestOmnikey;
        private Label label11;
        private TextBox txtOmnikeyMessages;
        private Button btnClearDataFromCard;
        private Button btnReadCardData;
        private Button btnWriteToCard;
        private ComboBox cbNitgenSecLevel;
        private Label label12;
        private TextBox txtNitgenEnrollQuality;
        private Label label13;
        private TextBox txtNitgenIdentifyQuality;
        private Label label15;
        private TextBox txtNitgenVerifyQuality;
        private Label label14;
        private Button btnOmnikeyReset;
        private TextBox txtDataName;
        private Label label17;
        private TextBox txtDataPin;
        private Label label16;
        private TextBox txtDataTagID;
        private Label label18;
        private ComboBox cbDataType;
        private Label label19;
        private Button btnTestSagemCFV170;
        private Label lblMagstripeStatus;
        private PictureBox pbMagstripeStatus;
        private Button btnTestMagstripe;
        private Button btnMDETestImprox;
        private ComboBox cbPrinterReadStation;
        private Label label20;
        private CheckBox cbUseMDEForPrintScan;
        public Label lblExtension;
        private PictureBox pbExtensionStatus;
        private TabPage tabExtension;
        private Button btnExtensionEnroll;
        private Button btnExtensionValidate;
        private Label label21;
        private TextBox txtExtensionResults;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private TabPage tabExtensionSettings;
        private CheckBox chkEnableExtension;
        private ComboBox cbSelectExtension;
        private Label label22;
        private Label label23;
        private Label label24;
        private TextBox txtExtensionName;
        private ComboBox cbMethodName;
        private Label label25;
        private Label label26;
        private TextBox txtExtensionData;
        private Button btnSaveSettings;
        private ComboBox cbExtensionClassNames;
        private Button btnTakePhoto;
        public Label lblCameraStatus;
        private PictureBox pbCameraStatus;
        private CheckBox cbMonitorOtherApps;
        private ComboBox cbWebcams;
        private Label label27;
        private Button btnTestMorphoWave;
        private Label AllavanStatusLabel;
        private PictureBox AllavanStatusPictureBox;
        private Button btnTestATR;
        private Button btnTestAllavan;
        private ComboBox cboAllavanDevices;
        private Label label28;
        private Label controlIDtatusLabel;
        private PictureBox ControlIDStatusPictureBox;
        private Button btnTestControlid;
        private CheckBox reversemifarebox;

        /// <summary>
        /// Handlers are wired after InitializeComponent because the controls they attach to only
        /// exist once that call has run.
        /// </summary>
        public PortalPluginForm()
        {
            InitializeComponent();

            this.Icon = Utils.ImageHelper.convertResourcePngBrandToIcon();

            loadHelpbutton();

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Subscribing to AssemblyResolve for the whole app domain lets DLLImportHelper supply
            // assemblies that fail to bind on their own, including dependencies of extension DLLs
            // loaded later through Assembly.LoadFile.
            currentDomain.AssemblyResolve += DLLImportHelper.currentDomain_AssemblyResolve;

            FormClosing += PortalPluginForm_FormClosing;
            StatusTimerCheckTextBox.TextChanged += StatusTimerCheckTextBox_TextChanged;
            ServiceTimerCheckTextBox.TextChanged += ServiceTimerCheckTextBox_TextChanged;
            
            txtPrintJobRetry.TextChanged += TxtPrintJobRetry_TextChanged;
            cbNitgenSecLevel.TextChanged += cbNitgenSecLevel_TextChanged;
            txtNitgenEnrollQuality.TextChanged += txtNitgenEnrollQuality_TextChanged;
            txtNitgenVerifyQuality.TextChanged += txtNitgenVerifyQuality_TextChanged;
            txtNitgenIdentifyQuality.TextChanged += txtNitgenIdentifyQuality_TextChanged;

            chkEnableExtension.CheckedChanged += ChkEnableExtension_CheckedChanged;
            cbSelectExtension.TextChanged += CbSelectExtension_TextChanged;
            cbExtensionClassNames.TextChanged += CbExtensionClassNames_TextChanged;
            cbMethodName.TextChanged += CbMethodName_TextChanged;
            txtExtensionName.TextChanged += TxtExtensionName_TextChanged;
        }

        /// <summary>
        /// Turns the window into a fixed dialog with a help button and a close box only, and routes
        /// help clicks to PortalPluginForm_HelpButtonClicked. The help button only appears when
        /// minimize and maximize are both hidden, which is why they are turned off here.
        /// </summary>
        private void loadHelpbutton()
        {
            //  UI changes
            //  Show help button
            this.HelpButton = true;

            //  Disable maximize  and minimize buttons
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Show the close button
            this.ControlBox = true;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            // Handle the help button
            this.HelpButtonClicked += PortalPluginForm_HelpButtonClicked;
        }

        /// <summary>
        /// Keeps PluginExtensionName in step with the text box on every keystroke.
        /// </summary>
        private void TxtExtensionName_TextChanged(object sender, EventArgs e)
        {
            PluginExtensionName = txtExtensionName.Text;
        }
        /// <summary>
        /// Any state other than Checked, including Indeterminate, counts as disabled and wipes the
        /// stored extension selection. populateExtensionValues then refills the combo boxes when
        /// enabled or empties them when disabled.
        /// </summary>
        private void ChkEnableExtension_CheckedChanged(object sender, EventArgs e)
        {
            if (chkEnableExtension.CheckState == CheckState.Checked)
            {
                // checkbox is checked
                PluginExtensionEnabled = true;
            }
            else
            {
                PluginExtensionEnabled = false;

                PluginExtensionName = "";
                PluginExtensionLibrary = "";
                PluginExtensionClassName = "";
                PluginExtensionMethodName = "";
                PluginExtensionCustomData = "";
            }

            populateExtensionValues();
        }
        /// <summary>
        /// Tears down in order: the timer first, so no tick starts during shutdown, then the serial
        /// port, which is closed before it is disposed and skipped if already disposed, and finally
        /// the form itself.
        /// </summary>
        private void PortalPluginForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            if (comm != null)
            {
                if (!comm.IsDisposed)
                {
                    comm.ClosePort();
                    comm.Dispose();
                }
                comm = null;
            }

            this.Dispose();   // dispose of the application - nothing after this can be done
        } // PortalPluginForm_FormClosing

        /// <summary>
        /// Reads every general setting through PluginHelpers.setOrGetSettingElseCreateWithDefaults
        /// and then pushes the values into their controls. Convert.ToInt32 and Convert.ToBoolean
        /// give 0 or false for null but throw on text they cannot parse, and this method has no
        /// catch of its own, so such an error reaches PortalPluginForm_Load.
        /// </summary>
        private void getSettings()
        {
            String MonitorOtherApplicationsValue;

            PluginManagerStatusCheck = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerStatusCheck", false));
            PluginManagerCheck       = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PluginManagerCheck", false));
            PrinterName              =           PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterName", false);
            OmnikeyName              =           PluginHelpers.setOrGetSettingElseCreateWithDefaults("OmnikeyName", false);
            PrinterReaderStation     =           PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrinterReaderStation", false);

            // The setting key here is Printer_MDE_Enrolment, which differs from the field name.
            printerMDECardRead       = Convert.ToBoolean(PluginHelpers.setOrGetSettingElseCreateWithDefaults("Printer_MDE_Enrolment", false));

            PrintJobRetryInMilliseconds  = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintJobRetryInMilliseconds", false));
            PrintJobTimeoutInMilliseconds = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("PrintJobTimeoutInMilliseconds", false));

            NitgenSecurityLevel      = PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenSecurityLevel", false);
            NitgenEnrollQuality      = PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenEnrollQuality", false);
            NitgenVerifyQuality      = PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenVerifyQuality", false);
            NitgenIdentifyQuality    = PluginHelpers.setOrGetSettingElseCreateWithDefaults("NitgenIdentifyQuality", false);

            MonitorOtherApplicationsValue = PluginHelpers.setOrGetSettingElseCreateWithDefaults("MonitorOtherApplications", false);
            MonitorOtherApplications     = Convert.ToBoolean(MonitorOtherApplicationsValue);

            DefaultCamera            =           PluginHelpers.setOrGetSettingElseCreateWithDefaults("DefaultCamera", false);
            // Read from the ReverseMifareCsn key and shown later in reversemifarebox.
            ReverseMifare            = Convert.ToBoolean(PluginHelpers.setOrGetSettingElseCreateWithDefaults("ReverseMifareCsn", false));

            // These calls run after every field is read, so each control shows the stored value
            // rather than the field default.
            ServiceTimerCheckTextBoxChange(PluginManagerCheck.ToString());
            StatusTimerCheckTextBoxChange(PluginManagerStatusCheck.ToString());
            txtPrintJobRetryChange(PrintJobRetryInMilliseconds.ToString());
            cbNitgenSecLevelChange(NitgenSecurityLevel.ToString());
            txtNitgenEnrollQualityChange(NitgenEnrollQuality.ToString());
            txtNitgenVerifyQualityChange(NitgenVerifyQuality.ToString());
            txtNitgenIdentifyQualityChange(NitgenIdentifyQuality.ToString());
        } // getSettings

        /// <summary>
        /// Reads the five extension settings and the enabled flag, then rebuilds the extension
        /// combo boxes and enables or disables the extension controls to match the flag.
        /// </summary>
        private void getExtensionSettings()
        {
            String PluginExtensionEnabledValue;

            PluginExtensionEnabledValue = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Enabled", false);
            PluginExtensionEnabled = Convert.ToBoolean(PluginExtensionEnabledValue);

            PluginExtensionName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Name", false);
            PluginExtensionLibrary = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Filename", false);
            PluginExtensionClassName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_ClassName", false);
            PluginExtensionMethodName = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Assembly_Class_MethodName", false);
            PluginExtensionCustomData = PluginHelpers.setOrGetSettingElseCreateWithDefaults("Plugin_Extension_Custom_Enroll_Data", false);

            populateExtensionValues();
            ExtensionControlsEnable(PluginExtensionEnabled);
        }

        /// <summary>
        /// Rebuilds the extension selectors from the fields. It always rescans the extension folder
        /// first, which clears ExtensionClassTypes and all three combo boxes. When enabled it
        /// reselects the stored library, loads that library's classes, finds the stored class and
        /// lists its methods. When disabled the combo boxes are left empty.
        /// </summary>
        private void populateExtensionValues()
        {
            // populate the controls
            GetExtensionLibraries();

            chkExtensionEnabledSet(PluginExtensionEnabled);
            txtPluginExtensionNameSet(PluginExtensionName);
            txtPluginExtensionCustomDataSet(PluginExtensionCustomData);

            if (PluginExtensionEnabled == true)
            {
                if (cbSelectExtension.Items.Count > 0)
                {
                    // select the item that matches the library name
                    int libraryIndex = cbSelectExtension.Items.IndexOf(PluginExtensionLibrary);
                    // IndexOf returns -1 when the stored library name is not among the listed
                    // files, for example after the DLL was removed.
                    cbPluginExtensionLibrarySelectIndex(libraryIndex);

                    // if there is a selected .Dll then get the available classes
                    GetExtensionLibraryClasses();

                    // The class step needs both a listed class and a loaded type array, because
                    // GetExtensionLibraryClasses can leave the combo box empty when the assembly
                    // fails to load.
                    if (cbExtensionClassNames.Items.Count > 0 && ExtensionClassTypes != null && ExtensionClassTypes.Length > 0)
                    {
                        // select the item that matches the class name
                        int classNameIndex = cbExtensionClassNames.Items.IndexOf(PluginExtensionClassName);
                        cbPluginExtensionClassNameSelectIndex(classNameIndex);

                        // Need to find the Type that matches the PluginExtensionClassName
                        Type selectedType = null;
                        // Type.Name has no namespace and the loop does not break, so when two
                        // classes share a name in different namespaces the last one in GetTypes
                        // order wins. Only the stored name is trimmed, not the type names.
                        foreach (Type classType in ExtensionClassTypes)
                        {
                            if (classType.Name.Equals(PluginExtensionClassName.Trim()))
                            {
                                selectedType = classType;
                            }
                        }

                        if (selectedType != null)
                        {
                            // A class type was found so get the associate methods
                            GetExtensionLibraryMethods(selectedType);

                            if (cbMethodName.Items.Count > 0)
                            {
                                // Overloads share a name, so IndexOf lands on the first of them in
                                // the sorted list.
                                int methodNameIndex = cbMethodName.Items.IndexOf(PluginExtensionMethodName);
                                cbPluginExtensionMethodNameSelectIndex(methodNameIndex);
                            }
                        }
                    }
                }
            }
            else
            {
                // Plugin Extension is not enabled so clear all Extension Comboboxes
                cbPluginExtensionLibraryItemsClear();
                cbPluginExtensionClassNameItemsClear();
                cbPluginExtensionMethodNameItemsClear();
            }
        }

        /// <summary>
        /// A null SelectedItem, such as after the list is cleared or text is typed that matches no
        /// item, empties the class and method lists. Otherwise the library name is stored and its
        /// classes are loaded.
        /// </summary>
        private void CbSelectExtension_TextChanged(object sender, EventArgs e)
        {
            if (cbSelectExtension.SelectedItem == null)
            {
                // Clear the ClassName and Method combobox
                cbPluginExtensionClassNameItemsClear();
                cbPluginExtensionMethodNameItemsClear();
            }
            else
            {
                PluginExtensionLibrary = cbSelectExtension.SelectedItem.ToString();

                // get associated classnames
                GetExtensionLibraryClasses();
            }
        }

        /// <summary>
        /// Matches the chosen class name against ExtensionClassTypes, which holds the types of the
        /// most recently loaded library, and lists the methods of the last match.
        /// </summary>
        private void CbExtensionClassNames_TextChanged(object sender, EventArgs e)
        {
            if (cbExtensionClassNames.SelectedItem == null)
            {
                // Clear the Method combobox
                cbPluginExtensionMethodNameItemsClear();
            }
            else
            {
                PluginExtensionClassName = cbExtensionClassNames.SelectedItem.ToString();

                // Need to find the Type that matches the PluginExtensionClassName
                Type selectedType = null;
                foreach (Type classType in ExtensionClassTypes)
                {
                    if (classType.Name.Equals(PluginExtensionClassName.Trim()))
                    {
                        selectedType = classType;
                    }
                }

                if (selectedType != null)
                {
                    // A class type was found so get the associate methods
                    GetExtensionLibraryMethods(selectedType);
                }
            }
        }
        /// <summary>
        /// With no selected item, PluginExtensionMethodName keeps its previous value.
        /// </summary>
        private void CbMethodName_TextChanged(object sender, EventArgs e)
        {
            if (cbMethodName.SelectedItem == null)
            {
            }
            else
            {
                PluginExtensionMethodName = cbMethodName.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// The ANSI (LPStr) marshaling and SetLastError let a caller read the Win32 error through
        /// Marshal.GetLastWin32Error after a failed load.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern IntPtr LoadLibrary(
        [MarshalAs(UnmanagedType.LPStr)]string lpFileName);

        /// <summary>
        /// This is the target given to both SetWorkingDBText delegates created in
        /// PortalPluginForm_Load. Its body is empty, so a callback through them does not change the
        /// form.
        /// </summary>
        private void SetDBGrpSelectedTxt(uint nDBGroup)
        {
        }

        public SetWorkingDBText m_DelegateSetWorkingDBText;
        /// <summary>
        /// Created in PortalPluginForm_Load, where a constructor failure is logged and this field
        /// may stay null.
        /// </summary>
        public VCOMBiometrics.VCOMBiometrics m_vcomBiometrics;
        public uint m_nSelectedSensorID;

        /// <summary>
        /// Order matters here. Settings are read first because the printer, reader, checkbox and
        /// camera selections below compare against them, and the timer starts last so its first
        /// tick sees a fully built form.
        /// </summary>
        private void PortalPluginForm_Load(object sender, EventArgs e)
        {
            getSettings();
            getExtensionSettings();

            // Minimizing and then restoring leaves the window in the Normal state before it is
            // moved, whatever state it started in.
            this.WindowState = FormWindowState.Minimized;
            this.WindowState = FormWindowState.Normal;
            Screen screen = Screen.FromPoint(DesktopLocation);

            // Docks the form to the bottom-right of the working area of the screen it is on. For
            // example, a working area ending at Right 1920 and Bottom 1040 with a 400 by 300 form
            // gives a location of (1520, 740).
            this.DesktopLocation = new System.Drawing.Point(
                (screen.WorkingArea.Right - this.Width),
                (screen.WorkingArea.Bottom - this.Height)
            );

            // allavan
            uint nNumOfSensors = 0;
            try
            {
                // load VCOMBiometrics
                using (Utils.DialogCloser dc = new Utils.DialogCloser())
                {
                    m_DelegateSetWorkingDBText = new SetWorkingDBText(SetDBGrpSelectedTxt);
                    // This sets up the Allavan library. If it fails, the error is logged and
                    // loading goes on, so the other devices are still checked.
                    m_vcomBiometrics = new VCOMBiometrics.VCOMBiometrics(new VCOMBiometrics.IDSetWorkingDBText(SetDBGrpSelectedTxt));

                    // The Allavan sensor combo box is only filled when the library reports itself
                    // initialised.
                    nNumOfSensors = m_vcomBiometrics.GetNumOfSensors();

                    if (m_vcomBiometrics.IsInitialized())
                    {
                        PopulateAllavanSensorComboBox(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the Allavan step is caught here, so a failure in it does not stop the
                // printer, reader and camera setup below.
                PluginHelpers.LogException(language.Translations.PluginManager, "Failed to init m_vcomBiometrics: " + ex.Message, EventLogEntryType.Error, 337, "PortalPluginForm_Load");
            }

            // check devices
            DevicesTryCatchChecks();

            // Populate the printer names into this collection
            foreach (string installedPrinter in PrinterSettings.InstalledPrinters)
            {
                cboPrinters.Items.Add(installedPrinter);
            }

            // select the printer name we stored in the settings.ini
            for (int a = 0; a < cboPrinters.Items.Count; a++)
            {
                // The comparison is exact and case-sensitive, so a stored name that differs only
                // in case selects nothing.
                if (cboPrinters.Items[a].ToString() == PrinterName)
                {
                    cboPrintersChange(cboPrinters.Items[a].ToString());
                }
            }

            // Populate the printer options
            foreach (Station station in Enum.GetValues(typeof(Station)))
            {
                Console.WriteLine(station);
                // Items are added as Station enum values, while the stored PrinterReaderStation is
                // passed as a string.
                cbPrinterReadStation.Items.Add(station);
            }

            cboPrinterReadStationChange(PrinterReaderStation);

            try
            {
                // GetInstalledEncoders selects the first reader. The loop below then replaces that
                // choice with the stored OmnikeyName when it is present.
                GetInstalledEncoders();

                // select the omnikey name we stored in the settings.ini
                for (int i = 0; i < cboEncoderNames.Items.Count; i++)
                {
                    if (cboEncoderNames.Items[i].ToString() == OmnikeyName)
                    {
                        cboEncoderNamesChange(cboEncoderNames.Items[i].ToString());
                    }
                }

            }
            catch
            {
                // no card encoders plugged in
            }

            // Enable or disable the checkbox if the user uses the MDE PC to enrol credentials
            if (printerMDECardRead == true)
            {
                // These checkboxes are only ever set to checked here, never cleared.
                cbUseMDEForPrintScan.Checked = true;
            }

            if (MonitorOtherApplications == true)
            {
                cbMonitorOtherApps.Checked = true;
            }

            if (ReverseMifare == true)
            {
                reversemifarebox.Checked = true;
            }

            // Drops any smart card wrapper left from enumeration so that the next timer pass
            // starts without one.
            if (scWrapper != null)
            {
                if (!scWrapper.IsDisposed)
                {
                    scWrapper.Dispose();
                }
                scWrapper = null;
            }

            /* Find all cameras and list as COMBO box selection */
            CaptureDevice = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            // cameraIndex runs alongside the items being added, so it is the index of the current
            // name. When names repeat, the last match with DefaultCamera stays selected.
            int cameraIndex = 0;
            foreach (FilterInfo Device in CaptureDevice)
            {
                cbWebcams.Items.Add(Device.Name);
                if (Device.Name == DefaultCamera)
                {
                    cbWebcams.SelectedIndex = cameraIndex;
                }
                cameraIndex = cameraIndex + 1;
            }

            // start the status check timer
            timer = new System.Timers.Timer();
            timer.Enabled = true;
            timer.Interval = PluginManagerStatusCheck;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        } // PortalPluginForm_Load

        /// <summary>
        /// Lists PC/SC readers only when the smart card service exists and selects index 0 when any
        /// reader is found. If there is no service or no reader, the combo box is left empty.
        /// </summary>
        private void GetInstalledEncoders()
        {
            cboEncoderItemsClear();

            if (HID.SmartCardHelpers.DoesSCServiceExist() == true)
            {
                List<String> Readers = HID.SmartCardHelpers.GetPCSCReaders(scWrapper);
                if (Readers != null && Readers.Count >= 1)
                {
                    for (int i = 0; i < Readers.Count; i++)
                    {
                        cboEncoderNamesAdd(Readers[i].ToString());
                    }

                    cboEncoderNamesSelectIndex(0);
                }
            }
        }

        /// <summary>
        /// Lists the DLL files in the extension folder by name and resets the class list, method
        /// list and type array that depend on them. Any error, such as a missing folder, is
        /// swallowed and leaves the list empty.
        /// </summary>
        private void GetExtensionLibraries()
        {
            // clear out the item lists
            this.ExtensionClassTypes = null;
            cbPluginExtensionLibraryItemsClear();
            cbPluginExtensionClassNameItemsClear();
            cbPluginExtensionMethodNameItemsClear();

            try
            {
                // Find all .dll files located in the Extension directory
                string[] fileNames = Directory.GetFiles(PluginHelpers.GetPortalPath(StringConstants.COMMAND_EXTENSION), "*.dll".ToLowerInvariant());
                if (fileNames.Length > 0)
                {
                    for (int fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
                    {
                        string fileName = fileNames[fileIndex];
                        // The name is listed without its extension, in whatever case it is
                        // written.
                        cbPluginExtensionLibraryAdd(Path.GetFileNameWithoutExtension(fileName));
                    }
                }
            }
            catch (Exception)
            {
                // eat it
            }
        }

        /// <summary>
        /// Loads the selected library by path and lists the simple name of each type it contains.
        /// On failure the class list stays empty and ExtensionClassTypes keeps whatever it held
        /// before, because only the method array is reset here.
        /// </summary>
        private void GetExtensionLibraryClasses()
        {
            // clear out the item lists
            this.ExtensionClassMethodInfos = null;
            cbPluginExtensionClassNameItemsClear();
            cbPluginExtensionMethodNameItemsClear();

            try
            {
                // combine the extension path, dll name and create full filename
                string fullpath = Path.Combine(PluginHelpers.GetPortalPath(StringConstants.COMMAND_EXTENSION), this.cbSelectExtension.Text + ".dll");

                // Load the assembly
                Assembly assembly = Assembly.LoadFile(fullpath);

                // Query the types in the assembly
                this.ExtensionClassTypes = assembly.GetTypes();

                // add each type class name to the Extension Class ComboBox
                if (ExtensionClassTypes.Length > 0)
                {
                    foreach (Type classType in ExtensionClassTypes)
                    {
                        cbPluginExtensionClassNameAdd(classType.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // The class list stays empty; the event log tells why.
                PluginHelpers.LogException(DateTime.Now.ToString(), "Extension library '" + this.cbSelectExtension.Text + "' could not be read: " + ex.Message, EventLogEntryType.Error, 727, "GetExtensionLibraryClasses");
            }
        }

        /// <summary>
        /// Type.GetMethods returns public methods only, including those inherited from Object such
        /// as ToString and GetType. These are sorted by name before listing, so for instance
        /// Validate, Enroll and ToString appear as Enroll, ToString, Validate.
        /// </summary>
        private void GetExtensionLibraryMethods(Type selectedType)
        {
            cbPluginExtensionMethodNameItemsClear();

            try
            {
                // get the methods from the selected Type (class)
                this.ExtensionClassMethodInfos = selectedType.GetMethods();

                // sort them by names
                Array.Sort(this.ExtensionClassMethodInfos, (MethodInfo methodInfo1, MethodInfo methodInfo2) =>
                {
                    // string.CompareTo is culture-sensitive, so the order follows the current
                    // culture rather than ordinal character codes.
                    return methodInfo1.Name.CompareTo(methodInfo2.Name);
                });

                // add each methodinfo name to the Extension Method ComboBox
                if (this.ExtensionClassMethodInfos.Length > 0)
                {
                    foreach (MethodInfo methodInfo in this.ExtensionClassMethodInfos)
                    {
                        cbPluginExtensionMethodNameAdd(methodInfo.Name.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // eat it
            }
        }

        /// <summary>
        /// The timer is stopped on entry so that a slow device check cannot overlap the next tick.
        /// It is restarted at the end, at the interval then held in PluginManagerStatusCheck, only
        /// if closing has not nulled it in the meantime.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            // check devices
            DevicesTryCatchChecks();

            try
            {
                GetInstalledEncoders();

                // select the omnikey name we stored in the settings.ini
                for (int i = 0; i < cboEncoderNames.Items.Count; i++)
                {
                    if (cboEncoderNames.Items[i].ToString() == OmnikeyName)
                    {
                        // As at load, a stored reader name overrides the default first-reader
                        // selection on every tick.
                        cboEncoderNamesChange(cboEncoderNames.Items[i].ToString());
                    }
                }

            }
            catch
            {
                // no card encoders plugged in
            }

            if (scWrapper != null)
            {
                if (!scWrapper.IsDisposed)
                {
                    scWrapper.Dispose();
                }
                scWrapper = null;
            }

            if (timer != null)
            {
                // Reading the field on each restart means a changed status interval takes effect
                // from the next cycle onward, with no new timer needed.
                timer.Interval = PluginManagerStatusCheck;
                timer.Start();
            }
        } // timer_Elapsed

        /// <summary>
        /// The string argument identifies which of the two save buttons triggered the save.
        /// </summary>
        private void SaveSettingsButton_Click(object sender, EventArgs e)
        {
            saveSettings("SaveSettingsButton");
        } // SaveSettingsButton_Click

        private void BtnSaveSettings_Click(object sender, EventArgs e)
        {
            saveSettings("BtnSaveSettings");
        }
    }
}
