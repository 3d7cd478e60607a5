/*
 * Captures one fingerprint from the first attached Suprema scanner and builds the SupremaTemplate
 * string from the extracted template. Load initialises the scanner manager, starts capturing with
 * EnrollEvent as the callback, and starts two timers: one brings the window to the front after 2
 * s, and one closes the form after 20 s. A third timer is armed by the first accepted template and
 * closes the form 2 s later. EnrollEvent may run on the SDK's capture thread, so label, bar and
 * picture updates pass through Invoke-based helpers. FormClosing disposes the timers, aborts
 * capture and uninitialises the manager.
 */
using PortalPluginsManager.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using PortalPluginsManager.language;
using PortalPluginsManager.Models;
using Suprema;

namespace PortalPluginsManager
{
    public class SupremaCaptureForm : Form
    {
        #region variables
        /// <summary>
        /// Created disabled in Load; EnrollEvent enables it after the first accepted template, and
        /// its handler closes the form.
        /// </summary>
        public System.Timers.Timer timer;
        /// <summary>
        /// Started in Load with a 20 s interval; EnrollEvent disposes it when the first template is
        /// accepted, otherwise its handler closes the form.
        /// </summary>
        public System.Timers.Timer stoptimer;
        private UFScannerManager m_ScannerManager;
        private UFScanner m_Scanner;
        private String scannerSerial;
        /// <summary>
        /// Holds 50 slots of 512 bytes, allocated in Load; slot 0 is the one encoded into
        /// SupremaTemplate.
        /// </summary>
        private byte[][] m_EnrollTemplate_input;
        private int[] m_EnrollTemplateSize_input;
        /// <summary>
        /// Counts accepted templates; reaching 1 completes the capture.
        /// </summary>
        private int m_extract_num;
        /// <summary>
        /// Holds the minimum accepted quality, kept equal to the track bar (range 30 to 100,
        /// designer value 80).
        /// </summary>
        private int m_quality;
        /// <summary>
        /// Set true in Load and false once a template is accepted, after which EnrollEvent returns
        /// immediately.
        /// </summary>
        private bool m_try_extract;
        private String m_strError;
        private BiometricFingerPosition nFingerEnroll;
        /// <summary>
        /// Static, so it is shared by every instance of the form; each close disposes it and sets
        /// it to null.
        /// </summary>
        public static System.Timers.Timer supremaTimer;

        /// <summary>
        /// Stays unset until a template passes the quality check in EnrollEvent.
        /// </summary>
        public string SupremaTemplate { get; set; }
        #endregion

        #region timers
        /// <summary>
        /// Effectively fires once: although AutoReset is true, the Elapsed handler stops the timer
        /// on its first tick, 2 s after start.
        /// </summary>
        public static void RunSupremaWindowToFrontTimer()
        {
            supremaTimer = new System.Timers.Timer();
            supremaTimer.Enabled = true;
            supremaTimer.Interval = 2000;
            supremaTimer.AutoReset = true;
            supremaTimer.Elapsed += new System.Timers.ElapsedEventHandler(supremaTimer_Elapsed);
            supremaTimer.Start();
        }

        public static void supremaTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (supremaTimer != null)
            {
                supremaTimer.Stop();
            }

            // The title passed here equals the Text set in InitializeComponent; changing either
            // one means changing both.
            Utils.BringWindowToFront.bringToFront("Suprema Finger Capture");
        }
        #endregion

        #region declare control elements
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label instructionLabel;
        private System.Windows.Forms.TrackBar minQualityTrackBar;
        private System.Windows.Forms.ProgressBar requiredQuality;
        private System.Windows.Forms.ProgressBar actualQuality;
        private System.Windows.Forms.PictureBox pbImageFrame;
        private int nTemplateType = (int)SupremaFormatEnum.UFM_TEMPLATE_TYPE_SUPREMA;
        private string templateFormatName = "UFM_TEMPLATE_TYPE_SUPREMA";
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region constructor
        public SupremaCaptureForm(int TemplateType, BiometricFingerPosition fingerEnroll)
        {
            InitializeComponent();
            this.nTemplateType = TemplateType;
            // Enum.GetName returns null for a value with no SupremaFormatEnum member, which leaves
            // formatType empty in SupremaTemplate.
            this.templateFormatName = Enum.GetName(typeof(SupremaFormatEnum), TemplateType);
            this.nFingerEnroll = fingerEnroll;

            FormClosing += SupremaCaptureForm_FormClosing;
        }

        /// <summary>
        /// The timers are released, so none fires against the closed form. Capture is aborted
        /// and the manager released before the handler is detached; the loop then waits until the
        /// SDK's capture thread has finished, running the calls that thread waits for on this one.
        /// </summary>
        private void SupremaCaptureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer?.Dispose();
            timer = null;
            supremaTimer?.Dispose();
            supremaTimer = null;
            stoptimer?.Dispose();
            stoptimer = null;
            // m_Scanner is null when no scanner was found at load: there is only the manager to
            // release.
            if (this.m_Scanner == null)
            {
                this.m_ScannerManager.Uninit();
                return;
            }
            this.m_Scanner.AbortCapturing();
            this.m_ScannerManager.Uninit();
            this.m_Scanner.CaptureEvent -= this.EnrollEvent;
            while (this.m_Scanner.IsCapturing)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
        #endregion

        #region form create
        private void SupremaCaptureForm_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
            this.Show();
            this.WindowState = FormWindowState.Normal;

            RunSupremaWindowToFrontTimer();

            // Starts immediately because Enabled is true; AutoReset keeps its default, and the
            // handler stops the timer on the first tick.
            stoptimer = new System.Timers.Timer();
            stoptimer.Enabled = true;
            stoptimer.Interval = 20000;
            stoptimer.Elapsed += new System.Timers.ElapsedEventHandler(stoptimer_Elapsed);

            timer = new System.Timers.Timer();
            timer.Enabled = false;
            timer.Interval = 2000;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

            this.m_ScannerManager = new UFScannerManager(this);
            // Init needs the manager created above. If it finds zero scanners it calls CloseAll
            // while Load is still running.
            Init();

            this.requiredQuality.Value = this.minQualityTrackBar.Value;
            this.m_quality = this.minQualityTrackBar.Value;

            // With no scanner, Load returns without capturing, and FormClosing then only
            // uninitialises the manager.
            if (!GetGetCurrentScanner(out m_Scanner))
            {
                return;
            }

            this.m_Scanner.nTemplateType = this.nTemplateType;

            this.m_extract_num = 0;
            this.m_try_extract = true;
            // Each slot is 512 bytes, the same size as the extraction buffer in EnrollEvent.
            this.m_EnrollTemplate_input = new byte[50][];
            for (int i = 0; i < 50; i++)
            {
                m_EnrollTemplate_input[i] = new byte[512];
            }

            m_EnrollTemplateSize_input = new int[50];

            SetStatusLabelMessage("Place your first finger on the scanner");
            this.m_Scanner.ClearCaptureImageBuffer();
            this.m_Scanner.Timeout = 15000;
            // Attached before StartCapturing and detached again in FormClosing.
            this.m_Scanner.CaptureEvent += EnrollEvent;
            UFS_STATUS nRetCode = this.m_Scanner.StartCapturing();
            // A failed start leaves the form open with no capture, and the still-running stoptimer
            // closes it after 20 s.
            if (nRetCode != UFS_STATUS.UFS_OK)
            {
                return;
            }
        }
        #endregion

        #region suprema
        private void SetActualQuality(int quality)
        {
            // From another thread the call is re-issued on the UI thread with a blocking Invoke,
            // and that nested call then takes the else branch.
            if (this.actualQuality.InvokeRequired)
            {
                SetActualQualityCallback d = new SetActualQualityCallback(SetActualQuality);
                this.actualQuality.Invoke(d, new object[] { quality });
            }
            else
            {
                this.actualQuality.Value = quality;
            }
        }

        private void SetStatusLabelMessage(string message)
        {
            if (this.statusLabel.InvokeRequired)
            {
                SetStatusLabelMessageCallback d = new SetStatusLabelMessageCallback(SetStatusLabelMessage);
                this.statusLabel.Invoke(d, new object[] { message });
            }
            else
            {
                this.statusLabel.Text = message;
            }
        }

        /// <summary>
        /// Uses BeginInvoke, so unlike the two helpers above, the calling thread does not wait for
        /// the image to be set.
        /// </summary>
        public void UpdatePictureBox(PictureBox pbox, Image image)
        {
            if ((pbox).InvokeRequired)
            {
                _UpdatePictureBox _d = new _UpdatePictureBox(UpdatePictureBox);
                pbox.BeginInvoke(_d, new object[] { pbox, image });
            }
            else
            {
                pbox.Image = image;
            }
        }

        /// <summary>
        /// Once CloseAll or FormClosing has set stoptimer to null, a late tick does nothing.
        /// </summary>
        public void stoptimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (stoptimer != null)
            {
                stoptimer.Stop();
                CloseForm();
            }
        }

        /// <summary>
        /// Unlike stoptimer_Elapsed, this calls CloseForm even when timer is already null.
        /// </summary>
        public void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            CloseForm();
        }

        /// <summary>
        /// System.Timers.Timer ticks arrive on thread-pool threads, so the close is marshalled with
        /// Invoke; if Invoke throws, Close is called from the current thread.
        /// </summary>
        private void CloseForm()
        {
            try
            {
                this.Invoke((MethodInvoker)(() => CloseAll()));
            }
            catch
            {
                Close();
            }
        }

        /// <summary>
        /// Stops, disposes and nulls each timer before Close, so no Elapsed handler reaches the
        /// closing form; FormClosing then finds them null.
        /// </summary>
        public void CloseAll()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            if (supremaTimer != null)
            {
                supremaTimer.Stop();
                supremaTimer.Dispose();
                supremaTimer = null;
            }

            if (stoptimer != null)
            {
                stoptimer.Stop();
                stoptimer.Dispose();
                stoptimer = null;
            }

            Close();
        }

        /// <summary>
        /// The new threshold applies to the next template that EnrollEvent extracts.
        /// </summary>
        private void minQualityTrackBar_Scroll(object sender, EventArgs e)
        {
            this.requiredQuality.Value = this.minQualityTrackBar.Value;
            this.m_quality = this.requiredQuality.Value;
        }

        /// <summary>
        /// scannerSerial ends up holding the last scanner's serial, and stays unchanged when the
        /// list is empty.
        /// </summary>
        private void UpdateScannerList()
        {
            int nScanners = this.m_ScannerManager.Scanners.Count;
            for (int i = 0; i < nScanners; i++)
            {
                UFScanner scanner = this.m_ScannerManager.Scanners[i];
                this.scannerSerial = scanner.Serial;
            }
        }

        /// <summary>
        /// Both branches refresh the serial, whether a sensor was attached or removed.
        /// </summary>
        public void ScannerEvent(object sender, UFScannerManagerScannerEventArgs e)
        {
            if (e.SensorOn)
            {
                UpdateScannerList();
            }
            else
            {
                UpdateScannerList();
            }
        }

        /// <summary>
        /// On an SDK failure the error text is logged and ScannerEvent is never attached; with zero
        /// scanners found, CloseAll closes the form.
        /// </summary>
        private void Init()
        {
            Cursor.Current = Cursors.WaitCursor;
            UFS_STATUS nRetCode = this.m_ScannerManager.Init();
            if (nRetCode != UFS_STATUS.UFS_OK)
            {
                UFScanner.GetErrorString(nRetCode, out this.m_strError);
                PluginHelpers.LogException(
                    DateTime.Now.ToString(),

                    "EnrollEvent() error - " + this.m_strError,

                    System.Diagnostics.EventLogEntryType.Information,
                    319,
                    "Init");

                Cursor.Current = this.Cursor;
                return;
            }

            this.m_ScannerManager.ScannerEvent += ScannerEvent;

            int nScanners = this.m_ScannerManager.Scanners.Count;
            if (nScanners > 0)
            {
                for (int i = 0; i < nScanners; i++)
                {
                    UFScanner scanner = this.m_ScannerManager.Scanners[i];
                    this.scannerSerial = scanner.Serial;
                }
            }
            else
            {
                CloseAll();
            }
            Cursor.Current = this.Cursor;
        }

        /// <summary>
        /// Only the first scanner is used. With an empty list the out value is null and false is
        /// returned, and each outcome is logged with the scanner count.
        /// </summary>
        private bool GetGetCurrentScanner(out UFScanner Scanner)
        {
            int nScanners = this.m_ScannerManager.Scanners.Count;
            Scanner = nScanners > 0 ? this.m_ScannerManager.Scanners[0] : null;

            if (nScanners > 0)
            {
                if (Scanner != null)
                {
                    PluginHelpers.LogException(
                        DateTime.Now.ToString(),

                        "GetGetCurrentScanner() success, scanners found = " + nScanners + ", Serial = " + Scanner.Serial,

                        System.Diagnostics.EventLogEntryType.Information,
                        377,
                        "GetGetCurrentScanner");

                    return true;
                }
            }

            PluginHelpers.LogException(
                DateTime.Now.ToString(),

                "GetGetCurrentScanner() failed, scanners found = " + nScanners,

                System.Diagnostics.EventLogEntryType.Information,
                383,
                "GetGetCurrentScanner");

            return false;
        }

        /// <summary>
        /// Paints the buffered image directly onto the picture box with a temporary Graphics, which
        /// finally disposes even when drawing throws. It sets actualQuality without Invoke, so it
        /// must run on the UI thread.
        /// </summary>
        private void DrawCapturedImage(UFScanner Scanner, int aQuality)
        {
            PluginHelpers.LogException(
                DateTime.Now.ToString(),

                "Suprema - drawing image",

                System.Diagnostics.EventLogEntryType.Information,
                390,
                "DrawCapturedImage");

            this.actualQuality.Value = aQuality;
            Graphics graphics = this.pbImageFrame.CreateGraphics();
            Rectangle rcDraw = new Rectangle(0, 0, this.pbImageFrame.Width, this.pbImageFrame.Height);
            try
            {
                Scanner.DrawCaptureImageBuffer(graphics, rcDraw, true);
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException(
                    DateTime.Now.ToString(),
                    "DrawCapturedImage() failed, " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Information,
                    400,
                    "DrawCapturedImage");
            }
            finally
            {
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Pads or truncates to exactly 384 bytes, so the result is always 768 uppercase hex
        /// characters; for example, a 300-byte array gains 84 zero bytes. Resize replaces only the
        /// local reference, so the caller's array is not changed.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            Array.Resize(ref ba, 384);
            StringBuilder hex = new StringBuilder();
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Returns 0 only when a template is accepted, and 1 on every other path.
        /// </summary>
        public int EnrollEvent(object sender, UFScannerCaptureEventArgs e)
        {
            StringBuilder strTemp = new StringBuilder();

            UFS_STATUS nRetCode;

            byte[] ExtractTemplate = new byte[512];
            int nTmplSize;
            int nQuality;

            // Once a template has been accepted, later callbacks exit here without extracting or
            // updating the image.
            if (this.m_try_extract != true)
            {
                return 1;
            }
            if (e.FingerOn && this.m_try_extract)
            {
                PluginHelpers.LogException(
                    DateTime.Now.ToString(),

                    "EnrollEvent(), FingerOn:" + e.FingerOn + ", Extracting: " + this.m_try_extract,

                    System.Diagnostics.EventLogEntryType.Information,
                    433,
                    "EnrollEvent");

                // Resets the bar first, so a failed Extract leaves it at 0.
                SetActualQuality(0);

                nRetCode = this.m_Scanner.Extract(ExtractTemplate, out nTmplSize, out nQuality);
                if (nRetCode == UFS_STATUS.UFS_OK)
                {
                    SetActualQuality(nQuality);
                    // Capture continues and the picture is not updated. For example, quality 65
                    // against a threshold of 80 shows the message and waits for the next callback.
                    if (nQuality < this.m_quality)
                    {
                        SetStatusLabelMessage("Template Quality is too low");
                        SetActualQuality(nQuality);
                        return 1;
                    }

                    // Copies nTmplSize bytes into a zero-filled slot; any bytes left over stay
                    // zero and become padding in ByteArrayToString.
                    Array.Copy(ExtractTemplate, 0, this.m_EnrollTemplate_input[this.m_extract_num], 0, nTmplSize);
                    this.m_EnrollTemplateSize_input[this.m_extract_num] = nTmplSize;
                    this.m_extract_num++;
                    this.m_try_extract = false;
                    if (this.m_extract_num == 1)
                    {
                        // Removing the 20 s timer stops it from cutting short the 2 s success
                        // display.
                        if (stoptimer != null)
                        {
                            stoptimer.Stop();
                            stoptimer.Enabled = false;
                            stoptimer.Dispose();
                            stoptimer = null;
                        }
                        // For example, quality 85 with the default format gives ":data=<768 hex
                        // chars>:formatType=UFM_TEMPLATE_TYPE_SUPREMA:templateQuality=85:finger=<nFingerEnroll
                        // as text>;".
                        SupremaTemplate = ":data=" + ByteArrayToString(m_EnrollTemplate_input[0]) + ":formatType=" + templateFormatName + ":templateQuality=" + nQuality.ToString() + ":finger=" + nFingerEnroll + ";";
                        SetStatusLabelMessage("✓ Capture success, please remove fingerprint.");
                        timer.Enabled = true;
                        timer.Start();
                        return 0;
                    }
                }
                else
                {
                    // Extraction errors are only logged; the frame below is still shown and
                    // capture goes on.
                    string strError = "";
                    UFScanner.GetErrorString(nRetCode, out strError);
                    PluginHelpers.LogException(
                        DateTime.Now.ToString(),

                        "EnrollEvent() error - " + strError,

                        System.Diagnostics.EventLogEntryType.Information,
                        489,
                        "EnrollEvent");
                }
            }
            // Reached when no finger is on the sensor or extraction failed.
            UpdatePictureBox(this.pbImageFrame, e.ImageFrame);

            return 1;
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
            this.statusLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.instructionLabel = new System.Windows.Forms.Label();
            this.minQualityTrackBar = new System.Windows.Forms.TrackBar();
            this.requiredQuality = new System.Windows.Forms.ProgressBar();
            this.actualQuality = new System.Windows.Forms.ProgressBar();
            this.pbImageFrame = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.minQualityTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbImageFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(18, 358);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(52, 13);
            this.statusLabel.TabIndex = 33;
            this.statusLabel.Text = "Waiting...";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Lucida Sans", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Gray;
            this.label2.Location = new System.Drawing.Point(239, 335);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 14);
            this.label2.TabIndex = 32;
            this.label2.Text = "(Required)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Lucida Sans", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(240, 305);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 14);
            this.label1.TabIndex = 31;
            this.label1.Text = "(Actual)";
            // 
            // instructionLabel
            // 
            this.instructionLabel.AutoSize = true;
            this.instructionLabel.BackColor = System.Drawing.Color.Transparent;
            this.instructionLabel.Font = new System.Drawing.Font("Lucida Sans", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instructionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.instructionLabel.Location = new System.Drawing.Point(5, 8);
            this.instructionLabel.Name = "instructionLabel";
            this.instructionLabel.Size = new System.Drawing.Size(300, 27);
            this.instructionLabel.TabIndex = 30;
            this.instructionLabel.Text = "Place finger on scanner";
            // 
            // minQualityTrackBar
            // 
            this.minQualityTrackBar.BackColor = System.Drawing.Color.LightGray;
            this.minQualityTrackBar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.minQualityTrackBar.LargeChange = 20;
            this.minQualityTrackBar.Location = new System.Drawing.Point(253, 58);
            this.minQualityTrackBar.Maximum = 100;
            this.minQualityTrackBar.Minimum = 30;
            this.minQualityTrackBar.Name = "minQualityTrackBar";
            this.minQualityTrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.minQualityTrackBar.Size = new System.Drawing.Size(45, 239);
            this.minQualityTrackBar.SmallChange = 10;
            this.minQualityTrackBar.TabIndex = 28;
            this.minQualityTrackBar.TickFrequency = 5;
            this.minQualityTrackBar.Value = 80;
            this.minQualityTrackBar.Scroll += new System.EventHandler(this.minQualityTrackBar_Scroll);
            // 
            // requiredQuality
            // 
            this.requiredQuality.ForeColor = System.Drawing.Color.Chartreuse;
            this.requiredQuality.Location = new System.Drawing.Point(16, 329);
            this.requiredQuality.Name = "requiredQuality";
            this.requiredQuality.Size = new System.Drawing.Size(217, 23);
            this.requiredQuality.TabIndex = 29;
            // 
            // actualQuality
            // 
            this.actualQuality.BackColor = System.Drawing.Color.White;
            this.actualQuality.ForeColor = System.Drawing.Color.DarkGreen;
            this.actualQuality.Location = new System.Drawing.Point(16, 300);
            this.actualQuality.Name = "actualQuality";
            this.actualQuality.Size = new System.Drawing.Size(217, 23);
            this.actualQuality.TabIndex = 27;
            // 
            // pbImageFrame
            // 
            this.pbImageFrame.BackColor = System.Drawing.Color.White;
            this.pbImageFrame.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbImageFrame.Location = new System.Drawing.Point(16, 57);
            this.pbImageFrame.Name = "pbImageFrame";
            this.pbImageFrame.Size = new System.Drawing.Size(217, 240);
            this.pbImageFrame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbImageFrame.TabIndex = 26;
            this.pbImageFrame.TabStop = false;
            // 
            // SupremaCaptureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 382);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.instructionLabel);
            this.Controls.Add(this.minQualityTrackBar);
            this.Controls.Add(this.requiredQuality);
            this.Controls.Add(this.actualQuality);
            this.Controls.Add(this.pbImageFrame);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SupremaCaptureForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Suprema Finger Capture";
            this.Load += new System.EventHandler(this.SupremaCaptureForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.minQualityTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbImageFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Delegate types the cross-thread helpers use to re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void SetActualQualityCallback(int s);
        private delegate void SetStatusLabelMessageCallback(string s);
        private delegate void _UpdatePictureBox(PictureBox pbox, Bitmap image);
    }
}
