using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form
    {
        void InitializeComponent()
        {
            this.PluginStatusTabControl = new System.Windows.Forms.TabControl();
            this.StatusTabPage = new System.Windows.Forms.TabPage();
            this.controlIDtatusLabel = new System.Windows.Forms.Label();
            this.ControlIDStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.AllavanStatusLabel = new System.Windows.Forms.Label();
            this.AllavanStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.lblCameraStatus = new System.Windows.Forms.Label();
            this.pbCameraStatus = new System.Windows.Forms.PictureBox();
            this.lblExtension = new System.Windows.Forms.Label();
            this.pbExtensionStatus = new System.Windows.Forms.PictureBox();
            this.lblMagstripeStatus = new System.Windows.Forms.Label();
            this.pbMagstripeStatus = new System.Windows.Forms.PictureBox();
            this.lblOmnikeyStatus = new System.Windows.Forms.Label();
            this.pbOmnikeyStatus = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.LegendGroupBox = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.LegendYellowPictureBox = new System.Windows.Forms.PictureBox();
            this.LegendRedPictureBox = new System.Windows.Forms.PictureBox();
            this.LegendGreenPictureBox = new System.Windows.Forms.PictureBox();
            this.LegendOrangePictureBox = new System.Windows.Forms.PictureBox();
            this.NitgenStatusLabel = new System.Windows.Forms.Label();
            this.pbPrinterStatus = new System.Windows.Forms.PictureBox();
            this.NitgenStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.SupremaStatusLabel = new System.Windows.Forms.Label();
            this.SupremaStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.SagemStatusLabel = new System.Windows.Forms.Label();
            this.SagemStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.MDELabel = new System.Windows.Forms.Label();
            this.TagreaderStatusPictureBox = new System.Windows.Forms.PictureBox();
            this.SettingsTabPage = new System.Windows.Forms.TabPage();
            this.cboAllavanDevices = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.cbWebcams = new System.Windows.Forms.ComboBox();
            this.txtPrintJobRetry = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbMonitorOtherApps = new System.Windows.Forms.CheckBox();
            this.label27 = new System.Windows.Forms.Label();
            this.cbUseMDEForPrintScan = new System.Windows.Forms.CheckBox();
            this.cbPrinterReadStation = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtNitgenIdentifyQuality = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtNitgenVerifyQuality = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtNitgenEnrollQuality = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbNitgenSecLevel = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cboEncoderNames = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cboPrinters = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.WarningTextBox = new System.Windows.Forms.TextBox();
            this.ServiceTimerCheckLabel = new System.Windows.Forms.Label();
            this.ServiceTimerCheckTextBox = new System.Windows.Forms.TextBox();
            this.StatusTimerCheckLabel = new System.Windows.Forms.Label();
            this.StatusTimerCheckTextBox = new System.Windows.Forms.TextBox();
            this.SaveSettingsButton = new System.Windows.Forms.Button();
            this.DiagnosticsTabPage = new System.Windows.Forms.TabPage();
            this.btnTestControlid = new System.Windows.Forms.Button();
            this.btnTestAllavan = new System.Windows.Forms.Button();
            this.btnTestATR = new System.Windows.Forms.Button();
            this.btnTakePhoto = new System.Windows.Forms.Button();
            this.btnMDETestImprox = new System.Windows.Forms.Button();
            this.btnTestMagstripe = new System.Windows.Forms.Button();
            this.btnTestSagemCFV170 = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.DevicesTextBox = new System.Windows.Forms.TextBox();
            this.TestNitgenButton = new System.Windows.Forms.Button();
            this.TestSupremaButton = new System.Windows.Forms.Button();
            this.TestSagemButton = new System.Windows.Forms.Button();
            this.TestMDEButton = new System.Windows.Forms.Button();
            this.CardTabPage = new System.Windows.Forms.TabPage();
            this.btnEjectCard = new System.Windows.Forms.Button();
            this.btnOmnikeyDebug = new System.Windows.Forms.Button();
            this.btnPrinterDebugOnly = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.txtCardScanResult = new System.Windows.Forms.TextBox();
            this.tabOmnikey = new System.Windows.Forms.TabPage();
            this.cbDataType = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtDataTagID = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtDataName = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtDataPin = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.btnClearDataFromCard = new System.Windows.Forms.Button();
            this.btnReadCardData = new System.Windows.Forms.Button();
            this.btnWriteToCard = new System.Windows.Forms.Button();
            this.btnTestOmnikey = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.txtOmnikeyMessages = new System.Windows.Forms.TextBox();
            this.tabExtension = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btnExtensionEnroll = new System.Windows.Forms.Button();
            this.btnExtensionValidate = new System.Windows.Forms.Button();
            this.txtExtensionResults = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.tabExtensionSettings = new System.Windows.Forms.TabPage();
            this.cbExtensionClassNames = new System.Windows.Forms.ComboBox();
            this.btnSaveSettings = new System.Windows.Forms.Button();
            this.label26 = new System.Windows.Forms.Label();
            this.txtExtensionData = new System.Windows.Forms.TextBox();
            this.cbMethodName = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.chkEnableExtension = new System.Windows.Forms.CheckBox();
            this.cbSelectExtension = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.txtExtensionName = new System.Windows.Forms.TextBox();
            this.btnTestMorphoWave = new System.Windows.Forms.Button();
            this.btnOmnikeyReset = new System.Windows.Forms.Button();
            this.reversemifarebox = new System.Windows.Forms.CheckBox();
            this.PluginStatusTabControl.SuspendLayout();
            this.StatusTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ControlIDStatusPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AllavanStatusPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCameraStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbExtensionStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbMagstripeStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOmnikeyStatus)).BeginInit();
            this.LegendGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LegendYellowPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendRedPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendGreenPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendOrangePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrinterStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NitgenStatusPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupremaStatusPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SagemStatusPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TagreaderStatusPictureBox)).BeginInit();
            this.SettingsTabPage.SuspendLayout();
            this.DiagnosticsTabPage.SuspendLayout();
            this.CardTabPage.SuspendLayout();
            this.tabOmnikey.SuspendLayout();
            this.tabExtension.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabExtensionSettings.SuspendLayout();
            this.SuspendLayout();

            this.PluginStatusTabControl.Controls.Add(this.StatusTabPage);
            this.PluginStatusTabControl.Controls.Add(this.SettingsTabPage);
            this.PluginStatusTabControl.Controls.Add(this.DiagnosticsTabPage);
            this.PluginStatusTabControl.Controls.Add(this.CardTabPage);
            this.PluginStatusTabControl.Controls.Add(this.tabOmnikey);
            this.PluginStatusTabControl.Controls.Add(this.tabExtension);

            this.PluginStatusTabControl.Location = new System.Drawing.Point(12, 12);
            this.PluginStatusTabControl.Name = "PluginStatusTabControl";
            this.PluginStatusTabControl.SelectedIndex = 0;
            this.PluginStatusTabControl.Size = new System.Drawing.Size(496, 325);
            this.PluginStatusTabControl.TabIndex = 0;
            // 
            // statusTabPage
            // 
            this.StatusTabPage.Controls.Add(this.controlIDtatusLabel);
            this.StatusTabPage.Controls.Add(this.ControlIDStatusPictureBox);
            this.StatusTabPage.Controls.Add(this.AllavanStatusLabel);
            this.StatusTabPage.Controls.Add(this.AllavanStatusPictureBox);
            this.StatusTabPage.Controls.Add(this.lblCameraStatus);
            this.StatusTabPage.Controls.Add(this.pbCameraStatus);
            this.StatusTabPage.Controls.Add(this.lblExtension);
            this.StatusTabPage.Controls.Add(this.pbExtensionStatus);
            this.StatusTabPage.Controls.Add(this.lblMagstripeStatus);
            this.StatusTabPage.Controls.Add(this.pbMagstripeStatus);
            this.StatusTabPage.Controls.Add(this.lblOmnikeyStatus);
            this.StatusTabPage.Controls.Add(this.pbOmnikeyStatus);
            this.StatusTabPage.Controls.Add(this.label7);
            this.StatusTabPage.Controls.Add(this.LegendGroupBox);
            this.StatusTabPage.Controls.Add(this.NitgenStatusLabel);
            this.StatusTabPage.Controls.Add(this.pbPrinterStatus);
            this.StatusTabPage.Controls.Add(this.NitgenStatusPictureBox);
            this.StatusTabPage.Controls.Add(this.SupremaStatusLabel);
            this.StatusTabPage.Controls.Add(this.SupremaStatusPictureBox);
            this.StatusTabPage.Controls.Add(this.SagemStatusLabel);
            this.StatusTabPage.Controls.Add(this.SagemStatusPictureBox);
            this.StatusTabPage.Controls.Add(this.MDELabel);
            this.StatusTabPage.Controls.Add(this.TagreaderStatusPictureBox);
            this.StatusTabPage.Location = new System.Drawing.Point(4, 22);
            this.StatusTabPage.Name = "StatusTabPage";
            this.StatusTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.StatusTabPage.Size = new System.Drawing.Size(488, 299);
            this.StatusTabPage.TabIndex = 0;
            this.StatusTabPage.Text = "Status";
            this.StatusTabPage.UseVisualStyleBackColor = true;
            // 
            // controlIDtatusLabel
            // 
            this.controlIDtatusLabel.AutoSize = true;
            this.controlIDtatusLabel.Location = new System.Drawing.Point(51, 143);
            this.controlIDtatusLabel.Name = "controlIDtatusLabel";
            this.controlIDtatusLabel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.controlIDtatusLabel.Size = new System.Drawing.Size(88, 13);
            this.controlIDtatusLabel.TabIndex = 22;
            this.controlIDtatusLabel.Text = "ControlID Device";
            // 
            // ControlIDStatusPictureBox
            // 
            this.ControlIDStatusPictureBox.ErrorImage = null;
            this.ControlIDStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.ControlIDStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.ControlIDStatusPictureBox.Location = new System.Drawing.Point(17, 136);
            this.ControlIDStatusPictureBox.Name = "ControlIDStatusPictureBox";
            this.ControlIDStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.ControlIDStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ControlIDStatusPictureBox.TabIndex = 21;
            this.ControlIDStatusPictureBox.TabStop = false;
            // 
            // AllavanStatusLabel
            // 
            this.AllavanStatusLabel.AutoSize = true;
            this.AllavanStatusLabel.Location = new System.Drawing.Point(251, 142);
            this.AllavanStatusLabel.Name = "AllavanStatusLabel";
            this.AllavanStatusLabel.Size = new System.Drawing.Size(88, 13);
            this.AllavanStatusLabel.TabIndex = 20;
            this.AllavanStatusLabel.Text = "Allavan Device";
            // 
            // AllavanStatusPictureBox
            // 
            this.AllavanStatusPictureBox.ErrorImage = null;
            this.AllavanStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.AllavanStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.AllavanStatusPictureBox.Location = new System.Drawing.Point(217, 136);
            this.AllavanStatusPictureBox.Name = "AllavanStatusPictureBox";
            this.AllavanStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.AllavanStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.AllavanStatusPictureBox.TabIndex = 19;
            this.AllavanStatusPictureBox.TabStop = false;
            // 
            // lblCameraStatus
            // 
            this.lblCameraStatus.AutoSize = true;
            this.lblCameraStatus.Location = new System.Drawing.Point(251, 110);
            this.lblCameraStatus.Name = "lblCameraStatus";
            this.lblCameraStatus.Size = new System.Drawing.Size(43, 13);
            this.lblCameraStatus.TabIndex = 18;
            this.lblCameraStatus.Text = "Camera";
            // 
            // pbCameraStatus
            // 
            this.pbCameraStatus.ErrorImage = null;
            this.pbCameraStatus.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbCameraStatus.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbCameraStatus.Location = new System.Drawing.Point(217, 104);
            this.pbCameraStatus.Name = "pbCameraStatus";
            this.pbCameraStatus.Size = new System.Drawing.Size(27, 24);
            this.pbCameraStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbCameraStatus.TabIndex = 17;
            this.pbCameraStatus.TabStop = false;
            // 
            // lblExtension
            // 
            this.lblExtension.AutoSize = true;
            this.lblExtension.Location = new System.Drawing.Point(51, 172);
            this.lblExtension.Name = "lblExtension";
            this.lblExtension.Size = new System.Drawing.Size(53, 13);
            this.lblExtension.TabIndex = 16;
            this.lblExtension.Text = "Extension";
            // 
            // pbExtensionStatus
            // 
            this.pbExtensionStatus.ErrorImage = null;
            this.pbExtensionStatus.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbExtensionStatus.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbExtensionStatus.Location = new System.Drawing.Point(17, 166);
            this.pbExtensionStatus.Name = "pbExtensionStatus";
            this.pbExtensionStatus.Size = new System.Drawing.Size(27, 24);
            this.pbExtensionStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbExtensionStatus.TabIndex = 15;
            this.pbExtensionStatus.TabStop = false;
            // 
            // lblMagstripeStatus
            // 
            this.lblMagstripeStatus.AutoSize = true;
            this.lblMagstripeStatus.Location = new System.Drawing.Point(51, 110);
            this.lblMagstripeStatus.Name = "lblMagstripeStatus";
            this.lblMagstripeStatus.Size = new System.Drawing.Size(104, 13);
            this.lblMagstripeStatus.TabIndex = 14;
            this.lblMagstripeStatus.Text = "Magstripe (MSR206)";
            // 
            // pbMagstripeStatus
            // 
            this.pbMagstripeStatus.ErrorImage = null;
            this.pbMagstripeStatus.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbMagstripeStatus.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbMagstripeStatus.Location = new System.Drawing.Point(17, 104);
            this.pbMagstripeStatus.Name = "pbMagstripeStatus";
            this.pbMagstripeStatus.Size = new System.Drawing.Size(27, 24);
            this.pbMagstripeStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbMagstripeStatus.TabIndex = 13;
            this.pbMagstripeStatus.TabStop = false;
            // 
            // lblOmnikeyStatus
            // 
            this.lblOmnikeyStatus.AutoSize = true;
            this.lblOmnikeyStatus.Location = new System.Drawing.Point(251, 78);
            this.lblOmnikeyStatus.Name = "lblOmnikeyStatus";
            this.lblOmnikeyStatus.Size = new System.Drawing.Size(81, 13);
            this.lblOmnikeyStatus.TabIndex = 12;
            this.lblOmnikeyStatus.Text = "Omnikey Status";
            // 
            // pbOmnikeyStatus
            // 
            this.pbOmnikeyStatus.ErrorImage = null;
            this.pbOmnikeyStatus.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbOmnikeyStatus.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbOmnikeyStatus.Location = new System.Drawing.Point(217, 72);
            this.pbOmnikeyStatus.Name = "pbOmnikeyStatus";
            this.pbOmnikeyStatus.Size = new System.Drawing.Size(27, 24);
            this.pbOmnikeyStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbOmnikeyStatus.TabIndex = 11;
            this.pbOmnikeyStatus.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(51, 78);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(70, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Printer Status";
            // 
            // LegendGroupBox
            // 
            this.LegendGroupBox.Controls.Add(this.label4);
            this.LegendGroupBox.Controls.Add(this.label3);
            this.LegendGroupBox.Controls.Add(this.label2);
            this.LegendGroupBox.Controls.Add(this.label1);
            this.LegendGroupBox.Controls.Add(this.LegendYellowPictureBox);
            this.LegendGroupBox.Controls.Add(this.LegendRedPictureBox);
            this.LegendGroupBox.Controls.Add(this.LegendGreenPictureBox);
            this.LegendGroupBox.Controls.Add(this.LegendOrangePictureBox);
            this.LegendGroupBox.Location = new System.Drawing.Point(6, 196);
            this.LegendGroupBox.Name = "LegendGroupBox";
            this.LegendGroupBox.Size = new System.Drawing.Size(466, 87);
            this.LegendGroupBox.TabIndex = 8;
            this.LegendGroupBox.TabStop = false;
            this.LegendGroupBox.Text = "Status Legend";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(244, 59);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "= Status Unknown";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(44, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "= Plugin not installed";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(44, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(131, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "= Installed and Connected";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(244, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "= Only Installed";
            // 
            // LegendYellowPictureBox
            // 
            this.LegendYellowPictureBox.ErrorImage = null;
            this.LegendYellowPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.LegendYellowPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.LegendYellowPictureBox.Location = new System.Drawing.Point(211, 53);
            this.LegendYellowPictureBox.Name = "LegendYellowPictureBox";
            this.LegendYellowPictureBox.Size = new System.Drawing.Size(27, 24);
            this.LegendYellowPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LegendYellowPictureBox.TabIndex = 4;
            this.LegendYellowPictureBox.TabStop = false;
            // 
            // LegendRedPictureBox
            // 
            this.LegendRedPictureBox.ErrorImage = null;
            this.LegendRedPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_RED_A_16;
            this.LegendRedPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.LegendRedPictureBox.Location = new System.Drawing.Point(11, 53);
            this.LegendRedPictureBox.Name = "LegendRedPictureBox";
            this.LegendRedPictureBox.Size = new System.Drawing.Size(27, 24);
            this.LegendRedPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LegendRedPictureBox.TabIndex = 3;
            this.LegendRedPictureBox.TabStop = false;
            // 
            // LegendGreenPictureBox
            // 
            this.LegendGreenPictureBox.ErrorImage = null;
            this.LegendGreenPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LegendGreenPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.LegendGreenPictureBox.Location = new System.Drawing.Point(11, 19);
            this.LegendGreenPictureBox.Name = "LegendGreenPictureBox";
            this.LegendGreenPictureBox.Size = new System.Drawing.Size(27, 24);
            this.LegendGreenPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LegendGreenPictureBox.TabIndex = 2;
            this.LegendGreenPictureBox.TabStop = false;
            // 
            // LegendOrangePictureBox
            // 
            this.LegendOrangePictureBox.ErrorImage = null;
            this.LegendOrangePictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_BLUE_A_16;
            this.LegendOrangePictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.LegendOrangePictureBox.Location = new System.Drawing.Point(211, 19);
            this.LegendOrangePictureBox.Name = "LegendOrangePictureBox";
            this.LegendOrangePictureBox.Size = new System.Drawing.Size(27, 24);
            this.LegendOrangePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LegendOrangePictureBox.TabIndex = 1;
            this.LegendOrangePictureBox.TabStop = false;
            // 
            // NitgenStatusLabel
            // 
            this.NitgenStatusLabel.AutoSize = true;
            this.NitgenStatusLabel.Location = new System.Drawing.Point(251, 45);
            this.NitgenStatusLabel.Name = "NitgenStatusLabel";
            this.NitgenStatusLabel.Size = new System.Drawing.Size(75, 13);
            this.NitgenStatusLabel.TabIndex = 7;
            this.NitgenStatusLabel.Text = "Nitgen Device";
            // 
            // pbPrinterStatus
            // 
            this.pbPrinterStatus.ErrorImage = null;
            this.pbPrinterStatus.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbPrinterStatus.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.pbPrinterStatus.Location = new System.Drawing.Point(17, 72);
            this.pbPrinterStatus.Name = "pbPrinterStatus";
            this.pbPrinterStatus.Size = new System.Drawing.Size(27, 24);
            this.pbPrinterStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbPrinterStatus.TabIndex = 9;
            this.pbPrinterStatus.TabStop = false;
            // 
            // NitgenStatusPictureBox
            // 
            this.NitgenStatusPictureBox.ErrorImage = null;
            this.NitgenStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.NitgenStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.NitgenStatusPictureBox.Location = new System.Drawing.Point(217, 39);
            this.NitgenStatusPictureBox.Name = "NitgenStatusPictureBox";
            this.NitgenStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.NitgenStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.NitgenStatusPictureBox.TabIndex = 6;
            this.NitgenStatusPictureBox.TabStop = false;
            // 
            // SupremaStatusLabel
            // 
            this.SupremaStatusLabel.AutoSize = true;
            this.SupremaStatusLabel.Location = new System.Drawing.Point(251, 14);
            this.SupremaStatusLabel.Name = "SupremaStatusLabel";
            this.SupremaStatusLabel.Size = new System.Drawing.Size(86, 13);
            this.SupremaStatusLabel.TabIndex = 5;
            this.SupremaStatusLabel.Text = "Suprema Device";
            // 
            // SupremaStatusPictureBox
            // 
            this.SupremaStatusPictureBox.ErrorImage = null;
            this.SupremaStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.SupremaStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.SupremaStatusPictureBox.Location = new System.Drawing.Point(217, 8);
            this.SupremaStatusPictureBox.Name = "SupremaStatusPictureBox";
            this.SupremaStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.SupremaStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.SupremaStatusPictureBox.TabIndex = 4;
            this.SupremaStatusPictureBox.TabStop = false;
            // 
            // SagemStatusLabel
            // 
            this.SagemStatusLabel.AutoSize = true;
            this.SagemStatusLabel.Location = new System.Drawing.Point(51, 46);
            this.SagemStatusLabel.Name = "SagemStatusLabel";
            this.SagemStatusLabel.Size = new System.Drawing.Size(75, 13);
            this.SagemStatusLabel.TabIndex = 3;
            this.SagemStatusLabel.Text = "Idemia Device";
            // 
            // SagemStatusPictureBox
            // 
            this.SagemStatusPictureBox.ErrorImage = null;
            this.SagemStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.SagemStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.SagemStatusPictureBox.Location = new System.Drawing.Point(17, 40);
            this.SagemStatusPictureBox.Name = "SagemStatusPictureBox";
            this.SagemStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.SagemStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.SagemStatusPictureBox.TabIndex = 2;
            this.SagemStatusPictureBox.TabStop = false;
            // 
            // MDELabel
            // 
            this.MDELabel.AutoSize = true;
            this.MDELabel.Location = new System.Drawing.Point(51, 14);
            this.MDELabel.Name = "MDELabel";
            this.MDELabel.Size = new System.Drawing.Size(31, 13);
            this.MDELabel.TabIndex = 1;
            this.MDELabel.Text = "MDE";
            // 
            // TagreaderStatusPictureBox
            // 
            this.TagreaderStatusPictureBox.ErrorImage = null;
            this.TagreaderStatusPictureBox.Image = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.TagreaderStatusPictureBox.InitialImage = global::PortalPluginsManager.Properties.Resources.Status_LED;
            this.TagreaderStatusPictureBox.Location = new System.Drawing.Point(17, 8);
            this.TagreaderStatusPictureBox.Name = "TagreaderStatusPictureBox";
            this.TagreaderStatusPictureBox.Size = new System.Drawing.Size(27, 24);
            this.TagreaderStatusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.TagreaderStatusPictureBox.TabIndex = 0;
            this.TagreaderStatusPictureBox.TabStop = false;
            // 
            // settingsTabPage
            // 
            this.SettingsTabPage.Controls.Add(this.reversemifarebox);
            this.SettingsTabPage.Controls.Add(this.cboAllavanDevices);
            this.SettingsTabPage.Controls.Add(this.label28);
            this.SettingsTabPage.Controls.Add(this.cbWebcams);
            this.SettingsTabPage.Controls.Add(this.txtPrintJobRetry);
            this.SettingsTabPage.Controls.Add(this.label8);
            this.SettingsTabPage.Controls.Add(this.cbMonitorOtherApps);
            this.SettingsTabPage.Controls.Add(this.label27);
            this.SettingsTabPage.Controls.Add(this.cbUseMDEForPrintScan);
            this.SettingsTabPage.Controls.Add(this.cbPrinterReadStation);
            this.SettingsTabPage.Controls.Add(this.label20);
            this.SettingsTabPage.Controls.Add(this.txtNitgenIdentifyQuality);
            this.SettingsTabPage.Controls.Add(this.label15);
            this.SettingsTabPage.Controls.Add(this.txtNitgenVerifyQuality);
            this.SettingsTabPage.Controls.Add(this.label14);
            this.SettingsTabPage.Controls.Add(this.txtNitgenEnrollQuality);
            this.SettingsTabPage.Controls.Add(this.label13);
            this.SettingsTabPage.Controls.Add(this.cbNitgenSecLevel);
            this.SettingsTabPage.Controls.Add(this.label12);
            this.SettingsTabPage.Controls.Add(this.cboEncoderNames);
            this.SettingsTabPage.Controls.Add(this.label10);
            this.SettingsTabPage.Controls.Add(this.cboPrinters);
            this.SettingsTabPage.Controls.Add(this.label9);
            this.SettingsTabPage.Controls.Add(this.WarningTextBox);
            this.SettingsTabPage.Controls.Add(this.ServiceTimerCheckLabel);
            this.SettingsTabPage.Controls.Add(this.ServiceTimerCheckTextBox);
            this.SettingsTabPage.Controls.Add(this.StatusTimerCheckLabel);
            this.SettingsTabPage.Controls.Add(this.StatusTimerCheckTextBox);
            this.SettingsTabPage.Controls.Add(this.SaveSettingsButton);
            this.SettingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.SettingsTabPage.Name = "SettingsTabPage";
            this.SettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.SettingsTabPage.Size = new System.Drawing.Size(488, 299);
            this.SettingsTabPage.TabIndex = 2;
            this.SettingsTabPage.Text = "Settings";
            this.SettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // cboAllavanDevices
            // 
            this.cboAllavanDevices.FormattingEnabled = true;
            this.cboAllavanDevices.Location = new System.Drawing.Point(123, 163);
            this.cboAllavanDevices.Name = "cboAllavanDevices";
            this.cboAllavanDevices.Size = new System.Drawing.Size(150, 21);
            this.cboAllavanDevices.TabIndex = 44;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(63, 166);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(54, 13);
            this.label28.TabIndex = 43;
            this.label28.Text = "Allavan:";
            // 
            // cbWebcams
            // 
            this.cbWebcams.FormattingEnabled = true;
            this.cbWebcams.Location = new System.Drawing.Point(286, 66);
            this.cbWebcams.Name = "cbWebcams";
            this.cbWebcams.Size = new System.Drawing.Size(186, 21);
            this.cbWebcams.TabIndex = 42;
            // 
            // txtPrintJobRetry
            // 
            this.txtPrintJobRetry.Location = new System.Drawing.Point(286, 114);
            this.txtPrintJobRetry.Name = "txtPrintJobRetry";
            this.txtPrintJobRetry.Size = new System.Drawing.Size(186, 20);
            this.txtPrintJobRetry.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(283, 97);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(113, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Print Job Retry (msec):";
            // 
            // cbMonitorOtherApps
            // 
            this.cbMonitorOtherApps.AutoSize = true;
            this.cbMonitorOtherApps.Location = new System.Drawing.Point(303, 192);
            this.cbMonitorOtherApps.Name = "cbMonitorOtherApps";
            this.cbMonitorOtherApps.Size = new System.Drawing.Size(150, 17);
            this.cbMonitorOtherApps.TabIndex = 40;
            this.cbMonitorOtherApps.Text = "Monitor Other Applications";
            this.cbMonitorOtherApps.UseVisualStyleBackColor = true;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(283, 47);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(83, 13);
            this.label27.TabIndex = 41;
            this.label27.Text = "Default Camera:";
            // 
            // cbUseMDEForPrintScan
            // 
            this.cbUseMDEForPrintScan.AutoSize = true;
            this.cbUseMDEForPrintScan.Location = new System.Drawing.Point(123, 192);
            this.cbUseMDEForPrintScan.Name = "cbUseMDEForPrintScan";
            this.cbUseMDEForPrintScan.Size = new System.Drawing.Size(174, 17);
            this.cbUseMDEForPrintScan.TabIndex = 39;
            this.cbUseMDEForPrintScan.Text = "Use MDE for Printer Card Read";
            this.cbUseMDEForPrintScan.UseVisualStyleBackColor = true;
            // 
            // cbPrinterReadStation
            // 
            this.cbPrinterReadStation.FormattingEnabled = true;
            this.cbPrinterReadStation.Location = new System.Drawing.Point(123, 113);
            this.cbPrinterReadStation.Name = "cbPrinterReadStation";
            this.cbPrinterReadStation.Size = new System.Drawing.Size(150, 21);
            this.cbPrinterReadStation.TabIndex = 38;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(12, 116);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(105, 13);
            this.label20.TabIndex = 37;
            this.label20.Text = "Printer Read Station:";
            // 
            // txtNitgenIdentifyQuality
            // 
            this.txtNitgenIdentifyQuality.Location = new System.Drawing.Point(123, 239);
            this.txtNitgenIdentifyQuality.Name = "txtNitgenIdentifyQuality";
            this.txtNitgenIdentifyQuality.Size = new System.Drawing.Size(46, 20);
            this.txtNitgenIdentifyQuality.TabIndex = 36;
            this.txtNitgenIdentifyQuality.Text = "50";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(4, 242);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(113, 13);
            this.label15.TabIndex = 35;
            this.label15.Text = "Nitgen Identify Quality:";
            // 
            // txtNitgenVerifyQuality
            // 
            this.txtNitgenVerifyQuality.Location = new System.Drawing.Point(286, 239);
            this.txtNitgenVerifyQuality.Name = "txtNitgenVerifyQuality";
            this.txtNitgenVerifyQuality.Size = new System.Drawing.Size(72, 20);
            this.txtNitgenVerifyQuality.TabIndex = 34;
            this.txtNitgenVerifyQuality.Text = "30";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(175, 242);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(105, 13);
            this.label14.TabIndex = 33;
            this.label14.Text = "Nitgen Verify Quality:";
            // 
            // txtNitgenEnrollQuality
            // 
            this.txtNitgenEnrollQuality.Location = new System.Drawing.Point(286, 216);
            this.txtNitgenEnrollQuality.Name = "txtNitgenEnrollQuality";
            this.txtNitgenEnrollQuality.Size = new System.Drawing.Size(72, 20);
            this.txtNitgenEnrollQuality.TabIndex = 32;
            this.txtNitgenEnrollQuality.Text = "50";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(175, 218);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(105, 13);
            this.label13.TabIndex = 31;
            this.label13.Text = "Nitgen Enroll Quality:";
            // 
            // cbNitgenSecLevel
            // 
            this.cbNitgenSecLevel.FormattingEnabled = true;
            this.cbNitgenSecLevel.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbNitgenSecLevel.Location = new System.Drawing.Point(123, 215);
            this.cbNitgenSecLevel.Name = "cbNitgenSecLevel";
            this.cbNitgenSecLevel.Size = new System.Drawing.Size(46, 21);
            this.cbNitgenSecLevel.TabIndex = 30;
            this.cbNitgenSecLevel.Text = "5";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 218);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(111, 13);
            this.label12.TabIndex = 29;
            this.label12.Text = "Nitgen Security Level:";
            // 
            // cboEncoderNames
            // 
            this.cboEncoderNames.FormattingEnabled = true;
            this.cboEncoderNames.Location = new System.Drawing.Point(123, 136);
            this.cboEncoderNames.Name = "cboEncoderNames";
            this.cboEncoderNames.Size = new System.Drawing.Size(150, 21);
            this.cboEncoderNames.TabIndex = 27;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(23, 139);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(94, 13);
            this.label10.TabIndex = 26;
            this.label10.Text = "Omnikey Encoder:";
            // 
            // cboPrinters
            // 
            this.cboPrinters.FormattingEnabled = true;
            this.cboPrinters.Location = new System.Drawing.Point(123, 89);
            this.cboPrinters.Name = "cboPrinters";
            this.cboPrinters.Size = new System.Drawing.Size(150, 21);
            this.cboPrinters.TabIndex = 13;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(32, 92);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(85, 13);
            this.label9.TabIndex = 10;
            this.label9.Text = "Selected Printer:";
            // 
            // WarningTextBox
            // 
            this.WarningTextBox.Location = new System.Drawing.Point(3, 4);
            this.WarningTextBox.Multiline = true;
            this.WarningTextBox.Name = "WarningTextBox";
            this.WarningTextBox.ReadOnly = true;
            this.WarningTextBox.Size = new System.Drawing.Size(469, 36);
            this.WarningTextBox.TabIndex = 8;
            this.WarningTextBox.Text = "Warning: Settings to be configured by your installer only. Changing these setting" +
    "s may cause your plugins to stop working. Some settings may not take affect unti" +
    "l after application restart.";
            // 
            // ServiceTimerCheckLabel
            // 
            this.ServiceTimerCheckLabel.AutoSize = true;
            this.ServiceTimerCheckLabel.Location = new System.Drawing.Point(3, 70);
            this.ServiceTimerCheckLabel.Name = "ServiceTimerCheckLabel";
            this.ServiceTimerCheckLabel.Size = new System.Drawing.Size(114, 13);
            this.ServiceTimerCheckLabel.TabIndex = 6;
            this.ServiceTimerCheckLabel.Text = "Service Check (msec):";
            // 
            // ServiceTimerCheckTextBox
            // 
            this.ServiceTimerCheckTextBox.Location = new System.Drawing.Point(123, 67);
            this.ServiceTimerCheckTextBox.Name = "ServiceTimerCheckTextBox";
            this.ServiceTimerCheckTextBox.Size = new System.Drawing.Size(150, 20);
            this.ServiceTimerCheckTextBox.TabIndex = 5;
            // 
            // StatusTimerCheckLabel
            // 
            this.StatusTimerCheckLabel.AutoSize = true;
            this.StatusTimerCheckLabel.Location = new System.Drawing.Point(9, 47);
            this.StatusTimerCheckLabel.Name = "StatusTimerCheckLabel";
            this.StatusTimerCheckLabel.Size = new System.Drawing.Size(108, 13);
            this.StatusTimerCheckLabel.TabIndex = 4;
            this.StatusTimerCheckLabel.Text = "Status Check (msec):";
            // 
            // StatusTimerCheckTextBox
            // 
            this.StatusTimerCheckTextBox.Location = new System.Drawing.Point(123, 44);
            this.StatusTimerCheckTextBox.Name = "StatusTimerCheckTextBox";
            this.StatusTimerCheckTextBox.Size = new System.Drawing.Size(150, 20);
            this.StatusTimerCheckTextBox.TabIndex = 3;
            // 
            // SaveSettingsButton
            // 
            this.SaveSettingsButton.Location = new System.Drawing.Point(367, 237);
            this.SaveSettingsButton.Name = "SaveSettingsButton";
            this.SaveSettingsButton.Size = new System.Drawing.Size(105, 23);
            this.SaveSettingsButton.TabIndex = 0;
            this.SaveSettingsButton.Text = "Save Settings";
            this.SaveSettingsButton.UseVisualStyleBackColor = true;
            this.SaveSettingsButton.Click += new System.EventHandler(this.SaveSettingsButton_Click);
            // 
            // DiagnosticsTabPage
            // 
            this.DiagnosticsTabPage.Controls.Add(this.btnTestControlid);
            this.DiagnosticsTabPage.Controls.Add(this.btnTestAllavan);
            this.DiagnosticsTabPage.Controls.Add(this.btnTestATR);
            this.DiagnosticsTabPage.Controls.Add(this.btnTakePhoto);
            this.DiagnosticsTabPage.Controls.Add(this.btnMDETestImprox);
            this.DiagnosticsTabPage.Controls.Add(this.btnTestMagstripe);
            this.DiagnosticsTabPage.Controls.Add(this.btnTestSagemCFV170);
            this.DiagnosticsTabPage.Controls.Add(this.label5);
            this.DiagnosticsTabPage.Controls.Add(this.DevicesTextBox);
            this.DiagnosticsTabPage.Controls.Add(this.TestNitgenButton);
            this.DiagnosticsTabPage.Controls.Add(this.TestSupremaButton);
            this.DiagnosticsTabPage.Controls.Add(this.TestSagemButton);
            this.DiagnosticsTabPage.Controls.Add(this.TestMDEButton);
            this.DiagnosticsTabPage.Location = new System.Drawing.Point(4, 22);
            this.DiagnosticsTabPage.Name = "DiagnosticsTabPage";
            this.DiagnosticsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.DiagnosticsTabPage.Size = new System.Drawing.Size(488, 299);
            this.DiagnosticsTabPage.TabIndex = 1;
            this.DiagnosticsTabPage.Text = "Diagnostics";
            this.DiagnosticsTabPage.UseVisualStyleBackColor = true;
            // 
            // btnTestControlid
            // 
            this.btnTestControlid.Location = new System.Drawing.Point(5, 148);
            this.btnTestControlid.Name = "btnTestControlid";
            this.btnTestControlid.Size = new System.Drawing.Size(231, 23);
            this.btnTestControlid.TabIndex = 18;
            this.btnTestControlid.Text = "Test ControlID";
            this.btnTestControlid.UseVisualStyleBackColor = true;
            this.btnTestControlid.Click += new System.EventHandler(this.btnTestControlID_Click);
            // 
            // btnTestAllavan
            // 
            this.btnTestAllavan.Location = new System.Drawing.Point(6, 119);
            this.btnTestAllavan.Name = "btnTestAllavan";
            this.btnTestAllavan.Size = new System.Drawing.Size(231, 23);
            this.btnTestAllavan.TabIndex = 17;
            this.btnTestAllavan.Text = "Test Allavan";
            this.btnTestAllavan.UseVisualStyleBackColor = true;
            this.btnTestAllavan.Click += new System.EventHandler(this.btnTestAllavan_Click);
            // 
            // btnTestATR
            // 
            this.btnTestATR.Location = new System.Drawing.Point(242, 119);
            this.btnTestATR.Name = "btnTestATR";
            this.btnTestATR.Size = new System.Drawing.Size(230, 23);
            this.btnTestATR.TabIndex = 16;
            this.btnTestATR.Text = "Test ATR";
            this.btnTestATR.UseVisualStyleBackColor = true;
            this.btnTestATR.Click += new System.EventHandler(this.btnTestATR_Click);
            // 
            // btnTakePhoto
            // 
            this.btnTakePhoto.Enabled = false;
            this.btnTakePhoto.Location = new System.Drawing.Point(242, 90);
            this.btnTakePhoto.Name = "btnTakePhoto";
            this.btnTakePhoto.Size = new System.Drawing.Size(230, 23);
            this.btnTakePhoto.TabIndex = 15;
            this.btnTakePhoto.Text = "Test Image Capture";
            this.btnTakePhoto.UseVisualStyleBackColor = true;
            this.btnTakePhoto.Click += new System.EventHandler(this.BtnTakePhoto_Click);
            // 
            // btnMDETestImprox
            // 
            this.btnMDETestImprox.Location = new System.Drawing.Point(241, 3);
            this.btnMDETestImprox.Name = "btnMDETestImprox";
            this.btnMDETestImprox.Size = new System.Drawing.Size(231, 23);
            this.btnMDETestImprox.TabIndex = 7;
            this.btnMDETestImprox.Text = "Test MDE Improx";
            this.btnMDETestImprox.UseVisualStyleBackColor = true;
            this.btnMDETestImprox.Click += new System.EventHandler(this.btnMDETestImprox_Click);
            // 
            // btnTestMagstripe
            // 
            this.btnTestMagstripe.Location = new System.Drawing.Point(5, 90);
            this.btnTestMagstripe.Name = "btnTestMagstripe";
            this.btnTestMagstripe.Size = new System.Drawing.Size(231, 23);
            this.btnTestMagstripe.TabIndex = 6;
            this.btnTestMagstripe.Text = "Magstripe Read/Write";
            this.btnTestMagstripe.UseVisualStyleBackColor = true;
            this.btnTestMagstripe.Click += new System.EventHandler(this.btnTestMagstripe_Click);
            // 
            // btnTestSagemCFV170
            // 
            this.btnTestSagemCFV170.Location = new System.Drawing.Point(241, 32);
            this.btnTestSagemCFV170.Name = "btnTestSagemCFV170";
            this.btnTestSagemCFV170.Size = new System.Drawing.Size(231, 23);
            this.btnTestSagemCFV170.TabIndex = 5;
            this.btnTestSagemCFV170.Text = "Test Sagem MSO300 170 Bytes Compressed";
            this.btnTestSagemCFV170.UseVisualStyleBackColor = true;
            this.btnTestSagemCFV170.Click += new System.EventHandler(this.btnTestSagemCFV170_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 179);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Test Result:";
            // 
            // DevicesTextBox
            // 
            this.DevicesTextBox.Location = new System.Drawing.Point(6, 205);
            this.DevicesTextBox.Multiline = true;
            this.DevicesTextBox.Name = "DevicesTextBox";
            this.DevicesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.DevicesTextBox.Size = new System.Drawing.Size(467, 88);
            this.DevicesTextBox.TabIndex = 1;
            // 
            // TestNitgenButton
            // 
            this.TestNitgenButton.Location = new System.Drawing.Point(241, 61);
            this.TestNitgenButton.Name = "TestNitgenButton";
            this.TestNitgenButton.Size = new System.Drawing.Size(231, 23);
            this.TestNitgenButton.TabIndex = 3;
            this.TestNitgenButton.Text = "Test Nitgen";
            this.TestNitgenButton.UseVisualStyleBackColor = true;
            this.TestNitgenButton.Click += new System.EventHandler(this.TestNitgenButton_Click);
            // 
            // TestSupremaButton
            // 
            this.TestSupremaButton.Location = new System.Drawing.Point(5, 61);
            this.TestSupremaButton.Name = "TestSupremaButton";
            this.TestSupremaButton.Size = new System.Drawing.Size(231, 23);
            this.TestSupremaButton.TabIndex = 2;
            this.TestSupremaButton.Text = "Test Suprema";
            this.TestSupremaButton.UseVisualStyleBackColor = true;
            this.TestSupremaButton.Click += new System.EventHandler(this.TestSupremaButton_Click);
            // 
            // TestSagemButton
            // 
            this.TestSagemButton.Location = new System.Drawing.Point(5, 32);
            this.TestSagemButton.Name = "TestSagemButton";
            this.TestSagemButton.Size = new System.Drawing.Size(231, 23);
            this.TestSagemButton.TabIndex = 1;
            this.TestSagemButton.Text = "Test Idemia MSO";
            this.TestSagemButton.UseVisualStyleBackColor = true;
            this.TestSagemButton.Click += new System.EventHandler(this.TestSagemButton_Click);
            // 
            // TestMDEButton
            // 
            this.TestMDEButton.Location = new System.Drawing.Point(5, 3);
            this.TestMDEButton.Name = "TestMDEButton";
            this.TestMDEButton.Size = new System.Drawing.Size(231, 23);
            this.TestMDEButton.TabIndex = 0;
            this.TestMDEButton.Text = "Test Tag Reader";
            this.TestMDEButton.UseVisualStyleBackColor = true;
            this.TestMDEButton.Click += new System.EventHandler(this.TestMDEButton_Click);
            // 
            // cardTabPage
            // 
            this.CardTabPage.Controls.Add(this.btnEjectCard);
            this.CardTabPage.Controls.Add(this.btnOmnikeyDebug);
            this.CardTabPage.Controls.Add(this.btnPrinterDebugOnly);
            this.CardTabPage.Controls.Add(this.label6);
            this.CardTabPage.Controls.Add(this.txtCardScanResult);
            this.CardTabPage.Location = new System.Drawing.Point(4, 22);
            this.CardTabPage.Name = "CardTabPage";
            this.CardTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.CardTabPage.Size = new System.Drawing.Size(488, 299);
            this.CardTabPage.TabIndex = 3;
            this.CardTabPage.Text = "Printer Diagnostic";
            this.CardTabPage.UseVisualStyleBackColor = true;
            // 
            // btnEjectCard
            // 
            this.btnEjectCard.Location = new System.Drawing.Point(240, 35);
            this.btnEjectCard.Name = "btnEjectCard";
            this.btnEjectCard.Size = new System.Drawing.Size(232, 23);
            this.btnEjectCard.TabIndex = 10;
            this.btnEjectCard.Text = "Force Card Eject";
            this.btnEjectCard.UseVisualStyleBackColor = true;
            this.btnEjectCard.Click += new System.EventHandler(this.btnEjectCard_Click);
            // 
            // btnOmnikeyDebug
            // 
            this.btnOmnikeyDebug.Location = new System.Drawing.Point(6, 35);
            this.btnOmnikeyDebug.Name = "btnOmnikeyDebug";
            this.btnOmnikeyDebug.Size = new System.Drawing.Size(232, 23);
            this.btnOmnikeyDebug.TabIndex = 9;
            this.btnOmnikeyDebug.Text = "Fargo/Omnikey Debug";
            this.btnOmnikeyDebug.UseVisualStyleBackColor = true;
            this.btnOmnikeyDebug.Click += new System.EventHandler(this.btnOmnikeyDebug_Click);
            // 
            // btnPrinterDebugOnly
            // 
            this.btnPrinterDebugOnly.Location = new System.Drawing.Point(6, 6);
            this.btnPrinterDebugOnly.Name = "btnPrinterDebugOnly";
            this.btnPrinterDebugOnly.Size = new System.Drawing.Size(466, 23);
            this.btnPrinterDebugOnly.TabIndex = 8;
            this.btnPrinterDebugOnly.Text = "Card Printing Socket Loopback Test";
            this.btnPrinterDebugOnly.UseVisualStyleBackColor = true;
            this.btnPrinterDebugOnly.Click += new System.EventHandler(this.btnPrinterDebugOnly_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 67);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Result:";
            // 
            // txtCardScanResult
            // 
            this.txtCardScanResult.Location = new System.Drawing.Point(6, 89);
            this.txtCardScanResult.Multiline = true;
            this.txtCardScanResult.Name = "txtCardScanResult";
            this.txtCardScanResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtCardScanResult.Size = new System.Drawing.Size(466, 170);
            this.txtCardScanResult.TabIndex = 5;
            // 
            // tabOmnikey
            // 
            this.tabOmnikey.Controls.Add(this.cbDataType);
            this.tabOmnikey.Controls.Add(this.label19);
            this.tabOmnikey.Controls.Add(this.txtDataTagID);
            this.tabOmnikey.Controls.Add(this.label18);
            this.tabOmnikey.Controls.Add(this.txtDataName);
            this.tabOmnikey.Controls.Add(this.label17);
            this.tabOmnikey.Controls.Add(this.txtDataPin);
            this.tabOmnikey.Controls.Add(this.label16);
            this.tabOmnikey.Controls.Add(this.btnClearDataFromCard);
            this.tabOmnikey.Controls.Add(this.btnReadCardData);
            this.tabOmnikey.Controls.Add(this.btnWriteToCard);
            this.tabOmnikey.Controls.Add(this.btnTestOmnikey);
            this.tabOmnikey.Controls.Add(this.label11);
            this.tabOmnikey.Controls.Add(this.txtOmnikeyMessages);
            this.tabOmnikey.Location = new System.Drawing.Point(4, 22);
            this.tabOmnikey.Name = "tabOmnikey";
            this.tabOmnikey.Padding = new System.Windows.Forms.Padding(3);
            this.tabOmnikey.Size = new System.Drawing.Size(488, 299);
            this.tabOmnikey.TabIndex = 4;
            this.tabOmnikey.Text = "Omnikey Diagnostics";
            this.tabOmnikey.UseVisualStyleBackColor = true;
            //
            // cbDataType
            //
            this.cbDataType.FormattingEnabled = true;
            this.cbDataType.Items.AddRange(new object[] {
            "TAG_CARD_MODE_ID_ONLY",
            "TAG_CARD_MODE_PKS",
            "TAG_CARD_MODE_PIN",
            "TAG_CARD_MODE_PIN_THEN_PK"});
            this.cbDataType.Location = new System.Drawing.Point(131, 55);
            this.cbDataType.Name = "cbDataType";
            this.cbDataType.Size = new System.Drawing.Size(341, 21);
            this.cbDataType.TabIndex = 22;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 58);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(119, 13);
            this.label19.TabIndex = 21;
            this.label19.Text = "Write Data Card Mode: ";
            // 
            // txtDataTagID
            // 
            this.txtDataTagID.Location = new System.Drawing.Point(131, 79);
            this.txtDataTagID.MaxLength = 24;
            this.txtDataTagID.Name = "txtDataTagID";
            this.txtDataTagID.Size = new System.Drawing.Size(341, 20);
            this.txtDataTagID.TabIndex = 20;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(11, 82);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(114, 13);
            this.label18.TabIndex = 19;
            this.label18.Text = "Write Data Tag Code: ";
            // 
            // txtDataName
            // 
            this.txtDataName.Location = new System.Drawing.Point(131, 102);
            this.txtDataName.Name = "txtDataName";
            this.txtDataName.Size = new System.Drawing.Size(341, 20);
            this.txtDataName.TabIndex = 18;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(30, 105);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(95, 13);
            this.label17.TabIndex = 17;
            this.label17.Text = "Write Data Name: ";
            // 
            // txtDataPin
            // 
            this.txtDataPin.Location = new System.Drawing.Point(131, 125);
            this.txtDataPin.Name = "txtDataPin";
            this.txtDataPin.Size = new System.Drawing.Size(341, 20);
            this.txtDataPin.TabIndex = 16;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(40, 128);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(85, 13);
            this.label16.TabIndex = 15;
            this.label16.Text = "Write Data PIN: ";
            // 
            // btnClearDataFromCard
            // 
            this.btnClearDataFromCard.Location = new System.Drawing.Point(247, 29);
            this.btnClearDataFromCard.Name = "btnClearDataFromCard";
            this.btnClearDataFromCard.Size = new System.Drawing.Size(225, 23);
            this.btnClearDataFromCard.TabIndex = 13;
            this.btnClearDataFromCard.Text = "Clear Card Data";
            this.btnClearDataFromCard.UseVisualStyleBackColor = true;
            this.btnClearDataFromCard.Click += new System.EventHandler(this.btnClearDataFromCard_Click);
            // 
            // btnReadCardData
            // 
            this.btnReadCardData.Location = new System.Drawing.Point(247, 4);
            this.btnReadCardData.Name = "btnReadCardData";
            this.btnReadCardData.Size = new System.Drawing.Size(225, 23);
            this.btnReadCardData.TabIndex = 12;
            this.btnReadCardData.Text = "Read Card Data";
            this.btnReadCardData.UseVisualStyleBackColor = true;
            this.btnReadCardData.Click += new System.EventHandler(this.btnReadCardData_Click);
            // 
            // btnWriteToCard
            // 
            this.btnWriteToCard.Location = new System.Drawing.Point(5, 29);
            this.btnWriteToCard.Name = "btnWriteToCard";
            this.btnWriteToCard.Size = new System.Drawing.Size(236, 23);
            this.btnWriteToCard.TabIndex = 11;
            this.btnWriteToCard.Text = "Write Data to Card (Fill in below)";
            this.btnWriteToCard.UseVisualStyleBackColor = true;
            this.btnWriteToCard.Click += new System.EventHandler(this.btnWriteToCard_Click);
            // 
            // btnTestOmnikey
            // 
            this.btnTestOmnikey.Location = new System.Drawing.Point(5, 4);
            this.btnTestOmnikey.Name = "btnTestOmnikey";
            this.btnTestOmnikey.Size = new System.Drawing.Size(236, 23);
            this.btnTestOmnikey.TabIndex = 8;
            this.btnTestOmnikey.Text = "Test Omnikey PACS Read";
            this.btnTestOmnikey.UseVisualStyleBackColor = true;
            this.btnTestOmnikey.Click += new System.EventHandler(this.btnTestOmnikey_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 148);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(64, 13);
            this.label11.TabIndex = 7;
            this.label11.Text = "Test Result:";
            // 
            // txtOmnikeyMessages
            // 
            this.txtOmnikeyMessages.Location = new System.Drawing.Point(6, 164);
            this.txtOmnikeyMessages.Multiline = true;
            this.txtOmnikeyMessages.Name = "txtOmnikeyMessages";
            this.txtOmnikeyMessages.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtOmnikeyMessages.Size = new System.Drawing.Size(466, 98);
            this.txtOmnikeyMessages.TabIndex = 6;
            // 
            // tabExtension
            // 
            this.tabExtension.Controls.Add(this.tabControl1);
            this.tabExtension.Location = new System.Drawing.Point(4, 22);
            this.tabExtension.Name = "tabExtension";
            this.tabExtension.Padding = new System.Windows.Forms.Padding(3);
            this.tabExtension.Size = new System.Drawing.Size(488, 299);
            this.tabExtension.TabIndex = 5;
            this.tabExtension.Text = "Extension";
            this.tabExtension.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabExtensionSettings);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(482, 293);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnExtensionEnroll);
            this.tabPage2.Controls.Add(this.btnExtensionValidate);
            this.tabPage2.Controls.Add(this.txtExtensionResults);
            this.tabPage2.Controls.Add(this.label21);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(474, 267);
            this.tabPage2.TabIndex = 0;
            this.tabPage2.Text = "Extension Diagnostics";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // btnExtensionEnroll
            // 
            this.btnExtensionEnroll.Location = new System.Drawing.Point(236, 6);
            this.btnExtensionEnroll.Name = "btnExtensionEnroll";
            this.btnExtensionEnroll.Size = new System.Drawing.Size(222, 23);
            this.btnExtensionEnroll.TabIndex = 14;
            this.btnExtensionEnroll.Text = "Test Enroll";
            this.btnExtensionEnroll.UseVisualStyleBackColor = true;
            this.btnExtensionEnroll.Click += new System.EventHandler(this.BtnExtensionEnroll_Click);
            // 
            // btnExtensionValidate
            // 
            this.btnExtensionValidate.Location = new System.Drawing.Point(6, 6);
            this.btnExtensionValidate.Name = "btnExtensionValidate";
            this.btnExtensionValidate.Size = new System.Drawing.Size(224, 23);
            this.btnExtensionValidate.TabIndex = 13;
            this.btnExtensionValidate.Text = "Test Validate";
            this.btnExtensionValidate.UseVisualStyleBackColor = true;
            this.btnExtensionValidate.Click += new System.EventHandler(this.BtnExtensionValidate_Click);
            // 
            // txtExtensionResults
            // 
            this.txtExtensionResults.Location = new System.Drawing.Point(6, 57);
            this.txtExtensionResults.Multiline = true;
            this.txtExtensionResults.Name = "txtExtensionResults";
            this.txtExtensionResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtExtensionResults.Size = new System.Drawing.Size(452, 170);
            this.txtExtensionResults.TabIndex = 8;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(9, 41);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(64, 13);
            this.label21.TabIndex = 9;
            this.label21.Text = "Test Result:";
            // 
            // tabExtensionSettings
            // 
            this.tabExtensionSettings.Controls.Add(this.cbExtensionClassNames);
            this.tabExtensionSettings.Controls.Add(this.btnSaveSettings);
            this.tabExtensionSettings.Controls.Add(this.label26);
            this.tabExtensionSettings.Controls.Add(this.txtExtensionData);
            this.tabExtensionSettings.Controls.Add(this.cbMethodName);
            this.tabExtensionSettings.Controls.Add(this.label25);
            this.tabExtensionSettings.Controls.Add(this.chkEnableExtension);
            this.tabExtensionSettings.Controls.Add(this.cbSelectExtension);
            this.tabExtensionSettings.Controls.Add(this.label22);
            this.tabExtensionSettings.Controls.Add(this.label23);
            this.tabExtensionSettings.Controls.Add(this.label24);
            this.tabExtensionSettings.Controls.Add(this.txtExtensionName);
            this.tabExtensionSettings.Location = new System.Drawing.Point(4, 22);
            this.tabExtensionSettings.Name = "tabExtensionSettings";
            this.tabExtensionSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabExtensionSettings.Size = new System.Drawing.Size(474, 267);
            this.tabExtensionSettings.TabIndex = 1;
            this.tabExtensionSettings.Text = "Extension Settings";
            this.tabExtensionSettings.UseVisualStyleBackColor = true;
            // 
            // cbExtensionClassNames
            // 
            this.cbExtensionClassNames.FormattingEnabled = true;
            this.cbExtensionClassNames.Location = new System.Drawing.Point(114, 81);
            this.cbExtensionClassNames.Name = "cbExtensionClassNames";
            this.cbExtensionClassNames.Size = new System.Drawing.Size(344, 21);
            this.cbExtensionClassNames.TabIndex = 52;
            // 
            // btnSaveSettings
            // 
            this.btnSaveSettings.Location = new System.Drawing.Point(350, 202);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new System.Drawing.Size(108, 23);
            this.btnSaveSettings.TabIndex = 51;
            this.btnSaveSettings.Text = "Save Settings";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new System.EventHandler(this.BtnSaveSettings_Click);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(37, 138);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(71, 13);
            this.label26.TabIndex = 50;
            this.label26.Text = "Custom Data:";
            // 
            // txtExtensionData
            // 
            this.txtExtensionData.Location = new System.Drawing.Point(114, 135);
            this.txtExtensionData.Multiline = true;
            this.txtExtensionData.Name = "txtExtensionData";
            this.txtExtensionData.Size = new System.Drawing.Size(344, 61);
            this.txtExtensionData.TabIndex = 49;
            // 
            // cbMethodName
            // 
            this.cbMethodName.FormattingEnabled = true;
            this.cbMethodName.Location = new System.Drawing.Point(114, 108);
            this.cbMethodName.Name = "cbMethodName";
            this.cbMethodName.Size = new System.Drawing.Size(344, 21);
            this.cbMethodName.TabIndex = 48;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(29, 111);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(79, 13);
            this.label25.TabIndex = 47;
            this.label25.Text = "Select Method:";
            // 
            // chkEnableExtension
            // 
            this.chkEnableExtension.AutoSize = true;
            this.chkEnableExtension.Location = new System.Drawing.Point(115, 6);
            this.chkEnableExtension.Name = "chkEnableExtension";
            this.chkEnableExtension.Size = new System.Drawing.Size(108, 17);
            this.chkEnableExtension.TabIndex = 46;
            this.chkEnableExtension.Text = "Enable Extension";
            this.chkEnableExtension.UseVisualStyleBackColor = true;
            // 
            // cbSelectExtension
            // 
            this.cbSelectExtension.FormattingEnabled = true;
            this.cbSelectExtension.Location = new System.Drawing.Point(114, 29);
            this.cbSelectExtension.Name = "cbSelectExtension";
            this.cbSelectExtension.Size = new System.Drawing.Size(344, 21);
            this.cbSelectExtension.TabIndex = 45;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(24, 85);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(84, 13);
            this.label22.TabIndex = 44;
            this.label22.Text = "Extension Class:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(21, 59);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(87, 13);
            this.label23.TabIndex = 43;
            this.label23.Text = "Extension Name:";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(19, 32);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(89, 13);
            this.label24.TabIndex = 41;
            this.label24.Text = "Select Extension:";
            // 
            // txtExtensionName
            // 
            this.txtExtensionName.Location = new System.Drawing.Point(114, 56);
            this.txtExtensionName.Name = "txtExtensionName";
            this.txtExtensionName.Size = new System.Drawing.Size(344, 20);
            this.txtExtensionName.TabIndex = 40;
            // 
            // btnTestMorphoWave
            // 
            this.btnTestMorphoWave.Enabled = false;
            this.btnTestMorphoWave.Location = new System.Drawing.Point(113, 343);
            this.btnTestMorphoWave.Name = "btnTestMorphoWave";
            this.btnTestMorphoWave.Size = new System.Drawing.Size(231, 23);
            this.btnTestMorphoWave.TabIndex = 16;
            this.btnTestMorphoWave.Text = "Test Idemia Wave";
            this.btnTestMorphoWave.UseVisualStyleBackColor = true;
            this.btnTestMorphoWave.Visible = false;
            this.btnTestMorphoWave.Click += new System.EventHandler(this.BtnTestMorphoWave_Click);
            // 
            // btnOmnikeyReset
            // 
            this.btnOmnikeyReset.Location = new System.Drawing.Point(14, 343);
            this.btnOmnikeyReset.Name = "btnOmnikeyReset";
            this.btnOmnikeyReset.Size = new System.Drawing.Size(93, 23);
            this.btnOmnikeyReset.TabIndex = 14;
            this.btnOmnikeyReset.Text = "Reset Omnikey";
            this.btnOmnikeyReset.UseVisualStyleBackColor = true;
            this.btnOmnikeyReset.Visible = false;
            this.btnOmnikeyReset.Click += new System.EventHandler(this.btnOmnikeyReset_Click);
            // 
            // reversemifarebox
            // 
            this.reversemifarebox.AutoSize = true;
            this.reversemifarebox.Location = new System.Drawing.Point(303, 162);
            this.reversemifarebox.Name = "reversemifarebox";
            this.reversemifarebox.Size = new System.Drawing.Size(119, 17);
            this.reversemifarebox.TabIndex = 45;
            this.reversemifarebox.Text = "Reverse Mifare Csn";
            this.reversemifarebox.UseVisualStyleBackColor = true;
            // 
            // PortalPluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 379);
            this.Controls.Add(this.btnTestMorphoWave);
            this.Controls.Add(this.PluginStatusTabControl);
            this.Controls.Add(this.btnOmnikeyReset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PortalPluginForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Plugin Status Manager";
            this.Load += new System.EventHandler(this.PortalPluginForm_Load);
            this.PluginStatusTabControl.ResumeLayout(false);
            this.StatusTabPage.ResumeLayout(false);
            this.StatusTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ControlIDStatusPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AllavanStatusPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCameraStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbExtensionStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbMagstripeStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOmnikeyStatus)).EndInit();
            this.LegendGroupBox.ResumeLayout(false);
            this.LegendGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LegendYellowPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendRedPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendGreenPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LegendOrangePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPrinterStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NitgenStatusPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SupremaStatusPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SagemStatusPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TagreaderStatusPictureBox)).EndInit();
            this.SettingsTabPage.ResumeLayout(false);
            this.SettingsTabPage.PerformLayout();
            this.DiagnosticsTabPage.ResumeLayout(false);
            this.DiagnosticsTabPage.PerformLayout();
            this.CardTabPage.ResumeLayout(false);
            this.CardTabPage.PerformLayout();
            this.tabOmnikey.ResumeLayout(false);
            this.tabOmnikey.PerformLayout();
            this.tabExtension.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabExtensionSettings.ResumeLayout(false);
            this.tabExtensionSettings.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
