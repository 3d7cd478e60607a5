/*
 * Lists the DirectShow video input devices, shows a live preview from the chosen one, and reports
 * the result to callers through ImageCaptured as "data=<value>:statusMsg=<text>;". Load fills the
 * device combo box and starts capture at once when exactly one device exists; the capture button
 * toggles capture on and off, and each stop encodes the current preview frame as base64 JPEG. Save
 * freezes the preview, encodes it if capture is still running, and closes; Cancel overwrites the
 * result with a cancellation status. Frames come in on the device's worker thread and the window
 * timer ticks on a thread-pool thread, so UI changes from either are marshalled with Invoke or
 * BeginInvoke.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using PortalPluginsManager.Properties;
using PortalPluginsManager.Utils;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PortalPluginsManager
{
    public partial class frmWebCamCapture : Form
    {
        /// <summary>
        /// Enumerated once in Load. Combo items are added in the same order, so a combo index is
        /// also an index into this collection, which startCapture relies on.
        /// </summary>
        FilterInfoCollection captureDevices;
        VideoCaptureDevice videoCaptureDevice;
        /// <summary>
        /// Static, so every instance of the form shares it. It has no SynchronizingObject, so its
        /// Elapsed handler runs on a thread-pool thread.
        /// </summary>
        public static System.Timers.Timer windowTimer;
        public static System.Timers.Timer recordingTimer;
        /// <summary>
        /// Holds the default error status until a stop, a save or a cancel replaces it.
        /// </summary>
        public string ImageCaptured { get; set; }
        private bool capturing = false;
        private bool recIcon = false;
        /// <summary>
        /// Set only by Save. Once it is true, the frame handler stops replacing the preview, which
        /// freezes the image that gets encoded.
        /// </summary>
        private bool pictureTaken = false;

        public frmWebCamCapture()
        {
            InitializeComponent();
            // Register the closing handler
            this.FormClosing += new FormClosingEventHandler(this.FrmWebCamCapture_FormClosing);
        }

        public void RunWindowToFrontTimer()
        {
            windowTimer = new System.Timers.Timer();
            windowTimer.Enabled = true;
            windowTimer.Interval = 2000;
            windowTimer.AutoReset = true;
            windowTimer.Elapsed += windowTimer_Elapsed;
            windowTimer.Start();
        }

        /// <summary>
        /// The handler stops the timer on its first tick, so although AutoReset is true it runs
        /// once, about 2000 ms after Load. Because this is not the UI thread, the button is enabled
        /// through btnCaptureStateUpdate. With a single device, this is the point where the capture
        /// button becomes usable.
        /// </summary>
        private void windowTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (windowTimer != null)
            {
                windowTimer.Stop();
            }
            BringWindowToFront.bringToFront("Image Capture");

            // If there is only 1 webcam device - enable the capture button
            if (cbCameraDevice.Items.Count == 1)
            {
                btnCaptureStateUpdate(true);
            }
        }

        /// <summary>
        /// Toggles on each 1000 ms tick, so the icon spends one second in each state. The timer's
        /// SynchronizingObject raises it on the UI thread.
        /// </summary>
        private void recordingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!recIcon)
            {
                recIcon = true;
                btnCapture.BackgroundImage = Resources.cam_shutter_rec_512;
            }
            else
            {
                recIcon = false;
                btnCapture.BackgroundImage = Resources.cam_shutter_512;
            }
        }

        /// <summary>
        /// Stops a running device so its worker thread ends with the form, and empties the device
        /// list.
        /// </summary>
        private void FrmWebCamCapture_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (videoCaptureDevice != null)
            {
                if (videoCaptureDevice.IsRunning)
                {
                    videoCaptureDevice.Stop();
                }
            }
            captureDevices.Clear();
        }

        /// <summary>
        /// The form has no border (FormBorderStyle.None), so a one-pixel black outline is drawn
        /// around the client area instead.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        private void FrmWebCamCapture_Load(object sender, EventArgs e)
        {
            // Work around for 'turning off' webcam indicator light upon launch
            WindowState = FormWindowState.Minimized;
            Show();
            WindowState = FormWindowState.Normal;

            // Build Image Capture window again in foreground
            RunWindowToFrontTimer();

            // Timer to display and make the REC icon flash: it starts with the capture, and ticks
            // on this form's UI thread.
            recordingTimer = new System.Timers.Timer();
            recordingTimer.Enabled = false;
            recordingTimer.SynchronizingObject = this;
            recordingTimer.Interval = 1000;
            recordingTimer.AutoReset = true;
            recordingTimer.Elapsed += recordingTimer_Elapsed;

            // This status is returned when no device exists or the form closes without a
            // successful stop or a cancel.
            ImageCaptured = "data=0:statusMsg=Error - Unknown Failure;";
            captureDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            bool defaultCameraSelected = false;
            int index = 0;
            foreach (FilterInfo AvailableDevice in captureDevices)
            {
                // When several device names equal the trimmed DefaultCamera setting, each match
                // overwrites SelectedIndex, so the last one wins.
                cbCameraDevice.Items.Add(AvailableDevice.Name);
                // If there is a default webcam configured in settings use that one
                if (AvailableDevice.Name == PluginHelpers.setOrGetSettingElseCreateWithDefaults("DefaultCamera", false, null).Trim())
                {
                    cbCameraDevice.SelectedIndex = index;
                    defaultCameraSelected = true;
                }
                index++;
            }
            videoCaptureDevice = new VideoCaptureDevice();

            // If there is only 1 webcam device - automatically bring up the webcam panel
            if (cbCameraDevice.Items.Count == 1)
            {
                // With one device, capture starts at once. The capture button stays disabled until
                // the window timer's tick enables it.
                cbCameraDevice.SelectedIndex = 0;
                BtnCapture_Click(this, null);
            }        // If there are multiple webcam devices show combo box to allow user to select which device to use
            else
            {
                if (captureDevices.Count > 0)
                {
                    if (!defaultCameraSelected)
                    {
                        cbCameraDevice.SelectedIndex = 0; // Selects the first element by default
                    }
                    btnCaptureStateUpdate(true);
                }
                else
                {
                    MessageBox.Show("There is no device available to capture from!", "No Capture Device",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Closing here leaves ImageCaptured at its "Unknown Failure" default.
                    CloseForm();
                }
            }
        }

        private void BtnCapture_Click(object sender, EventArgs e)
        {
            if (!capturing)
            {
                startCapture();
            }
            else if (capturing)
            {
                stopCapture();
            }
        }

        private void startCapture()
        {
            capturing = true;
            recordingTimer.Start();
            // A new device object is built on every start from the moniker of the selected combo
            // entry.
            videoCaptureDevice = new VideoCaptureDevice(captureDevices[cbCameraDevice.SelectedIndex].MonikerString);
            videoCaptureDevice.NewFrame += new NewFrameEventHandler(FinalFrame_NewFrame);
            videoCaptureDevice.Start();
        }

        private void stopCapture()
        {
            capturing = false;
            recordingTimer.Stop();
            btnCapture.BackgroundImage = Resources.cam_shutter_512;
            try
            {
                // A failure here only writes its stack trace to the console, so ImageCaptured
                // keeps its previous value.
                ProcessCapturedImage();
            }
            catch (Exception ex)
            {
                Console.Write(ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Runs on the capture device's worker thread. The frame bitmap belongs to the device and
        /// is reused after the handler returns, hence the clone. The clone is shown on the UI
        /// thread, and the frame it replaces is released.
        /// </summary>
        private void FinalFrame_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            if (!pictureTaken)
            {
                Bitmap frame = (Bitmap)eventArgs.Frame.Clone();
                BeginInvoke((MethodInvoker)(() =>
                {
                    Image previous = pbImage.Image;
                    pbImage.Image = frame;
                    previous?.Dispose();
                }));
            }
        }

        // Stop frame capturing and save generated bitmap
        private void ProcessCapturedImage()
        {
            // Stopping first means no more frames replace the preview while it is cloned. Clearing
            // the field lets FormClosing skip the device, and startCapture always creates a fresh
            // one.
            if (videoCaptureDevice.IsRunning)
            {
                videoCaptureDevice.Stop();
            }
            videoCaptureDevice = null;

            // If no frame has been shown yet, pbImage.Image is null and Clone throws. Both callers
            // catch that exception.
            Bitmap bitmap = (Bitmap)pbImage.Image.Clone();
            convertBitmapToBase64(bitmap);
        }

        private void convertBitmapToBase64(Bitmap bitmap)
        {
            MemoryStream m = new MemoryStream();
            bitmap.Save(m, ImageFormat.Jpeg);
            byte[] capturedImageAsByteArray = m.ToArray();
            string capturedImageAsBase64String = Convert.ToBase64String(capturedImageAsByteArray);
            // Base64 text never contains ':' or ';', so those characters safely separate the
            // fields, e.g. "data=<base64>:statusMsg=Success;".
            ImageCaptured = "data=" + capturedImageAsBase64String + ":statusMsg=Success;";
        }


        private void convertBase64ImageToByteArray(string capturedImageAsBase64String)
        {
            byte[] bytes = Convert.FromBase64String(capturedImageAsBase64String);
            Image image;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                image = Image.FromStream(ms);
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Set before processing so that frames from the worker thread stop replacing the
            // preview before it is cloned.
            pictureTaken = true;
            // When capture is already stopped, nothing is re-encoded. ImageCaptured keeps the
            // Success value from that earlier stop, or the default status.
            if (capturing)
            {
                capturing = false;
                recordingTimer.Stop();
                btnCapture.BackgroundImage = Resources.cam_shutter_512;
                try
                {
                    ProcessCapturedImage();

                }
                catch (Exception ex)
                {
                    // Log - exception
                    PluginHelpers.LogException(DateTime.Now.ToString(),"Error: " + ex.StackTrace.ToString(), EventLogEntryType.Information, 272, "BtnSave_Click");
                    // The JPEG data is replaced by 0 and the exception message is carried in
                    // statusMsg.
                    ImageCaptured = "data=0:statusMsg=Error - " + ex.Message + ";";
                }
                
            }
            CloseForm();
        }

        private void CloseForm()
        {
            try
            {
                // Invoke runs Close on the UI thread, so this method can be called from any
                // thread. Any exception is logged and not rethrown.
                this.Invoke((MethodInvoker)(() => { Close(); }));
            }
            catch (Exception ex)
            {
                // Log - exception
                PluginHelpers.LogException(DateTime.Now.ToString(), "Webcam Error: " + ex.StackTrace.ToString(), EventLogEntryType.Information, 295, "CloseForm");
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (capturing)
            {
                // stopCapture may set a Success result; the next line overwrites it, so Cancel
                // always reports the cancellation status.
                stopCapture();
            }
            ImageCaptured = "data=0:statusMsg=Error - Image capture cancelled;";
            CloseForm();
        }

        // Bring capture image button
        private void btnCaptureStateUpdate(bool value)
        {
            MethodInvoker update = () => { btnCapture.Enabled = value; };
            // Invoke requires a window handle. CreateControl forces the handle into existence when
            // this is called before the form has been shown.
            if (!this.IsHandleCreated)
            {
                this.CreateControl();
            }
            this.Invoke(update);
        }

        /// <summary>
        /// The designer layout hides this button. A chosen file that exists becomes the preview
        /// image.
        /// </summary>
        private void BtnSelectImage_Click(object sender, EventArgs e)
        {
            string imageLocation = null;

            OpenFileDialog ofd = new OpenFileDialog()
            {
                Title = "Find Image File",
                Filter = "Image files|*.jpg|*.jpeg|*.png|*.bmp"
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                imageLocation = ofd.FileName;
            }

            // Get Image 
            if (imageLocation != null && File.Exists(imageLocation))
            {
                pbImage.Image = new Bitmap(imageLocation);
            }

        }

    }
}
