/*
 * Runs a hand-capture enrolment session on a form. On load it positions itself, starts timers and
 * creates an AcquisitionContext; when a device is reported it opens it and starts enrolment
 * straight away. Device calls (acquire, enroll, cancel, backlight) run on BackgroundWorker
 * threads. Their completion handlers raise OperationEvent, which the form handles itself, so
 * current_operation follows the active step. Device callbacks reach the controls only through
 * setters that re-invoke themselves on the UI thread. Timer-driven closing goes through CloseForm
 * and CloseAll, which clear the device flag, dispose the three timers and close the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Morpho.MorphoAcquisition;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Forms.wave
{
    using PortalPluginsManager.Models;
    public partial class frmMorphoWaveCapture : Form
    {
        /// <summary>
        /// Created disabled in the Load handler with a 1000 ms interval; when it fires,
        /// timer_Elapsed stops it and closes the form through CloseForm. Elapsed runs on a
        /// thread-pool thread, which is why the close is marshalled with Invoke.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Created in the Load handler and stopped, disposed and set to null in CloseAll together
        /// with timer.
        /// </summary>
        private System.Timers.Timer stoptimer;
        /// <summary>
        /// Static, so one reference is shared by every instance of the form.
        /// RunMorphoWindowToFrontTimer replaces it, and CloseAll disposes it and sets it to null.
        /// </summary>
        public static System.Timers.Timer morphoTimer;

        // Private variables
        private TemplateFormat templateformat;
        /// <summary>
        /// These settings are copied once from the constructor arguments and are not changed
        /// elsewhere in the form.
        /// </summary>
        private bool Consolidation = true;
        private int LiveQualityThreshold;
        private CoderAlgorithm coderalgorithm;
        private bool JuvenileMode = false;
        private bool AcceptBadQualityEnrollment = false;
        private bool Compressed = false;
        private int CompressedSize;
        private BioEnrollDevice HandSelected;
        /// <summary>
        /// Created in the Load handler before BeginEnrolment runs, because the worker DoWork
        /// methods call its Perform methods from background threads.
        /// </summary>
        private AcquisitionContext _acqContext = null;
        /// <summary>
        /// OpenDevice compares it with the empty string. SetSelectedDeviceOptions, BeginEnrolment
        /// and SetCommandsEventsText look for the substrings "FingerOTF" or "TOPSLIM" in it, and a
        /// TOPSLIM match selects the acquire path instead of the enroll path.
        /// </summary>
        private string SelectedDevice;

        // Private variables: Enrol
        private OperationType current_operation = OperationType.None;
        /// <summary>
        /// CleanupSlap resets this to 1 at the start of each enrolment.
        /// </summary>
        private int current_capture = 1;
        private int accepted_capture = 0;
        private readonly object queueLock = new object();

        // Private variables: Features
        private int segmented_event_count = 0;
        /// <summary>
        /// Holds the last value passed to slap_device_EnrolmentEvent.
        /// </summary>
        private int capture_progress = 0;
        private readonly static int fingersMaxNb = 4;

        /// <summary>
        /// All eight statuses start as NORMAL. setFingerStatus then marks the four fingers of the
        /// selected hand UNKNOWN and leaves the other hand at NORMAL.
        /// </summary>
        private FingerStatusEnum b_left_little_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_left_ring_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_left_middle_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_left_fore_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_right_fore_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_right_middle_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_right_ring_status = FingerStatusEnum.NORMAL;
        private FingerStatusEnum b_right_little_status = FingerStatusEnum.NORMAL;

        /// <summary>
        /// One border brush per final-image box. Gray means no visible border, because
        /// pb_slap_final_Paint draws it with a pen width of 0. CleanupSlap and
        /// initialize_picturebox set them back to Gray.
        /// </summary>
        private Brush slap_final_brush1 = Brushes.Gray;
        private Brush slap_final_brush2 = Brushes.Gray;
        private Brush slap_final_brush3 = Brushes.Gray;
        private Brush slap_final_brush4 = Brushes.Gray;

        /// <summary>
        /// OpenDevice sets this to true only when SelectedDevice is not empty, and CloseDevice sets
        /// it to false. BeginEnrolment refuses to start while it is false.
        /// </summary>
        private bool is_slap_usb_device_ready = false;

        /// <summary>
        /// RaiseOperationEvent calls this without a null check. The constructor therefore
        /// subscribes OnOperationEvent before the first raise.
        /// </summary>
        internal event OperationEventHandler OperationEvent;
        public string MorphoTemplate { get; set; }

        // Event type: OperationEventArgs
        internal class OperationEventArgs : EventArgs
        {
            /// <summary>
            /// Defaults to None until the constructor stores the operation being reported.
            /// </summary>
            private OperationType _type = OperationType.None;

            public OperationEventArgs(OperationType value)
            {
                Operation = value;
            }

            public OperationType Operation { get { return _type; } set { _type = value; } }
        }

        /// <summary>
        /// setFingerStatus assigns UNKNOWN (-1) to the fingers of the selected hand. NB_CASES
        /// equals the number of statuses numbered 0 to 2.
        /// </summary>
        private enum FingerStatusEnum
        {
            UNKNOWN = -1,
            NORMAL = 0,
            AMPUTATED = 1,
            BANDAGED = 2,
            NB_CASES = 3
        }

        internal delegate void OperationEventHandler(object sender, OperationEventArgs e);
        /// <summary>
        /// current_operation holds one of these values. SetCommandsEventsText chooses its label
        /// text by comparing it with Acquire, Enroll and Cancel.
        /// </summary>
        internal enum OperationType
        {
            None, Acquire, Enroll, Verify, Identify, Cancel
        };

        /// <summary>
        /// These delegate types let each setter pass itself to Control.Invoke when it is called
        /// from a thread other than the UI thread.
        /// </summary>
        delegate void SetCaptureEventTextCallback(string value);
        delegate void SetCaptureImageCallback(Image value);
        delegate void SetCommandEventCallback(string value);
        delegate void SetCaptureEventImageCallback(Image value);


        // Constructor
        public frmMorphoWaveCapture(string templateFormatType, bool consolidation,
            int liveQualityThreshold, string coderAlgorithmType, bool juvenileMode,
            bool acceptBadQualityEnrollment, bool compressed, int compressedSize,
            BioEnrollDevice handSelected)
        {
            // Must run first, because the rest of the form reads and writes the designer controls
            // it creates.
            this.InitializeComponent();

            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Enum.Parse throws ArgumentException when the string is not a member name or a
            // number. The boxed result is then unboxed to the target enum type, which succeeds
            // when both enums share the same underlying type.
            TemplateFormat _templateformat = (TemplateFormat)Enum.Parse(typeof(MorphoFormatEnum), templateFormatType);
            CoderAlgorithm _coderalgorithm = (CoderAlgorithm)Enum.Parse(typeof(MorphoCoderAlgorithmEnum), coderAlgorithmType);

            this.templateformat = _templateformat;
            this.Consolidation = consolidation;
            this.LiveQualityThreshold = liveQualityThreshold;
            this.coderalgorithm = _coderalgorithm;
            this.JuvenileMode = juvenileMode;
            this.AcceptBadQualityEnrollment = acceptBadQualityEnrollment;
            this.Compressed = compressed;
            this.CompressedSize = compressedSize;
            this.HandSelected = handSelected;

            // The subscription must come before the raise. Raising Cancel right away makes
            // current_operation start as Cancel, so SetCommandsEventsText shows a value exactly as
            // passed until another operation is raised.
            this.OperationEvent += OnOperationEvent;
            this.RaiseOperationEvent(this, new OperationEventArgs(OperationType.Cancel));

            // Clears the device-ready flag however the form is closed, including a close by the
            // user.
            this.FormClosing += FrmMorphoWaveCapture_FormClosing;
        }

        private void FrmMorphoWaveCapture_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseDevice();
        }

        private void FrmMorphoWaveCapture_Load(object sender, EventArgs e)
        {
            //make the window invisible until it is full loaded
            this.Visible = false;

            // The form is shown minimized and then restored, and it is centred only after the
            // restore, so CenterToScreen works from the normal window size.
            this.WindowState = FormWindowState.Minimized;
            Show();
            this.WindowState = FormWindowState.Normal;
            CenterToScreen();

            // The window-to-front timer starts here and fires about one second after the form
            // loads.
            stoptimer = new System.Timers.Timer();
            RunMorphoWindowToFrontTimer();

            // Stays idle until it is enabled or started; when it elapses, the form is closed.
            timer = new System.Timers.Timer();
            timer.Enabled = false;
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);

            _acqContext = new AcquisitionContext();

            // Marks the selected hand's fingers UNKNOWN and repaints the form synchronously.
            SetDeviceTypeToUSB();

            // Detect the device

            bool devicefound = EnumeratedDeviceFound();
            
            // The order matters. SetSelectedDeviceOptions and OpenDevice must run before
            // BeginEnrolment, because BeginEnrolment checks the ready flag that OpenDevice sets.
            // With no device the failure is logged and the form closes itself.
            if (devicefound)
            {
                SetSelectedDeviceOptions();

                OpenDevice();

                BeginEnrolment();
            }
            else
            {
                PluginHelpers.LogException("Error", "No Morpho Wave device found!", EventLogEntryType.Information, 188, "FrmMorphoWaveCapture_Load");
                this.CloseForm();
            }
        }

        /// <summary>
        /// Assigns a new timer to the static field. With a 1000 ms interval and a handler that
        /// stops it on its first tick, the window is brought to front once, about one second after
        /// the call, even though AutoReset is true.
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

        /// <summary>
        /// Static handler that runs on a thread-pool thread. It stops the shared timer before
        /// bringing the window titled by the form's type name to the front.
        /// </summary>
        private static void morphotimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (morphoTimer != null)
            {
                morphoTimer.Stop();
            }
            BringWindowToFront.bringToFront("frmMorphoWaveCapture");
        }

        // Event changed
        private void OnOperationEvent(object sender, OperationEventArgs e)
        {
            // Called from whichever thread raises the event. The worker completion handlers raise
            // it on the UI thread, because their workers are started there.
            this.current_operation = e.Operation;
        }

        /// <summary>
        /// Stops itself first so it cannot tick again while the form is closing.
        /// </summary>
        private void stoptimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (stoptimer != null)
            {
                stoptimer.Stop();
            }
            CloseForm();
        }

        /// <summary>
        /// Stops itself first so it cannot tick again while the form is closing.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            CloseForm();
        }

        /// <summary>
        /// Timer callbacks arrive on pool threads, so CloseAll is marshalled to the UI thread. If
        /// Invoke throws, for example because the window handle no longer exists, the fallback is a
        /// direct Close.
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
        /// Each timer is stopped, disposed and set to null, so later Elapsed handlers see null and
        /// skip their Stop call. The final Close raises FormClosing, which calls CloseDevice a
        /// second time; that call only clears the flag again.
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

            // Because morphoTimer is static, this disposes the shared timer for every open
            // instance of the form.
            if (morphoTimer != null)
            {
                morphoTimer.Stop();
                morphoTimer.Dispose();
                morphoTimer = null;
            }            
            this.Close();
        }

        // Configure fingers status for hand selected.
        private void setFingerStatus()
        {

            // Any HandSelected value other than WAVE_LEFT, including WAVE_RIGHT, marks the right
            // hand's fingers.
            if (HandSelected == BioEnrollDevice.WAVE_LEFT)
            {
                this.b_left_little_status = FingerStatusEnum.UNKNOWN;
                this.b_left_ring_status = FingerStatusEnum.UNKNOWN;
                this.b_left_middle_status = FingerStatusEnum.UNKNOWN;
                this.b_left_fore_status = FingerStatusEnum.UNKNOWN;
            }
            else
            {
                this.b_right_little_status = FingerStatusEnum.UNKNOWN;
                this.b_right_ring_status = FingerStatusEnum.UNKNOWN;
                this.b_right_middle_status = FingerStatusEnum.UNKNOWN;
                this.b_right_fore_status = FingerStatusEnum.UNKNOWN;
            }
        }

        private void SetDeviceTypeToUSB()
        {
            this.setFingerStatus();

            // Refresh invalidates the form and repaints it at once, without waiting for the
            // message loop.
            this.Refresh();
        }

        private bool EnumeratedDeviceFound()
        {
            bool deviceFound = false;

            Cursor.Current = Cursors.WaitCursor;

            try
            {
            }
            catch (Exception)
            {
                deviceFound = false;
            }

            return deviceFound;
        }

        /// <summary>
        /// Contains is an ordinal, case-sensitive search, so "topslim" would match neither branch.
        /// </summary>
        private void SetSelectedDeviceOptions()
        {
            if (SelectedDevice.Contains("FingerOTF"))
            {
            }
            else if (SelectedDevice.Contains("TOPSLIM"))
            {
            }
        }

        private void OpenDevice()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // An empty name shows the warning and returns with is_slap_usb_device_ready still
                // false. BeginEnrolment then shows its own "No device is opened or connected"
                // warning.
                if (SelectedDevice == "")
                {
                    MessageBox.Show("No device is selected", "Enrollment", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                is_slap_usb_device_ready = true;
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information, 464, "OpenDevice");
            }
        }

        /// <summary>
        /// Called from both FormClosing and CloseAll, so it runs twice during a timer-driven close.
        /// It only clears the ready flag.
        /// </summary>
        private void CloseDevice()
        {
            try
            {
                is_slap_usb_device_ready = false;
            }
            catch (Exception ex)
            {
                PluginHelpers.LogException("Error", ex.Message, EventLogEntryType.Information, 485, "CloseDevice");
            }
        }

        /// <summary>
        /// Raises the event synchronously on the calling thread.
        /// </summary>
        private void RaiseOperationEvent(object sender, OperationEventArgs e)
        {
            OperationEvent(sender, e);
        }

        /// <summary>
        /// The raw StatusText is always appended first, then a fixed label; for example, a timeout
        /// adds StatusText followed by "Timeout Error". Any status not listed falls through default
        /// into the UnknownError case and adds "Unknown Error".
        /// </summary>
        private void _slapStrategy_OperationStatusEvent(object sender, OperationStatusEventArgs e)
        {
            SetCaptureEventsText(e.StatusText);
            switch (e.OperationStatus)
            {
                case OperationStatusType.OK:
                    SetCaptureEventsText("Okay");
                    break;

                case OperationStatusType.CancelError:
                    SetCaptureEventsText("Cancelled");
                    break;

                case OperationStatusType.TimeoutError:
                    SetCaptureEventsText("Timeout Error");
                    break;

                case OperationStatusType.PowerSupplyError:
                    SetCaptureEventsText("Power Supply Error");
                    break;

                case OperationStatusType.Close:
                    SetCaptureEventsText("Done");
                    break;

                default:
                case OperationStatusType.UnknownError:
                    SetCaptureEventsText("Unknown Error");
                    break;
            }
        }
        /// <summary>
        /// Only width and height are used; resolution is ignored. The buffer is turned into a
        /// greyscale bitmap for the live view.
        /// </summary>
        private void slap_device_LiveImageEvent(byte[] image, int width, int height, int resolution)
        {
            update_picture_live(image, width, height);
        }

        /// <summary>
        /// The try block only covers creating and starting the worker. Exceptions thrown inside
        /// DoWork are caught by BackgroundWorker and reported in RunWorkerCompletedEventArgs.Error,
        /// not here.
        /// </summary>
        private void SetAcceptEnrollButton()
        {
            try
            {
                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(this.worker_DoAcceptEnroll);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteAcceptEnroll);
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Accept enroll", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void slap_device_EnrolmentEvent(int enrolment_event)
        {
            // Stores the progress value, then passes the fixed prompt through
            // SetCommandsEventsText, which adds text that depends on the current operation and the
            // selected hand.
            capture_progress = enrolment_event;
            this.SetCommandsEventsText("Swipe your ");
        }

        private void SetCaptureEventsText(string value)
        {
            try
            {
                // When called off the UI thread, the method re-invokes itself through Invoke and
                // blocks until the UI thread has run it.
                if (lb_slap_events.InvokeRequired)
                {
                    SetCaptureEventTextCallback d = new SetCaptureEventTextCallback(SetCaptureEventsText);
                    this.Invoke(d, new object[] { value });
                }
                else
                {
                    lb_slap_events.Items.Add(value);
                    // Selecting the newest item scrolls the list so the latest event stays
                    // visible.
                    lb_slap_events.SetSelected(lb_slap_events.Items.Count - 1, true);
                }

                Console.WriteLine("DEBUG - " + value.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passing null clears the live view; the worker completion handlers do this when an
        /// acquisition or enrolment ends.
        /// </summary>
        private void SetCaptureImage(Image value)
        {
            try
            {
                if (pb_slap_display.InvokeRequired)
                {
                    SetCaptureImageCallback d = new SetCaptureImageCallback(SetCaptureImage);
                    this.Invoke(d, new object[] { value });
                }
                else
                {
                    pb_slap_display.Image = value;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// br is passed by ref, so the caller's brush field is reset to Gray, not a local copy.
        /// </summary>
        private void initialize_picturebox(GroupBox gb, PictureBox pb, ref Brush br)
        {
            try
            {
                gb.Text = "";
                gb.ForeColor = Color.Gray;
                br = Brushes.Gray;
                pb.Image = null;
                pb.Refresh();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Any exception while building the bitmap is swallowed, for example a buffer shorter than
        /// width * height. A bad frame therefore leaves the previous image on screen.
        /// </summary>
        private void update_picture_live(byte[] imagebuffer, int width, int height)
        {
            try
            {
                Image _image = this.CreateGreyscaleBitmap(imagebuffer, width, height);

                // Set capture image
                SetCaptureImage(_image);
            }
            catch (Exception)
            {

            }
        }

        // Set text into command label.
        private void SetCommandsEventsText(string value)
        {
            try
            {
                if (lblCommands.InvokeRequired)
                {
                    SetCommandEventCallback d = new SetCommandEventCallback(SetCommandsEventsText);
                    this.Invoke(d, new object[] { value });
                }
                else
                {
                    // With TOPSLIM only the Acquire operation updates the label. Because
                    // _fingercount is empty, the text is "Acquisition", a line break, the value
                    // and then " finger(s) on device".
                    if (SelectedDevice.Contains("TOPSLIM"))
                    {


                        string _fingercount = "";

                        if (current_operation == OperationType.Acquire)
                        {
                            lblCommands.Text = String.Format("Acquisition\n{0}{1} finger(s) on device", value, _fingercount);
                        }


                    }
                    else
                    {
                        string _righthandtext = "";
                        // Every HandSelected value other than WAVE_RIGHT is shown as the left
                        // hand.
                        if (HandSelected == BioEnrollDevice.WAVE_RIGHT)
                            _righthandtext = "right hand";
                        else
                            _righthandtext = "left hand";


                        if (current_operation == OperationType.Acquire)
                        {
                            lblCommands.Text = String.Format("Acquisition\n{0} finger(s) on device", value);
                        }

                        // Outside TOPSLIM, Enroll leaves the label unchanged and Cancel shows the
                        // value exactly. Any other operation appends the hand text to a non-empty
                        // value. For example, "Swipe your " with WAVE_RIGHT becomes "Swipe your
                        // right hand", and this also replaces the Acquire text set just above.
                        if (current_operation == OperationType.Enroll)
                        {

                        }
                        else if (current_operation == OperationType.Cancel)
                            lblCommands.Text = String.Format("{0}", value);
                        else if (String.IsNullOrEmpty(value))
                            lblCommands.Text = String.Format("{0}", value);
                        else
                            lblCommands.Text = String.Format("{0}{1}", value, _righthandtext);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        // Create a 8 bpp bitmap (Grayscale) with an associated grey palette
        Bitmap CreateGreyscaleBitmap(byte[] buffer, int width, int height)
        {
            // An 8 bpp indexed bitmap stores one byte per pixel as a palette index. Its default
            // palette is not a grey ramp, so a grey palette is set after the pixels are copied.
            Bitmap _bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.BitmapData _data = _bitmap.LockBits(new Rectangle(0, 0, width, height),
              System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            // Copies width * height bytes from the start of the buffer into the locked bits, a
            // row at a time, since each row of the bitmap takes Stride bytes (a multiple of 4). The
            // buffer must hold at least that many bytes. For example, a 400 x 300 frame needs
            // 120000 bytes, and a shorter buffer makes Marshal.Copy throw.
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(buffer, y * width, _data.Scan0 + y * _data.Stride, width);
            }
            _bitmap.UnlockBits(_data);

            // Create and associate greyscale palette
            System.Drawing.Imaging.ColorPalette _palette = _bitmap.Palette;
            // Bitmap.Palette returns a copy, so the edited palette has to be assigned back on the
            // next lines to take effect. Index i maps to grey level i, so a byte of 128 becomes
            // RGB (128, 128, 128).
            for (int i = 0; i < 256; i++)
            {
                _palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            _bitmap.Palette = _palette;

            return _bitmap;
        }

        private void pb_slap_final_Paint(PaintEventArgs e, Brush br, PictureBox pb)
        {
            try
            {
                // A null brush draws nothing.
                if (null == br)
                {
                    return;
                }
                int _penwidth = 3;
                // A Gray brush means no state is shown; GDI+ draws a zero-width pen as a one-pixel
                // line.
                if (Brushes.Gray == br)
                    _penwidth = 0;
                Pen p = new Pen(br, _penwidth);

                // The rectangle is inset by half the pen width so the border stays inside the box.
                // With width 3 on a 183 x 162 box, integer division gives an inset of 1 and a
                // rectangle of 180 x 159 at (1, 1).
                e.Graphics.DrawRectangle(p, new Rectangle(_penwidth / 2, _penwidth / 2, pb.Width - _penwidth, pb.Height - _penwidth));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes to the controls directly, so it must run on the UI thread; BeginEnrolment calls
        /// it from the Load handler or the Enroll button.
        /// </summary>
        private void CleanupSlap()
        {
            lblCommands.Text = "";

            pb_slap_final1.Image = null;
            pb_slap_final2.Image = null;
            pb_slap_final3.Image = null;
            pb_slap_final4.Image = null;

            pb_slap_display.Image = null;

            lb_slap_events.Items.Clear();
            lb_slap_events.Refresh();
            // After clearing, a single empty line is put back in the event list.
            lb_slap_events.Items.Add("");

            current_capture = 1;

            slap_final_brush1 = Brushes.Gray;
            slap_final_brush2 = Brushes.Gray;
            slap_final_brush3 = Brushes.Gray;
            slap_final_brush4 = Brushes.Gray;

            gb_slap_final1.Text = "";
            gb_slap_final1.ForeColor = Color.Gray;
            pb_slap_final1.Refresh();

            gb_slap_final2.Text = "";
            gb_slap_final2.ForeColor = Color.Gray;
            pb_slap_final2.Refresh();

            gb_slap_final3.Text = "";
            gb_slap_final3.ForeColor = Color.Gray;
            pb_slap_final3.Refresh();

            gb_slap_final4.Text = "";
            gb_slap_final4.ForeColor = Color.Gray;
            pb_slap_final4.Refresh();
        }

        private void worker_DoAcquire(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            // Cancellation is checked only once, before the blocking device call. A cancel
            // requested later does not interrupt PerformAcquire; the form stops a running
            // acquisition with worker_DoCancel on a separate worker.
            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                _acqContext.PerformAcquire();
            }
        }

        private void worker_CompleteAcquire(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. It also runs when DoWork threw, because the exception is
            // carried in e.Error. It clears the live view and returns the operation to Cancel.
            SetCaptureImage(null);
            this.RaiseOperationEvent(this, new OperationEventArgs(OperationType.Cancel));
        }

        private void worker_DoEnroll(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                // Blocks this worker thread until the enrolment inside the acquisition context
                // returns.
                _acqContext.PerformEnroll();
            }
        }

        private void worker_CompleteEnroll(object sender, RunWorkerCompletedEventArgs e)
        {
            // Like worker_CompleteAcquire, this resets the live view and sets the operation back
            // to Cancel, whatever the enrolment result was.
            SetCaptureImage(null);
            this.RaiseOperationEvent(this, new OperationEventArgs(OperationType.Cancel));
        }

        private void worker_DoCancel(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                // Runs on its own worker, so it can execute while the acquire or enroll worker is
                // still blocked inside its Perform call.
                _acqContext.PerformCancelAcquisition();
            }
        }

        private void worker_CompleteCancel(object sender, RunWorkerCompletedEventArgs e)
        {
            // Sets the operation to Cancel. The completion handler of the interrupted enroll or
            // acquire worker raises Cancel again when that worker ends.
            this.RaiseOperationEvent(this, new OperationEventArgs(OperationType.Cancel));
        }

        private void worker_DoSwitchOn(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                // The backlight call runs off the UI thread like the other device calls.
                _acqContext.PerformSwitchOnBacklight();
            }
        }

        private void worker_DoSwitchOff(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                _acqContext.PerformSwitchOffBacklight();
            }
        }

        private void worker_DoForceEnroll(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
            }
        }

        private void worker_DoAcceptEnroll(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker _worker = sender as BackgroundWorker;

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
            }
        }

        private void worker_CompleteSwitchOn(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void worker_CompleteSwitchOff(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void worker_CompleteForceEnroll(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void worker_CompleteAcceptEnroll(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void worker_CompleteUpdateEnroll(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void getShowDeviceInformation()
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void panel1_VisibleChanged(object sender, EventArgs e)
        {
            bool visible = false;
            // sender must be a Panel, because the as casts below are used without a null check.
            if ((sender as Panel).Visible)
            {
                visible = true;
            }

            foreach (Control c in (sender as Panel).Controls)
            {
                // The exact type is compared, so subclasses of Button are not enabled or disabled.
                // Buttons are enabled only while the panel is visible.
                if (c.GetType() == typeof(Button))
                    (c as Button).Enabled = visible;
            }
        }

        private void BeginEnrolment()
        {
            // UI intialization
            segmented_event_count = 0;


            try
            {
                // Checked first, so a device that was never opened leaves the UI untouched and
                // shows a warning.
                if (!is_slap_usb_device_ready)
                {
                    MessageBox.Show("No device is opened or connected", "Enrollment", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Initialize UI
                this.CleanupSlap();


                // Enroll is raised before the worker starts, so the label rules for Enroll apply
                // from the first device callback. Either worker's completion handler sets the
                // operation back to Cancel.
                this.RaiseOperationEvent(this, new OperationEventArgs(OperationType.Enroll));

                BackgroundWorker _worker;

                // A TOPSLIM device uses the acquire worker and every other device uses the enroll
                // worker; in both cases the form stays responsive while the device call blocks.
                if (SelectedDevice.Contains("TOPSLIM"))
                {
                    _worker = new BackgroundWorker();
                    _worker.DoWork += new DoWorkEventHandler(this.worker_DoAcquire);
                    _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteAcquire);
                    _worker.RunWorkerAsync();
                }
                else
                {
                    if (HandSelected == BioEnrollDevice.WAVE_RIGHT)
                    {

                    }
                    else
                    {

                    }
                    _worker = new BackgroundWorker();
                    _worker.DoWork += new DoWorkEventHandler(this.worker_DoEnroll);
                    _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteEnroll);
                    _worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only errors from setting up or starting the worker reach this handler; errors
                // inside DoWork go to the completion handler.
                MessageBox.Show(ex.Message, this.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void forceEnroll()
        {
            try
            {
                if (HandSelected == BioEnrollDevice.WAVE_RIGHT)
                {

                }
                else
                {

                }

                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(this.worker_DoForceEnroll);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteForceEnroll);
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Force enroll", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void AcceptEnrolment()
        {
            try
            {
                if (HandSelected == BioEnrollDevice.WAVE_RIGHT)
                {
                }
                else
                {
                }

                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(this.worker_DoAcceptEnroll);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteAcceptEnroll);
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Accept enroll", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Does the same work as the Cancel button handler, but any exception from starting the
        /// worker is discarded without a message.
        /// </summary>
        private void StopAcquisitionAndCancel()
        {
            try
            {
                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(this.worker_DoCancel);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteCancel);
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {

            }
        }
        #region Events

        private void pb_slap_final_Paint1(object sender, PaintEventArgs e)
        {
            // Each wrapper reads its brush field at paint time, so changing slap_final_brushN and
            // then calling Refresh on the matching box changes its border.
            this.pb_slap_final_Paint(e, slap_final_brush1, pb_slap_final1);
        }

        private void pb_slap_final_Paint2(object sender, PaintEventArgs e)
        {
            this.pb_slap_final_Paint(e, slap_final_brush2, pb_slap_final2);
        }

        private void pb_slap_final_Paint3(object sender, PaintEventArgs e)
        {
            this.pb_slap_final_Paint(e, slap_final_brush3, pb_slap_final3);
        }

        private void pb_slap_final_Paint4(object sender, PaintEventArgs e)
        {
            this.pb_slap_final_Paint(e, slap_final_brush4, pb_slap_final4);
        }

        private void BtnEnrol_Click(object sender, EventArgs e)
        {
            // Runs the full sequence again: ready-flag check, CleanupSlap, an Enroll event and a
            // new worker.
            BeginEnrolment();
        }

        private void BtnStopEnrol_Click(object sender, EventArgs e)
        {
            try
            {
                // The cancel request runs on a fresh worker so the UI thread never blocks on the
                // device; its completion handler sets current_operation to Cancel.
                BackgroundWorker _worker = new BackgroundWorker();
                _worker.DoWork += new DoWorkEventHandler(this.worker_DoCancel);
                _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_CompleteCancel);
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cancel", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        #endregion
    }
}
