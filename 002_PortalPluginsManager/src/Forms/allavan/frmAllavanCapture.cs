/*
 * Runs a fingerprint enrollment window for one finger and device. It marks the finger on a hand
 * picture, starts a worker thread that hands this form to EnrollandVerifyWithPresDetFeedback, and
 * turns the results of that work into the AllavanTemplate string. Handlers may be called from the
 * worker or from timer threads, so changes to the text and the preview are marshalled onto the UI
 * thread. Raw sensor frames are bordered, transposed, demosaiced and greyed before being scaled
 * into the preview box. The m_bStayIn flags and m_bClosingApp are the state shared with that work:
 * CloseAll clears the flags and sets m_bClosingApp before it joins the worker and closes.
 */
using PortalPluginsManager.Utils;
using PortalPluginsManager.Models;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using VCOMBiometrics;
using VCOMWrapper;
using static PortalPluginsManager.Utils.PluginHelpers;
namespace PortalPluginsManager.Forms.allavan
{
    public class frmAllavanCapture : Form
    {
        //Create CallBack function type.
        public delegate int PDCallBackDelegate(byte[] image, int width, int height,
                                                int nBytesPerPixel, int nSpoof, VCOM_BIO_STATUS_TYPE status,
                                                VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE acqStatus);

        public delegate int IDCallbackDelegate(byte[] pImage, int width, int height,
                                                int nBytesPerPixel, int nSpoof, VCOM_BIO_STATUS_TYPE status,
                                                VCOMWrapper.VCOMWrapper.MX00_ID_RESULT IDResult,
                                                VCOMWrapper.VCOMWrapper.V100_OP_ERROR operr,
                                                VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE acqStatus, uint nParameter);

        public delegate int EnrollCallbackDelegate(byte[] pImage, int width, int height,
                                                    int nBytesPerPixel, int nSpoof, VCOM_BIO_STATUS_TYPE status,
                                                    VCOMWrapper.VCOMWrapper.MX00_ID_RESULT IDResult,
                                                    VCOMWrapper.VCOMWrapper.V100_OP_ERROR operr,
                                                    VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE acqStatus, uint nParameter);

        public delegate void CreateDbGrpDelegate(uint nGroupID, uint nMaxUsers, uint nFingersPerUser, uint nInstancesPerFinger);

        public delegate void CaptureDoneDelegate(bool bFromIDThread);

        public delegate void EnrollDoneDelegate(VCOM_BIO_ERROR_CODES rc);

        public delegate void CaptureForEnrollNVerifyDoneDelegate(bool bFromENVThread, string message,
                                                                byte[] template, int slot);
        /// <summary>
        /// Worker thread built in Load and started through BeginInvoke after Load returns; CloseAll
        /// waits at most one second for it to end.
        /// </summary>
        private Thread m_EnrollNVerifyThread;

        public delegate void MatchDoneDelegate(bool bFromENVThread);

        public delegate void VerifyDoneDelegate(bool bFromENVThread);

        public delegate void SetWorkingDBText(uint nDBGroup);

        public PDCallBackDelegate m_DelegatePDCallBack;
        public IDCallbackDelegate m_DelegateIDCallBack;
        public EnrollCallbackDelegate m_DelegateEnrollCallBack;
        public CreateDbGrpDelegate m_DelegateCreateDbGrp;
        public CaptureDoneDelegate m_DelegateCaptureDone;
        public EnrollDoneDelegate m_DelegateEnrollDone;
        public MatchDoneDelegate m_DelegateMatchDone;
        public VerifyDoneDelegate m_DelegateVerifyDone;
        public CaptureForEnrollNVerifyDoneDelegate m_CaptureForEnrollNVerifyDoneDelegate;
        public SetWorkingDBText m_DelegateSetWorkingDBText;

        /// <summary>
        /// Created in Load inside the DialogCloser scope, with SetDBGrpSelectedTxt passed to its
        /// constructor; if construction throws, the form closes without starting the worker.
        /// </summary>
        public VCOMBiometrics.VCOMBiometrics m_vcomBiometrics;
        private System.Drawing.Bitmap m__bmp;

        public uint m_nSelectedSensorID;
        public int m_nSelectedFingerID;
        public int m_nInstancesPerFinger;
        public string m_strUserName;
        public uint m_nSelectedGroupID;
        /// <summary>
        /// Load sets m_bStayInCapture and m_bStayInEnrollandVerify to true, and CloseAll clears all
        /// four stay flags. PDEnrollandVerifyCallback treats all four false as a cancel. Capture
        /// errors in that callback clear only m_bStayInCapture.
        /// </summary>
        public bool m_bStayInCapture;
        public bool m_bStayInID;
        public bool m_bStayInEnroll;
        /// <summary>
        /// Set only by CloseAll. Once it is true, SetText and SetPreviewImage leave the controls
        /// alone, and SetPreviewImage disposes the image it was given.
        /// </summary>
        public bool m_bClosingApp;
        public bool m_bInID;
        public bool m_bStayInEnrollandVerify;
        /// <summary>
        /// One-shot capture timeout: its handler stops it and then takes the cancel button's path.
        /// </summary>
        System.Timers.Timer stoptimer;
        /// <summary>
        /// Static, so a single instance is shared by every form of this type. Each call to
        /// RunAllavanWindowToFrontTimer replaces it, and CloseAll disposes it and sets it to null.
        /// </summary>
        public static System.Timers.Timer allavanTimer;
        public BiometricFingerPosition FingerEnroll;
        public BioEnrollDevice allavanEnrollDevice;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label textInstruction;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox RIGHT_LITTLE;
        private System.Windows.Forms.PictureBox RIGHT_RING;
        private System.Windows.Forms.PictureBox RIGHT_THUMB;
        private System.Windows.Forms.PictureBox RIGHT_MIDDLE;
        private System.Windows.Forms.PictureBox RIGHT_INDEX;
        private System.Windows.Forms.PictureBox pbRightHand;
        private System.Windows.Forms.PictureBox LEFT_LITTLE;
        private System.Windows.Forms.PictureBox LEFT_THUMB;
        private System.Windows.Forms.PictureBox LEFT_RING;
        private System.Windows.Forms.PictureBox LEFT_INDEX;
        private System.Windows.Forms.PictureBox LEFT_MIDDLE;
        private System.Windows.Forms.PictureBox pbLeftHand;
        private System.Windows.Forms.PictureBox pbEnrollFingerDisplay;

        /// <summary>
        /// Empty after a cancel or timeout, a data=0 template after a failed verification, and the
        /// three joined templates once every slot is filled.
        /// </summary>
        public string AllavanTemplate { get; set; }

        /// <summary>
        /// Filled by CaptureForEnrollNVerifyDone, one per slot number; AllavanTemplate is built
        /// only when none of the three is null or empty.
        /// </summary>
        public string template1 { get; set; }
        public string template2 { get; set; }
        public string template3 { get; set; }

        private enum Function
        {
            All = 0,
            Capture = 1,
            Enroll = 2,
            ID = 3,
            DBMGT = 4
        };

        /// <summary>
        /// Red marks errors and failures in the instruction text; Blue marks progress and success.
        /// </summary>
        public System.Drawing.Color Red = System.Drawing.Color.FromArgb(222, 56, 49);
		public System.Drawing.Color Blue = System.Drawing.Color.FromArgb(0, 63, 114);

        /// <summary>
        /// The finger and device given here drive the hand picture, the worker's Run call and the
        /// fields written into AllavanTemplate.
        /// </summary>
        public frmAllavanCapture(BiometricFingerPosition fingerEnroll, BioEnrollDevice enrollDevice)
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            FingerEnroll = fingerEnroll;
            allavanEnrollDevice = enrollDevice;
        }

        private void SetDBGrpSelectedTxt(uint nDBGroup)
        {

        }

        /// <summary>
        /// AutoReset is true, but the Elapsed handler stops the timer on its first tick, so the
        /// window is brought to the front once, about 500 ms after this call.
        /// </summary>
        public static void RunAllavanWindowToFrontTimer()
        {
            allavanTimer = new System.Timers.Timer();
            allavanTimer.Enabled = true;
            allavanTimer.Interval = 500;
            allavanTimer.AutoReset = true;
            allavanTimer.Elapsed += allavantimer_Elapsed;
            allavanTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. The name passed matches both the Name and the Text set in
        /// InitializeComponent.
        /// </summary>
        private static void allavantimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (allavanTimer != null)
            {
                allavanTimer.Stop();
            }

            BringWindowToFront.bringToFront("frmAllavanCapture");
        }

		private bool Consolidation = true;

        /// <summary>
        /// The form is shown from inside its own Load, first minimised and then restored. This
        /// happens before the SDK object is built and before the timers and the worker start.
        /// </summary>
        private void frmAllavanCapture_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            Show();
            WindowState = FormWindowState.Normal;
            try
            {
                m_DelegateSetWorkingDBText = new SetWorkingDBText(SetDBGrpSelectedTxt);
                // The DialogCloser closes the SDK's "no sensors" message box; the worker then
                // ends on the uninitialised SDK object.
                using (var dialogCloser = new DialogCloser())
                {
                    m_vcomBiometrics = new VCOMBiometrics.VCOMBiometrics(SetDBGrpSelectedTxt);
                }
                m_nSelectedSensorID = 0;
            }
            catch
            {
                // If the SDK object cannot be built, the form closes at once and Load ends here.
                CloseForm();
                return;
            }

            // clear is true only for UNKNOWN_FINGER, which collapses the hand panel; for a known
            // finger only the matching hand and marker are shown.
            highlightFingerEnrolling(FingerEnroll == BiometricFingerPosition.UNKNOWN_FINGER);

            RunAllavanWindowToFrontTimer();

            stoptimer = new System.Timers.Timer();
            stoptimer.Enabled = true;
            // The limit is twice the FingerCaptureTimeoutInMilliseconds setting, so a setting of
            // 15000 gives 30000 ms. This line sits outside the try above. A setting that
            // Convert.ToInt32 rejects, or one of zero or less, which Interval rejects, therefore
            // throws out of Load.
            stoptimer.Interval = Convert.ToInt32(PluginHelpers.setOrGetSettingElseCreateWithDefaults("FingerCaptureTimeoutInMilliseconds", false, null)) * 2;
            stoptimer.Elapsed += stoptimer_Elapsed;
            stoptimer.Start();

            //Initialize Delegates
            m_DelegateMatchDone = new MatchDoneDelegate(MatchDone);
            // These handlers and the stay flags below are set before the worker is started, so
            // they are in place before EnrollAndVerifyThreadFunction runs.
            m_DelegateVerifyDone = new VerifyDoneDelegate(VerifyDone);
            m_DelegateCaptureDone = new CaptureDoneDelegate(CaptureDone);
            m_CaptureForEnrollNVerifyDoneDelegate = new CaptureForEnrollNVerifyDoneDelegate(CaptureForEnrollNVerifyDone);

            m_bStayInCapture = true;
            m_bStayInEnrollandVerify = true;
            m_EnrollNVerifyThread = new Thread(new
                ThreadStart(EnrollAndVerifyThreadFunction));

            m_EnrollNVerifyThread.Name = "EnrollNVerifyThread";
            // The worker starts once Load has returned and the window exists, so its first Invoke
            // onto this form is marshalled to the UI thread (a runtime may raise Load while it is
            // still creating the window, before the form can tell another thread apart).
            BeginInvoke((MethodInvoker)m_EnrollNVerifyThread.Start);
        }

        /// <summary>
        /// Runs on m_EnrollNVerifyThread. The worker object receives this form, and Run receives
        /// the finger and device; the thread ends when Run returns.
        /// </summary>
        private void EnrollAndVerifyThreadFunction()
        {
            EnrollandVerifyWithPresDetFeedback enVWithPresDetFeedbackObj;

            enVWithPresDetFeedbackObj = new EnrollandVerifyWithPresDetFeedback(this);
            enVWithPresDetFeedbackObj.Run(FingerEnroll, allavanEnrollDevice);

        }

        /// <summary>
        /// Called once per capture with slot 1, 2 or 3, which picks the template slot. Any other slot
        /// stores nothing. On failure the slots already filled are kept.
        /// </summary>
        public void CaptureForEnrollNVerifyDone(bool bFromENVThread, string message, byte[] template, int slot)
        {
            // The message is shown only on success. A failed call still reaches the completeness
            // check below, so AllavanTemplate is rebuilt even then if all three slots were filled
            // earlier.
            if (bFromENVThread)
            {
                SetText(message, Blue);

                if (slot == 1)
                {
                    template1 = ByteArrayToString(ConvertByteArrLen(template));
                }
                else if (slot == 2)
                {
                    template2 = ByteArrayToString(ConvertByteArrLen(template));
                }
                else if (slot == 3)
                {
                    template3 = ByteArrayToString(ConvertByteArrLen(template));
                }
            }
            else
            {
                SetText("Error in capture", Red);
            }

            // Rebuilt on every call once all three slots hold text, so a later call that refills a
            // slot changes the result. For a finger whose enum value is 4 and slots A, B and C,
            // the result is Number=4:data=ABC:formatType=6:templateQuality=10:finger=<finger
            // name>:enrollForDeviceType=<device name>;
            if (!string.IsNullOrEmpty(template1) && !string.IsNullOrEmpty(template2) && !string.IsNullOrEmpty(template3))
            {
                string detailedTemplateProperties = ":formatType=6" + ":templateQuality=" + "10" + ":finger=" + FingerEnroll.ToString() + ":enrollForDeviceType=" + allavanEnrollDevice.ToString() + ";";
                AllavanTemplate = "Number=" + ((int)FingerEnroll) + ":data=" + template1 + template2 + template3 + detailedTemplateProperties;
            }
        }

        /// <summary>
        /// The form closes whatever the flag is; only a call from the ID thread also clears m_bInID
        /// first.
        /// </summary>
        private void CaptureDone(bool bFromIDThread)
        {
            if (bFromIDThread == true)
            {
                m_bInID = false;
            }

            CloseForm();
        }

        /// <summary>
        /// A successful match (true) changes nothing on the form.
        /// </summary>
        public void MatchDone(bool bFromENVThread)
        {
            if (!bFromENVThread)
            {
                SetText("Please use the same finger for enrollment ", Red);
            }
        }

        /// <summary>
        /// On failure, the result gets data=0 in place of the templates, for example
        /// Number=4:data=0 followed by the same property fields, and the form closes. On success,
        /// only the text changes and the form stays open.
        /// </summary>
        public void VerifyDone(bool bFromENVThread)
        {
            if (!bFromENVThread)
            {
                SetText("Verification Failed ", Red);

                string detailedTemplateProperties = ":formatType=6" + ":templateQuality=" + "10" + ":finger=" + FingerEnroll.ToString() + ":enrollForDeviceType=" + allavanEnrollDevice.ToString() + ";";
                AllavanTemplate = "Number=" + ((int)FingerEnroll) + ":data=0" + detailedTemplateProperties;
                CloseForm();
            }
            else
            {
                SetText("Verification Successful", Blue);
            }

        }

		public bool m_bStartIdentify = false;

        /// <summary>
        /// With clear set, every finger marker is hidden, the hand panel is collapsed and the
        /// container is shrunk to the preview panel. The finger branch below runs in both cases, so
        /// for a known finger it makes the hand picture and marker visible again while Panel1 stays
        /// collapsed.
        /// </summary>
        private void highlightFingerEnrolling(bool clear)
        {
            if (clear)
            {
                splitContainer1.Panel1Collapsed = true;
                RIGHT_THUMB.Visible = false;
                RIGHT_INDEX.Visible = false;
                RIGHT_MIDDLE.Visible = false;
                RIGHT_RING.Visible = false;
                RIGHT_LITTLE.Visible = false;
                LEFT_THUMB.Visible = false;
                LEFT_INDEX.Visible = false;
                LEFT_MIDDLE.Visible = false;
                LEFT_RING.Visible = false;
                LEFT_LITTLE.Visible = false;
                splitContainer1.Size = splitContainer1.Panel2.PreferredSize;
                this.Refresh();
            }

            if (FingerEnroll == BiometricFingerPosition.UNKNOWN_FINGER)
            {
                splitContainer1.Panel1Collapsed = true;
                splitContainer1.Size = splitContainer1.Panel2.PreferredSize;
                this.Refresh();
            }
            else
            {
                // The hand is chosen from the enum name: any name containing LEFT picks the
                // left-hand picture, and every other name picks the right-hand one.
                if (FingerEnroll.ToString().Contains("LEFT"))
                {
                    pbRightHand.Visible = false;
                    pbLeftHand.Visible = true;
                }
                else
                {
                    pbLeftHand.Visible = false;
                    pbRightHand.Visible = true;
                }

                //Instructions Tab
                switch (FingerEnroll)
                {
                    // An enum value with no case here shows a hand picture with no marker.
                    case BiometricFingerPosition.RIGHT_THUMB:
                        RIGHT_THUMB.Visible = true;
                        break;
                    case BiometricFingerPosition.RIGHT_INDEX:
                        RIGHT_INDEX.Visible = true;
                        break;
                    case BiometricFingerPosition.RIGHT_MIDDLE:
                        RIGHT_MIDDLE.Visible = true;
                        break;
                    case BiometricFingerPosition.RIGHT_RING:
                        RIGHT_RING.Visible = true;
                        break;
                    case BiometricFingerPosition.RIGHT_LITTLE:
                        RIGHT_LITTLE.Visible = true;
                        break;
                    case BiometricFingerPosition.LEFT_THUMB:
                        LEFT_THUMB.Visible = true;
                        break;
                    case BiometricFingerPosition.LEFT_INDEX:
                        LEFT_INDEX.Visible = true;
                        break;
                    case BiometricFingerPosition.LEFT_MIDDLE:
                        LEFT_MIDDLE.Visible = true;
                        break;
                    case BiometricFingerPosition.LEFT_RING:
                        LEFT_RING.Visible = true;
                        break;
                    case BiometricFingerPosition.LEFT_LITTLE:
                        LEFT_LITTLE.Visible = true;
                        break;
                }
            }
        }

		/// <summary>
		/// Runs on a thread-pool thread; stopping the timer first makes the timeout act once.
		/// </summary>
		private void stoptimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (stoptimer != null)
            {
                stoptimer.Stop();
            }

            // A timeout takes the same path as the cancel button, so AllavanTemplate ends up
            // empty.
            BtnCancel_Click(this, null);
        }

		/// <summary>
		/// A UI-thread caller has CloseAll run at once. A worker or timer thread is blocked until
		/// the UI thread has run it. If Invoke throws, for example when no window handle exists,
		/// CloseAll runs on the calling thread instead.
		/// </summary>
		private void CloseForm()
        {
            //Close this form
            try
            {
                this.Invoke((MethodInvoker)(() => CloseAll()));
            }
            catch
            {
                CloseAll();
            }
		}

		/// <summary>
		/// The flags are cleared and m_bClosingApp is set before the join. A preview callback then
		/// returns -2, and later SetText and SetPreviewImage calls do nothing. The join is bounded
		/// to one second: if the worker is itself blocked in an Invoke onto this thread, the wait
		/// runs out and closing goes on. Close comes last, after both timers are disposed.
		/// </summary>
		public void CloseAll()
        {
            highlightFingerEnrolling(true);
            m_bStayInID = false;
			m_bStayInCapture = false;
			m_bStayInEnrollandVerify = false;
			m_bStayInEnroll = false;
			m_bClosingApp = true;

            if (m_EnrollNVerifyThread != null) {
                m_EnrollNVerifyThread.Join(1000);
			}

			if (stoptimer != null)
			{
				stoptimer.Stop();
				stoptimer.Dispose();
				stoptimer = null;
			}

			if (allavanTimer != null)
			{
				allavanTimer.Stop();
				allavanTimer.Dispose();
				allavanTimer = null;
			}

			Close();
		}

		public delegate void SetTextCallback(string text, System.Drawing.Color txtColor);

		/// <summary>
		/// Invoke is synchronous, so a caller on another thread waits until the label is updated.
		/// The re-entered call runs on the UI thread and takes the else branch.
		/// </summary>
		private void SetText(string text, System.Drawing.Color txtColor)
		{
			if (m_bClosingApp)
			{
				return;
			}
			if (textInstruction.InvokeRequired)
			{
				SetTextCallback d = new SetTextCallback(SetText);
				this.Invoke(d, new object[] {text, txtColor});
			}
			else
			{
				textInstruction.Text = text;
				textInstruction.ForeColor = txtColor;
			}
		}

		public delegate void SetCaptureButtonTextCallback(string text);

		public delegate void SetIDButtonTextCallback(string text);

		//Delegate functions

		public int PDEnrollandVerifyCallback(byte[] image,
		int width,
		int height,
		int nBytesPerPixel,
		int nSpoof,
		VCOM_BIO_STATUS_TYPE status,
		VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE acqStatus)
		{
			//Return when image is not received yet.
			if (width == 0)
			{
				// A zero width means no frame has arrived yet; 0 is returned without touching the
				// form.
				return 0;
			}
			//If flags are cleared then the acquisition is cancelled(any invalid finger face is removed)
			if ((!m_bStayInCapture) && (!m_bStayInID) && (!m_bStayInEnroll) && (!m_bStayInEnrollandVerify))
			{
				SetText("Capture cancelled by user.", Red);
				SetPreviewImage(null);

				// The only path that returns -2, taken when every stay flag is false, as after
				// CloseAll. Once closing has begun, SetPreviewImage(null) leaves the box as it is.
				return -2;
			}

			//Check the return code
			if (status == VCOM_BIO_STATUS_TYPE.STATUS_ERROR)
			{

				// An error status clears m_bStayInCapture and returns 0 without drawing, unless it
				// is a no-finger status.
				if (acqStatus == VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE.ACQ_TIMEOUT)
				{
					SetText("An error occured - Time Out", Red);
					m_bStayInCapture = false;
					return 0;
				}

				if (acqStatus == VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE.ACQ_LATENT_DETECTED)
				{
					SetText("An error occured - Latent Detected", Red);
					m_bStayInCapture = false;
					return 0;
				}

				if (acqStatus == VCOMWrapper.VCOMWrapper.V100_ACQ_STATUS_TYPE.ACQ_NO_FINGER_PRESENT)
				{
					// A no-finger status is the one error that does not end capture here. The frame
					// still goes on to be drawn.
					SetText("Please place your finger on sensor for insertion ", Blue);
				}
				else
				{
					m_bStayInCapture = false;
					return 0;
				}
			}
			// Checked only after the status handling, so a null frame with an error status still
			// updates the text.
			if (image == null)
			{
				return 0;
			}
			// The border is written in place into the raw 8-bit buffer, before either conversion,
			// so it appears in both preview paths.
			AddBorderToM31XImage(ref image, width, height);
			//Prepare greyscale image
			byte[] greyscaleimage = new byte[width * height * 3];

			int nDstWidth = 0;
            int nDstHeight = 0;

			// Composite frames keep their width and height and are only widened to three equal
			// bytes per pixel. Other frames are transposed, demosaiced and averaged, so width and
			// height are swapped: a raw frame 352 wide and 544 high is drawn 544 wide and 352
			// high.
			if (status == VCOM_BIO_STATUS_TYPE.STATUS_COMPOSITE_IMAGE)
			{
				//Preview in OK color (24BPP)
				ConvertTo24BPP(image, ref greyscaleimage, width, height);

				nDstWidth = width;
				nDstHeight = height;
			}
			else
			{
				FlipAndRotate(ref image, height, width);

				//If NFP with M31x or Covert device is connected to the computer, 
				//images are in Bayer format which needs to be converted to RGB format
				//to be displayed
                CreateColorImage(image, ref greyscaleimage, height, width);

                //Convert Color image to Greyscale image
                CreateGreyScaleImage(ref greyscaleimage, height, width);

				nDstWidth = height;
				nDstHeight = width;
			}
			Bitmap frame = new Bitmap(nDstWidth, nDstHeight, PixelFormat.Format24bppRgb);

			System.Drawing.Imaging.BitmapData bitmapData = frame.LockBits
				(new Rectangle(0, 0, frame.Width, frame.Height),
				 ImageLockMode.WriteOnly, frame.PixelFormat);

			Marshal.Copy(greyscaleimage, 0, bitmapData.Scan0, greyscaleimage.Length);

			//to match rectangle shape of the window
			System.Drawing.SizeF size = new System.Drawing.SizeF((float)nDstWidth / nDstHeight,
											 (float)pbEnrollFingerDisplay.Width / pbEnrollFingerDisplay.Height);

			int newWidth = 0;
			int newHeight = 0;
			// size.Width is the aspect ratio of the image and size.Height that of the picture box.
			// Within a 7% difference the image is stretched to the box. Otherwise the width is
			// fitted and the height follows. For example, a box of 287x353 and an image of 352x544
			// give 0.647 against 0.813, a difference of about 26%, so the new size is 287 by
			// 287/0.647 ≈ 443.
			if (Math.Abs((size.Width - size.Height) / size.Width) > 0.070) //Resize image to dilate without loss in quality
			{
				newWidth = pbEnrollFingerDisplay.Width;
				newHeight = (int)(pbEnrollFingerDisplay.Width / size.Width);
			}
			else
			{
				newWidth = pbEnrollFingerDisplay.Width;
				newHeight = pbEnrollFingerDisplay.Height;
			}
			// The bits are unlocked before the frame is drawn into the resized bitmap. The frame
			// can be disposed afterwards because ResizeBitmap draws into a new bitmap, which
			// SetPreviewImage then takes over.
			frame.UnlockBits(bitmapData);
			SetPreviewImage(ResizeBitmap(frame, newWidth, newHeight));
			frame.Dispose();

			return 0;
		}

		/// <summary>
		/// The preview callback runs on the capture thread: the picture box is changed on the UI
		/// thread, and the image it showed before is released. As with SetText, nothing is shown
		/// once closing has begun.
		/// </summary>
		private void SetPreviewImage(Image image)
		{
			if (m_bClosingApp)
			{
				image?.Dispose();
				return;
			}
			// BeginInvoke does not wait, so the capture thread carries on while the UI thread
			// swaps the image.
			BeginInvoke((MethodInvoker)(() =>
			{
				Image previous = pbEnrollFingerDisplay.Image;
				pbEnrollFingerDisplay.Image = image;
				previous?.Dispose();
			}));
		}

        /// <summary>
        /// Paints a frame into the 8-bit buffer. The outer three rows and columns on each side
        /// become 240, and the fourth row and column in from each side become 140. The 240 test
        /// runs second, so it wins where both apply. In a 10-row image, rows 0 to 2 and 7 to 9 are
        /// 240, and rows 3 and 6 are 140 outside their outer three columns.
        /// </summary>
        public void AddBorderToM31XImage(ref byte[] image, int nWidth, int nHeight)
		{
			for (int i = 0; i < nHeight; i++)
			{

				//Add border to M31x image edges
				for (int j = 0; j < nWidth; j++)
				{
					if (((i > 2) && (i < 4)) ||
						((i > (nHeight - 5)) && (i < (nHeight - 3))) ||
						((j > 2) && (j < 4)) ||
						((j > (nWidth - 5)) && (j < (nWidth - 3))))
					{
						image[(i * nWidth) + j] = 140;
					}
					if ((i < 3) || (i > (nHeight - 4)) || (j < 3) || (j > (nWidth - 4)))
					{
						image[(i * nWidth) + j] = 240;
					}
				}
			}
		}

		//Resize the bitmap to the specific size
		public Bitmap ResizeBitmap(Bitmap image, int nWidth, int nHeight)
		{
            // Stretches the source to exactly nWidth by nHeight into a new bitmap that the caller
            // owns; the source is left as it is.
            Bitmap result = new Bitmap(nWidth, nHeight);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(image, 0, 0, nWidth, nHeight);
            }
            return result;
        }

        //Called to convert image format from M31x (M21b) spec into RGB format to be displayed
        private void ConvertTo24BPP(byte[] image, ref byte[] outImag, int width, int height)
		{
			// Each source byte k fills three output bytes. rowCount counts down from 3, so at i =
			// 2, 5, 8 and so on, bytes i-2 to i are written: {10, 20} becomes {10, 10, 10, 20, 20,
			// 20}. outImag must hold width*height*3 bytes, and image must hold at least
			// width*height.
			int totalCount = width * height * 3;
			int rowCount = 3;
			int k = 0;

			for (int i = 0; i < totalCount; i++)
			{
				rowCount--;
				if (rowCount == 0)
				{
					outImag[i] = image[k];
					outImag[i - 1] = image[k];
					outImag[i - 2] = image[k];
					rowCount = 3;
					k++;
				}
			}
		}

		//Called to flip and rotate the M31x (M21b) images to display them
		private void FlipAndRotate(ref byte[] image, int nNewWidth, int nNewHeight)
		{
			// Transposes the buffer: output row r, column c takes input index r + c*nNewHeight. It
			// is called with the raw height as nNewWidth, so a 3-wide, 2-high input a b c / d e f
			// becomes 2 wide and 3 high: a d / b e / c f. The caller's array is replaced through
			// ref.
			byte[] flippedImage = new byte[nNewWidth * nNewHeight];
			int nOldIndex = 0;

			for (int nCtr1 = 0; nCtr1 < nNewHeight; nCtr1++)
			{
				for (int nCtr2 = 0; nCtr2 < nNewWidth; nCtr2++)
				{
					if (nCtr2 == 0)
					{
						nOldIndex = nCtr1;
					}
					else
					{
						nOldIndex += nNewHeight;
					}
					//CreateColorImage works only with Unflipped images.
					flippedImage[(nCtr1 * nNewWidth) + nCtr2] = image[nOldIndex];
				}
			}

			image = flippedImage;
		}

		//Converts the M31 image format to the Greyscale Image format
		private void CreateColorImage(byte[] pImage, ref byte[] pColorImage, int nWidth, int nHeight)
		{
			// Reads the buffer as a Bayer mosaic. Red sits at even row and even column, green at
			// even/odd and odd/even, and blue at odd/odd. Each colour array is indexed at pixel*3,
			// so only every third entry is used. The first pass reads row i+1 and column j+1 for
			// every even i and j, so both dimensions must be even.
			byte[] inptr = pImage;
			byte[] outptr = new byte[nWidth * nHeight * 3];

			int columns = nWidth;
			int rows = nHeight;

			int i, j;
			byte[] blue = new byte[nWidth * nHeight * 3];
			byte[] green = new byte[nWidth * nHeight * 3];
			byte[] red = new byte[nWidth * nHeight * 3];

			for (i = 0; i < rows; i += 2)
			{
				for (j = 0; j < columns; j += 2)
				{
					red[(i * columns + j) * 3] = inptr[i * columns + j];
					blue[((i + 1) * columns + (j + 1)) * 3] = inptr[(i + 1) * columns + (j + 1)];
					green[(i * columns + (j + 1)) * 3] = inptr[i * columns + j + 1];
					green[((i + 1) * columns + j) * 3] = inptr[(i + 1) * columns + j];
				}
			}

			// Blue is spread from the odd/odd site to the other three pixels of its 2x2 block; the
			// next loop does the same for red from the even/even site.
			for (i = 0; i < rows; i += 2)
			{
				for (j = 0; j < columns - 1; j += 2)
				{
					blue[(i * columns + j) * 3] = blue[((i + 1) * columns + j + 1) * 3];
					blue[(i * columns + j + 1) * 3] = blue[((i + 1) * columns + j + 1) * 3];
					blue[((i + 1) * columns + j) * 3] = blue[((i + 1) * columns + j + 1) * 3];
				}
			}

			for (i = 0; i < rows - 1; i += 2)
			{
				for (j = 0; j < columns - 1; j += 2)
				{
					red[((i + 1) * columns + j) * 3] = red[(i * columns + j) * 3];
					red[(i * columns + j + 1) * 3] = red[(i * columns + j) * 3];
					red[((i + 1) * columns + j + 1) * 3] = red[(i * columns + j) * 3];
				}
			}

			// Green at red sites is copied from the green pixel directly below.
			for (i = 0; i < rows - 1; i += 2)
			{
				for (j = 0; j < columns - 1; j += 2)
					green[(i * columns + j) * 3] = green[((i + 1) * columns + j) * 3];
			}

			// Green at blue sites comes from the green site directly below, in the next block's
			// top row. This stops before the last row, which the loop after it fills.
			for (i = 1; i < rows - 2; i += 2)
			{
				for (j = 0; j < columns - 1; j += 2)
					green[(i * columns + j + 1) * 3] = green[((i + 1) * columns + j + 1) * 3];

			}
			// The last row has no row below it to copy from, so its green values are copied from
			// the row above.
			for (j = 0; j < columns - 1; j += 2)
				green[((rows - 1) * columns + j + 1) * 3] = green[((rows - 2) * columns + j + 1) * 3];

			int rowCount = 3;


			// The next step averages the three bytes, so their order does not change the shown
			// image.
			for (i = 0; i < nWidth * nHeight * 3; i++)
			{
				rowCount--;

				if (rowCount == 0)
				{
					// blue, green and red are written to the third, second and first byte of
					// each pixel, in that order.
					outptr[i] = blue[i - 2];
					outptr[i - 1] = green[i - 2];
					outptr[i - 2] = red[i - 2];
					rowCount = 3;
				}
			}

			// pColorImage is replaced by the new array rather than written into.
			pColorImage = outptr;
		}

        //Converts the Colored gray Image to 8bit Greyscale Image.
        private bool CreateGreyScaleImage(ref byte[] pImage, int nWidth, int nHeight)
        {
            // Each pixel's three bytes are replaced by their integer mean, rounded down: 100, 101
            // and 103 sum to 304 and give 101. The sum is an int, so it cannot overflow, and
            // nWidth*nHeight*3 bytes must be present.
            uint nSize = (uint)(nWidth * nHeight * 3);

            //Convert the colored image to greyscale
            int rowCount = 3;
            for (int i = 0; i < nSize; i++)
            {
                rowCount--;

                if (rowCount == 0)
                {
                    byte Val = (byte)((pImage[i] + pImage[i - 1] + pImage[i - 2]) / 3);

                    //Copy final values        
                    pImage[i] = Val; pImage[i - 1] = Val; pImage[i - 2] = Val;
                    rowCount = 3;
                }
            }
            return true;
        }

        //Close the dialog box and inform to exit from any blocking function.
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Also reached from the timeout timer's thread, where AllavanTemplate is emptied
            // before CloseForm marshals the close.
            AllavanTemplate = "";
            CloseForm();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both hand pictures and all ten finger markers start hidden. The form is borderless,
        /// centred and kept out of the taskbar, and Load is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.textInstruction = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.LEFT_LITTLE = new System.Windows.Forms.PictureBox();
            this.RIGHT_LITTLE = new System.Windows.Forms.PictureBox();
            this.LEFT_THUMB = new System.Windows.Forms.PictureBox();
            this.RIGHT_RING = new System.Windows.Forms.PictureBox();
            this.LEFT_RING = new System.Windows.Forms.PictureBox();
            this.RIGHT_THUMB = new System.Windows.Forms.PictureBox();
            this.LEFT_INDEX = new System.Windows.Forms.PictureBox();
            this.RIGHT_INDEX = new System.Windows.Forms.PictureBox();
            this.LEFT_MIDDLE = new System.Windows.Forms.PictureBox();
            this.RIGHT_MIDDLE = new System.Windows.Forms.PictureBox();
            this.pbLeftHand = new System.Windows.Forms.PictureBox();
            this.pbRightHand = new System.Windows.Forms.PictureBox();
            this.pbEnrollFingerDisplay = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_LITTLE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_LITTLE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_THUMB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_RING)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_RING)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_THUMB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_INDEX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_INDEX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_MIDDLE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_MIDDLE)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLeftHand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRightHand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbEnrollFingerDisplay)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = global::PortalPluginsManager.Properties.Resources.cross_512;
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.ForeColor = System.Drawing.Color.Red;
            this.btnCancel.Location = new System.Drawing.Point(265, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(25, 25);
            this.btnCancel.TabIndex = 51;
            this.btnCancel.TabStop = false;
            this.btnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // textInstruction
            // 
            this.textInstruction.AutoSize = true;
            this.textInstruction.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textInstruction.Location = new System.Drawing.Point(7, 394);
            this.textInstruction.Name = "textInstruction";
            this.textInstruction.Size = new System.Drawing.Size(12, 17);
            this.textInstruction.TabIndex = 15;
            this.textInstruction.Text = ".";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(1, 2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.Panel1.Controls.Add(this.LEFT_LITTLE);
            this.splitContainer1.Panel1.Controls.Add(this.RIGHT_LITTLE);
            this.splitContainer1.Panel1.Controls.Add(this.LEFT_THUMB);
            this.splitContainer1.Panel1.Controls.Add(this.RIGHT_RING);
            this.splitContainer1.Panel1.Controls.Add(this.LEFT_RING);
            this.splitContainer1.Panel1.Controls.Add(this.RIGHT_THUMB);
            this.splitContainer1.Panel1.Controls.Add(this.LEFT_INDEX);
            this.splitContainer1.Panel1.Controls.Add(this.RIGHT_INDEX);
            this.splitContainer1.Panel1.Controls.Add(this.LEFT_MIDDLE);
            this.splitContainer1.Panel1.Controls.Add(this.RIGHT_MIDDLE);
            this.splitContainer1.Panel1.Controls.Add(this.pbLeftHand);
            this.splitContainer1.Panel1.Controls.Add(this.pbRightHand);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Panel2.Controls.Add(this.textInstruction);
            this.splitContainer1.Panel2.Controls.Add(this.pbEnrollFingerDisplay);
            this.splitContainer1.Size = new System.Drawing.Size(576, 429);
            this.splitContainer1.SplitterDistance = 282;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 51;
            // 
            // LEFT_LITTLE
            // 
            this.LEFT_LITTLE.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LEFT_LITTLE.Location = new System.Drawing.Point(27, 173);
            this.LEFT_LITTLE.Name = "LEFT_LITTLE";
            this.LEFT_LITTLE.Size = new System.Drawing.Size(25, 25);
            this.LEFT_LITTLE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LEFT_LITTLE.TabIndex = 1;
            this.LEFT_LITTLE.TabStop = false;
            this.LEFT_LITTLE.Visible = false;
            // 
            // RIGHT_LITTLE
            // 
            this.RIGHT_LITTLE.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.RIGHT_LITTLE.Location = new System.Drawing.Point(228, 172);
            this.RIGHT_LITTLE.Name = "RIGHT_LITTLE";
            this.RIGHT_LITTLE.Size = new System.Drawing.Size(25, 25);
            this.RIGHT_LITTLE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RIGHT_LITTLE.TabIndex = 1;
            this.RIGHT_LITTLE.TabStop = false;
            this.RIGHT_LITTLE.Visible = false;
            // 
            // LEFT_THUMB
            // 
            this.LEFT_THUMB.BackColor = System.Drawing.Color.Transparent;
            this.LEFT_THUMB.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LEFT_THUMB.Location = new System.Drawing.Point(226, 216);
            this.LEFT_THUMB.Name = "LEFT_THUMB";
            this.LEFT_THUMB.Size = new System.Drawing.Size(25, 25);
            this.LEFT_THUMB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LEFT_THUMB.TabIndex = 1;
            this.LEFT_THUMB.TabStop = false;
            this.LEFT_THUMB.Visible = false;
            // 
            // RIGHT_RING
            // 
            this.RIGHT_RING.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.RIGHT_RING.Location = new System.Drawing.Point(190, 121);
            this.RIGHT_RING.Name = "RIGHT_RING";
            this.RIGHT_RING.Size = new System.Drawing.Size(25, 25);
            this.RIGHT_RING.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RIGHT_RING.TabIndex = 1;
            this.RIGHT_RING.TabStop = false;
            this.RIGHT_RING.Visible = false;
            // 
            // LEFT_RING
            // 
            this.LEFT_RING.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LEFT_RING.Location = new System.Drawing.Point(69, 122);
            this.LEFT_RING.Name = "LEFT_RING";
            this.LEFT_RING.Size = new System.Drawing.Size(25, 25);
            this.LEFT_RING.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LEFT_RING.TabIndex = 1;
            this.LEFT_RING.TabStop = false;
            this.LEFT_RING.Visible = false;
            // 
            // RIGHT_THUMB
            // 
            this.RIGHT_THUMB.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.RIGHT_THUMB.Location = new System.Drawing.Point(33, 203);
            this.RIGHT_THUMB.Name = "RIGHT_THUMB";
            this.RIGHT_THUMB.Size = new System.Drawing.Size(25, 25);
            this.RIGHT_THUMB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RIGHT_THUMB.TabIndex = 1;
            this.RIGHT_THUMB.TabStop = false;
            this.RIGHT_THUMB.Visible = false;
            // 
            // LEFT_INDEX
            // 
            this.LEFT_INDEX.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LEFT_INDEX.Location = new System.Drawing.Point(162, 111);
            this.LEFT_INDEX.Name = "LEFT_INDEX";
            this.LEFT_INDEX.Size = new System.Drawing.Size(25, 25);
            this.LEFT_INDEX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LEFT_INDEX.TabIndex = 1;
            this.LEFT_INDEX.TabStop = false;
            this.LEFT_INDEX.Visible = false;
            // 
            // RIGHT_INDEX
            // 
            this.RIGHT_INDEX.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.RIGHT_INDEX.Location = new System.Drawing.Point(95, 110);
            this.RIGHT_INDEX.Name = "RIGHT_INDEX";
            this.RIGHT_INDEX.Size = new System.Drawing.Size(25, 25);
            this.RIGHT_INDEX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RIGHT_INDEX.TabIndex = 1;
            this.RIGHT_INDEX.TabStop = false;
            this.RIGHT_INDEX.Visible = false;
            // 
            // LEFT_MIDDLE
            // 
            this.LEFT_MIDDLE.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.LEFT_MIDDLE.Location = new System.Drawing.Point(115, 98);
            this.LEFT_MIDDLE.Name = "LEFT_MIDDLE";
            this.LEFT_MIDDLE.Size = new System.Drawing.Size(25, 25);
            this.LEFT_MIDDLE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LEFT_MIDDLE.TabIndex = 1;
            this.LEFT_MIDDLE.TabStop = false;
            this.LEFT_MIDDLE.Visible = false;
            // 
            // RIGHT_MIDDLE
            // 
            this.RIGHT_MIDDLE.Image = global::PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
            this.RIGHT_MIDDLE.Location = new System.Drawing.Point(142, 97);
            this.RIGHT_MIDDLE.Name = "RIGHT_MIDDLE";
            this.RIGHT_MIDDLE.Size = new System.Drawing.Size(25, 25);
            this.RIGHT_MIDDLE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RIGHT_MIDDLE.TabIndex = 1;
            this.RIGHT_MIDDLE.TabStop = false;
            this.RIGHT_MIDDLE.Visible = false;
            // 
            // pbLeftHand
            // 
            this.pbLeftHand.Image = global::PortalPluginsManager.Properties.Resources.handLeft;
            this.pbLeftHand.Location = new System.Drawing.Point(3, 30);
            this.pbLeftHand.Name = "pbLeftHand";
            this.pbLeftHand.Size = new System.Drawing.Size(275, 354);
            this.pbLeftHand.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbLeftHand.TabIndex = 29;
            this.pbLeftHand.TabStop = false;
            this.pbLeftHand.Visible = false;
            // 
            // pbRightHand
            // 
            this.pbRightHand.Image = global::PortalPluginsManager.Properties.Resources.handRight;
            this.pbRightHand.Location = new System.Drawing.Point(3, 30);
            this.pbRightHand.Name = "pbRightHand";
            this.pbRightHand.Size = new System.Drawing.Size(275, 353);
            this.pbRightHand.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbRightHand.TabIndex = 4;
            this.pbRightHand.TabStop = false;
            this.pbRightHand.Visible = false;
            // 
            // pbEnrollFingerDisplay
            // 
            this.pbEnrollFingerDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbEnrollFingerDisplay.Location = new System.Drawing.Point(3, 31);
            this.pbEnrollFingerDisplay.Name = "pbEnrollFingerDisplay";
            this.pbEnrollFingerDisplay.Size = new System.Drawing.Size(287, 353);
            this.pbEnrollFingerDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbEnrollFingerDisplay.TabIndex = 12;
            this.pbEnrollFingerDisplay.TabStop = false;
            // 
            // frmAllavanCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(577, 436);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAllavanCapture";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmAllavanCapture";
            this.Load += new System.EventHandler(this.frmAllavanCapture_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_LITTLE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_LITTLE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_THUMB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_RING)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_RING)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_THUMB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_INDEX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_INDEX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LEFT_MIDDLE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RIGHT_MIDDLE)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLeftHand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRightHand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbEnrollFingerDisplay)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
