using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using Morpho.MorphoAcquisition;
using PortalPluginsManager.Models;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager
{
    /// <summary>
    /// Captures the finger it is asked for on the first scanner found and gives the template
    /// in MorphoTemplate as ":data=<hex>:formatType=<format>:templateQuality=<q>:finger=<finger>:enrollForDeviceType=<device>;".
    /// MorphoTemplate stays empty when no scanner is found or the capture is cancelled, times out
    /// or fails.
    /// </summary>
    public class MorphoCaptureForm : Form
    {
        #region variables
        private System.Timers.Timer timer;
        private System.Timers.Timer stoptimer;
        public static System.Timers.Timer morphoTimer;

        // Private variables
        private TemplateFormat templateformat;
        private bool Consolidation = true;
        private int LiveQualityThreshold;
        private CoderAlgorithm coderalgorithm;
        private bool JuvenileMode = false;
        private bool AcceptBadQualityEnrollment = false;
        private bool Compressed = false;
        private int CompressedSize;
        private BiometricFingerPosition FingerSelected;
        private BioEnrollDevice DeviceSelected;
        private FingerScanner _device = null;
        private string SelectedDevice = "";
        private int CaptureTimeout;

        // Private variables: Enrol
        private byte[] enrolled_template;
        private int enrolled_quality;

        public string MorphoTemplate { get; private set; } = "";

        delegate void SetCaptureEventTextCallback(string value);
        delegate void SetCaptureImageCallback(Image value);
        delegate void SetCommandEventCallback(string value);
        #endregion

        #region declare control elements
        private System.Windows.Forms.Label instructionLabel;
        private System.Windows.Forms.Label lblCommands;
        private System.Windows.Forms.PictureBox pb_display;
        private System.Windows.Forms.ListBox lb_events;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region constructor
        public MorphoCaptureForm(string templateFormatType, bool consolidation, int liveQualityThreshold, string coderAlgorithmType, bool juvenileMode, bool acceptBadQualityEnrollment, bool compressed, int compressedSize, BiometricFingerPosition finger, BioEnrollDevice device)
        {
            InitializeComponent();

            // The format is parsed by name in the SDK enum, which holds every MorphoFormatEnum
            // name (WebSocket commands) and MORPHO_NO_PK_FFD (the status window tests). An unknown
            // name throws ArgumentException to the caller.
            this.templateformat = (TemplateFormat)Enum.Parse(typeof(TemplateFormat), templateFormatType);
            this.coderalgorithm = (CoderAlgorithm)Enum.Parse(typeof(CoderAlgorithm), coderAlgorithmType);

            this.Consolidation = consolidation;
            this.LiveQualityThreshold = liveQualityThreshold;
            this.JuvenileMode = juvenileMode;
            this.AcceptBadQualityEnrollment = acceptBadQualityEnrollment;
            this.Compressed = compressed;
            this.CompressedSize = compressedSize;
            this.FingerSelected = finger;
            this.DeviceSelected = device;

            this.FormClosing += MorphoCaptureForm_FormClosing;
        }

        private void MorphoCaptureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseDevice();
        }
        #endregion

        #region form create
        private void MorphoCaptureForm_Load(object sender, EventArgs e)
        {
            // Showing the form minimized and then restoring it brings the window to the foreground.
            this.WindowState = FormWindowState.Minimized;
            Show();
            this.WindowState = FormWindowState.Normal;
            CenterToScreen();

            RunMorphoWindowToFrontTimer();

            // The scanner gives up after the finger capture timeout. The stop timer closes the form
            // at twice that, in case the scanner never answers.
            CaptureTimeout = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("FingerCaptureTimeoutInMilliseconds", false, null));
            stoptimer = new System.Timers.Timer();
            stoptimer.AutoReset = false;
            stoptimer.Interval = CaptureTimeout * 2;
            stoptimer.Elapsed += new ElapsedEventHandler(stoptimer_Elapsed);
            stoptimer.Start();

            // One-shot close, started after a template is made, so the result shows for a second.
            timer = new System.Timers.Timer();
            timer.Enabled = false;
            timer.AutoReset = false;
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);

            // Detect the device, then open and enroll, in this order: BeginEnrolment needs the
            // device OpenDevice sets.
            if (EnumeratedDeviceFound())
            {
                OpenDevice();

                BeginEnrolment();
            }
            else
            {
                // No error dialog: it would block an unattended capture.
                PluginHelpers.LogException("Error", "No fingerprint scanner found!", EventLogEntryType.Information);
                this.CloseForm();
            }
        }
        #endregion

        #region timers
        /// <summary>
        /// Raises the capture window once, a second after Load. The timer is static and shared by
        /// every instance, like the wave form's.
        /// </summary>
        public static void RunMorphoWindowToFrontTimer()
        {
            morphoTimer = new System.Timers.Timer();
            morphoTimer.Enabled = true;
            morphoTimer.Interval = 1000;
            morphoTimer.AutoReset = true;
            morphoTimer.Elapsed += morphotimer_Elapsed;
            morphoTimer.Start();
        }

        private static void morphotimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (morphoTimer != null)
            {
                morphoTimer.Stop();
            }
            // The window is found by its title, set in InitializeComponent.
            BringWindowToFront.bringToFront("Finger Capture");
        }

        /// <summary>
        /// The capture has not ended in twice the timeout: it is cancelled and the form closes
        /// with no template.
        /// </summary>
        private void stoptimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (stoptimer != null)
            {
                stoptimer.Stop();
            }
            CloseForm();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            CloseForm();
        }

        /// <summary>
        /// Timers raise Elapsed on pool threads, so the close is marshalled to the UI thread. If
        /// Invoke throws, e.g. the handle is gone, Close is called directly.
        /// </summary>
        private void CloseForm()
        {
            try
            {
                this.Invoke(new MethodInvoker(() => { CloseAll(); }));
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// Each timer is stopped, disposed and set to null, so a later Elapsed handler sees null.
        /// </summary>
        public void CloseAll()
        {
            CloseDevice();

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            if (stoptimer != null)
            {
                stoptimer.Stop();
                stoptimer.Dispose();
                stoptimer = null;
            }

            if (morphoTimer != null)
            {
                morphoTimer.Stop();
                morphoTimer.Dispose();
                morphoTimer = null;
            }
            this.Close();
        }
        #endregion

        #region morpho
        private bool EnumeratedDeviceFound()
        {
            bool deviceFound = false;

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // The first scanner plugged in is used.
                IList<string> devices = FingerScanner.GetDevices();
                if (devices.Count > 0)
                {
                    SelectedDevice = devices[0];
                    deviceFound = true;
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information);
                deviceFound = false;
            }

            return deviceFound;
        }

        /// <summary>
        /// Opens the selected scanner with the capture options. _device stays null if it fails.
        /// </summary>
        private void OpenDevice()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                _device = new FingerScanner(SelectedDevice);
                _device.TemplateFormat = templateformat;
                _device.CoderAlgorithm = coderalgorithm;
                _device.Consolidation = Consolidation;
                _device.QualityThreshold = LiveQualityThreshold;
                _device.JuvenileMode = JuvenileMode;
                _device.AcceptBadQuality = AcceptBadQualityEnrollment;
                _device.Timeout = CaptureTimeout;
                _device.LiveImageEvent += device_LiveImageEvent;
                _device.EnrolmentEvent += device_EnrolmentEvent;
            }
            catch (Exception ex)
            {
                _device = null;
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Cancels a capture still waiting for the finger; the enrol worker then ends.
        /// </summary>
        private void CloseDevice()
        {
            try
            {
                if (_device != null)
                {
                    _device.CancelAcquisition();
                }
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information);
            }
        }

        private void BeginEnrolment()
        {
            if (_device == null)
            {
                this.CloseForm();
                return;
            }

            lb_events.Items.Clear();
            if (FingerSelected == BiometricFingerPosition.UNKNOWN_FINGER)
                SetCommandsEventsText("Place a finger on the scanner");
            else
                SetCommandsEventsText("Place your " + EnumDescriptionHelper.GetDescriptionFromEnumValue(FingerSelected).ToLower() + " on the scanner");

            // The capture blocks until the finger is seen, so it runs on a worker thread. Its end
            // is handed back to this window's thread by BeginInvoke on the form itself.
            System.Threading.Thread _worker = new System.Threading.Thread(this.worker_DoEnroll);
            _worker.IsBackground = true;
            _worker.Start();
        }

        private void worker_DoEnroll()
        {
            EnrollStatus status = EnrollStatus.Cancelled;
            try
            {
                status = _device.Enroll(FingerSelected.ToString(), out enrolled_template, out enrolled_quality);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information);
            }

            try
            {
                this.BeginInvoke(new MethodInvoker(() => worker_CompleteEnroll(status)));
            }
            catch (Exception)
            {
                // The form is already gone.
            }
        }

        /// <summary>
        /// Runs on the UI thread. A template is compressed to CompressedSize when asked, and the
        /// form closes a second later; any other outcome closes it at once with no template.
        /// </summary>
        private void worker_CompleteEnroll(EnrollStatus status)
        {
            if (this.IsDisposed)
            {
                return;
            }

            try
            {
                SetCaptureEventsText(status.ToString());
                if (status == EnrollStatus.OK)
                {
                    byte[] template = enrolled_template;
                    if (Compressed)
                    {
                        template = new Sagem.MorphoKit.TemplateCompressor().Compress(template, CompressedSize);
                    }

                    MorphoTemplate = ":data=" + HexEncoding.ByteArrayToString(template) + ":formatType=" + templateformat + ":templateQuality=" + enrolled_quality + ":finger=" + FingerSelected + ":enrollForDeviceType=" + DeviceSelected + ";";
                    SetCommandsEventsText("✓ Capture success, please remove your finger.");
                    timer.Start();
                    return;
                }
            }
            catch (Exception ex)
            {
                SetCaptureEventsText(ex.Message);
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information);
            }
            this.CloseForm();
        }

        private void device_LiveImageEvent(byte[] image, int width, int height, int resolution)
        {
            update_picture_live(image, width, height);
        }

        private void device_EnrolmentEvent(int acquisition)
        {
            this.SetCaptureEventsText("Acquisition " + acquisition + (Consolidation ? " of 3" : ""));
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The worker ends as cancelled and closes the form.
            CloseDevice();
        }
        #endregion

        #region display
        /// <summary>
        /// Each helper asks and invokes the same control: asking one control and invoking on
        /// another recurses while the form's handle is being re-created.
        /// </summary>
        private void SetCaptureEventsText(string value)
        {
            try
            {
                if (lb_events.InvokeRequired)
                {
                    SetCaptureEventTextCallback d = new SetCaptureEventTextCallback(SetCaptureEventsText);
                    lb_events.Invoke(d, new object[] { value });
                }
                else
                {
                    lb_events.Items.Add(value);
                    lb_events.SelectedIndex = lb_events.Items.Count - 1;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SetCaptureImage(Image value)
        {
            try
            {
                if (pb_display.InvokeRequired)
                {
                    SetCaptureImageCallback d = new SetCaptureImageCallback(SetCaptureImage);
                    pb_display.Invoke(d, new object[] { value });
                }
                else
                {
                    pb_display.Image = value;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SetCommandsEventsText(string value)
        {
            try
            {
                if (lblCommands.InvokeRequired)
                {
                    SetCommandEventCallback d = new SetCommandEventCallback(SetCommandsEventsText);
                    lblCommands.Invoke(d, new object[] { value });
                }
                else
                {
                    lblCommands.Text = value;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void update_picture_live(byte[] imagebuffer, int width, int height)
        {
            try
            {
                SetCaptureImage(this.CreateGreyscaleBitmap(imagebuffer, width, height));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An 8 bpp bitmap with a grey palette (0 black, 255 white), copied row by row since the
        /// bitmap's rows are padded to 4 bytes.
        /// </summary>
        Bitmap CreateGreyscaleBitmap(byte[] buffer, int width, int height)
        {
            Bitmap _bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            System.Drawing.Imaging.BitmapData _data = _bitmap.LockBits(new Rectangle(0, 0, width, height),
              System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            for (int y = 0; y < height; y++)
            {
                System.Runtime.InteropServices.Marshal.Copy(buffer, y * width, _data.Scan0 + y * _data.Stride, width);
            }
            _bitmap.UnlockBits(_data);

            // Bitmap.Palette returns a copy, so the edited palette is assigned back.
            System.Drawing.Imaging.ColorPalette _palette = _bitmap.Palette;
            for (int i = 0; i < 256; i++)
            {
                _palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            _bitmap.Palette = _palette;

            return _bitmap;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region create form
        private void InitializeComponent()
        {
            this.instructionLabel = new System.Windows.Forms.Label();
            this.lblCommands = new System.Windows.Forms.Label();
            this.pb_display = new System.Windows.Forms.PictureBox();
            this.lb_events = new System.Windows.Forms.ListBox();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pb_display)).BeginInit();
            this.SuspendLayout();
            // 
            // instructionLabel
            // 
            this.instructionLabel.AutoSize = true;
            this.instructionLabel.Font = new System.Drawing.Font("Lucida Sans", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instructionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.instructionLabel.Location = new System.Drawing.Point(5, 8);
            this.instructionLabel.Name = "instructionLabel";
            this.instructionLabel.Size = new System.Drawing.Size(300, 27);
            this.instructionLabel.TabIndex = 0;
            this.instructionLabel.Text = "Finger enrolment";
            // 
            // lblCommands
            // 
            this.lblCommands.Font = new System.Drawing.Font("Lucida Sans", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCommands.Location = new System.Drawing.Point(13, 40);
            this.lblCommands.Name = "lblCommands";
            this.lblCommands.Size = new System.Drawing.Size(290, 36);
            this.lblCommands.TabIndex = 1;
            this.lblCommands.Text = "Waiting...";
            // 
            // pb_display
            // 
            this.pb_display.BackColor = System.Drawing.Color.White;
            this.pb_display.Location = new System.Drawing.Point(16, 80);
            this.pb_display.Name = "pb_display";
            this.pb_display.Size = new System.Drawing.Size(287, 240);
            this.pb_display.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_display.TabIndex = 2;
            this.pb_display.TabStop = false;
            // 
            // lb_events
            // 
            this.lb_events.FormattingEnabled = true;
            this.lb_events.Location = new System.Drawing.Point(16, 328);
            this.lb_events.Name = "lb_events";
            this.lb_events.Size = new System.Drawing.Size(287, 69);
            this.lb_events.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(228, 405);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // MorphoCaptureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 440);
            this.Controls.Add(this.instructionLabel);
            this.Controls.Add(this.lblCommands);
            this.Controls.Add(this.pb_display);
            this.Controls.Add(this.lb_events);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MorphoCaptureForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Finger Capture";
            this.Load += new System.EventHandler(this.MorphoCaptureForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pb_display)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
