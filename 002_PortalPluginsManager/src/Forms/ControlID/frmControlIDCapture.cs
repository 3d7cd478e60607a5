/*
 * Shows a Windows Forms dialog that starts a ControliD fingerprint reader when it loads, captures
 * an image and template when Enroll is clicked, and draws the image. The blocking capture runs on
 * a worker thread through Task.Run and returns everything in one FingerImage value, which the UI
 * thread then renders and logs. Only a capture with quality 85 or higher is stored in
 * controlIdTemplate and templatequality and enables Confirm, which closes the form so the caller
 * can read those properties.
 */
using ControliD;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Forms.ControlID
{
    public class frmControlIDCapture : Form
    {
        public static System.Timers.Timer windowTimer = null;
        private PictureBox fingerImage;
        private Button captureBtn;
        private RichTextBox captureLog;
        private Button Done;

        public string controlIdTemplate { get; set; }
        public int templatequality { get; set; }

        /// <summary>
        /// Instance used for each capture, while the reader itself is started through the static
        /// CIDBio.Init in LoadDevice.
        /// </summary>
        private CIDBio idbio = new CIDBio();

        private System.ComponentModel.IContainer components = null;

        public frmControlIDCapture()
        {
            InitializeComponent();
        }

        public void GetWindowToFront(object sender, System.EventArgs e)
        {
            BringWindowToFront.bringToFront("frmControlIDCapture");
        }

        /// <summary>
        /// Wired to Load in InitializeComponent. Enroll stays disabled only when Init returns a
        /// negative code; RET_OK and any positive code both enable it.
        /// </summary>
        public void LoadDevice(object sender, EventArgs args)
        {

            WindowState = FormWindowState.Minimized;
            Show();
            WindowState = FormWindowState.Normal;

            RetCode ret = CIDBio.Init();

            if (ret == RetCode.RET_OK)
            {
                captureBtn.Enabled = true;
            }
            else if (ret < 0)
            {
                captureLog.Text += "Init Error: " + CIDBio.GetErrorMessage(ret) + "\r\n";
            }
            else
            {
                captureBtn.Enabled = true;
            }
        }

        private void EnableButtons(bool enable)
        {
            captureBtn.Enabled = enable;
        }

        /// <summary>
        /// The buffer is read row by row, one byte per pixel, and must hold width*height bytes. For
        /// example, with width 3, pixel (1,2) reads index 1+3*2=7.
        /// </summary>
        public static Bitmap ImageBufferToBitmap(byte[] imageBuf, uint width, uint height)
        {
            Bitmap bmp = new Bitmap((int)width, (int)height);
            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    // The same byte is used for red, green and blue, which gives a grey pixel.
                    Color pixel = Color.FromArgb(imageBuf[x + bmp.Width * y], imageBuf[x + bmp.Width * y], imageBuf[x + bmp.Width * y]);
                    bmp.SetPixel(x, y, pixel);
                }
            }
            return bmp;
        }

        private void RenderImage(byte[] imageBuf, uint width, uint height)
        {
            Bitmap bmp = ImageBufferToBitmap(imageBuf, width, height);
            // The image of the capture before is released.
            fingerImage.Image?.Dispose();
            fingerImage.Image = bmp;
            // The box is resized to the bitmap, so an image larger than 260x300 grows past its
            // designer size.
            fingerImage.Width = bmp.Width;
            fingerImage.Height = bmp.Height;
        }

        /// <summary>
        /// Collects every out value of one capture so a single value can come back from Task.Run.
        /// </summary>
        struct FingerImage
        {
            public RetCode ret;
            public string TemplateString;
            public byte[] ImageBuf;
            public uint Width;
            public uint Height;
            public int Quality;
        }

        private async void CaptureBtn_Click(object sender, EventArgs e)
        {

            captureLog.Text = "";
            EnableButtons(false);

            captureLog.Text += "Waiting for finger...\r\n";

            // The capture blocks on a worker thread; after the await, execution is back on the UI
            // thread, so the controls can be updated.
            FingerImage fingerResult = await Task.Run(() => CaptureImageAndTemplate());

            captureLog.Text = "";

            // A negative code is an error; zero or positive goes on to the quality check.
            if (fingerResult.ret < 0)
            {
                captureLog.Text += "Capture Error: " + CIDBio.GetErrorMessage(fingerResult.ret) + "\r\n";
                fingerImage.Image = null;
            }
            else
            {
                RenderImage(fingerResult.ImageBuf, fingerResult.Width, fingerResult.Height);
                // For example, quality 84 shows the image but keeps Confirm disabled, and 85
                // stores the template.
                if (fingerResult.Quality >= 85)
                {
                    captureLog.Text += "Capture Success\r\n";
                    setTemplate(fingerResult.TemplateString, fingerResult.Quality);
                    Done.Enabled = true;
                }
                else
                {
                    Done.Enabled = false;
                    captureLog.Text += "Capture failed , Quality is too low:" + fingerResult.Quality + "\r\n";
                }
            }
            EnableButtons(true);
        }

        private void setTemplate(string templateString, int quality)
        {
            // The template string is turned into bytes with Encoding.Default, and those bytes are
            // passed to HexEncoding.ByteArrayToString.
            controlIdTemplate = HexEncoding.ByteArrayToString(Encoding.Default.GetBytes(templateString));
            templatequality = quality;
        }


        private void CaptureLog_TextChanged(object sender, EventArgs e)
        {
            // Moving the caret to the end before ScrollToCaret keeps the newest log line in view.
            captureLog.SelectionStart = captureLog.Text.Length;
            captureLog.ScrollToCaret();
        }

        private FingerImage CaptureImageAndTemplate()
        {
            FingerImage capture = new FingerImage();
            capture.ret = idbio.CaptureImageAndTemplate(out capture.TemplateString, out capture.ImageBuf,
                out capture.Width, out capture.Height, out capture.Quality);
            return capture;
        }

        private async void close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.fingerImage = new System.Windows.Forms.PictureBox();
            this.captureBtn = new System.Windows.Forms.Button();
            this.captureLog = new System.Windows.Forms.RichTextBox();
            this.Done = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.fingerImage)).BeginInit();
            this.SuspendLayout();
            // 
            // fingerImage
            // 
            this.fingerImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fingerImage.Location = new System.Drawing.Point(12, 29);
            this.fingerImage.Name = "fingerImage";
            this.fingerImage.Size = new System.Drawing.Size(260, 300);
            this.fingerImage.TabIndex = 19;
            this.fingerImage.TabStop = false;
            // 
            // captureBtn
            // 
            this.captureBtn.Enabled = false;
            this.captureBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.captureBtn.Location = new System.Drawing.Point(313, 29);
            this.captureBtn.Name = "captureBtn";
            this.captureBtn.Size = new System.Drawing.Size(192, 44);
            this.captureBtn.TabIndex = 20;
            this.captureBtn.Text = "Enroll";
            this.captureBtn.UseVisualStyleBackColor = true;
            this.captureBtn.Click += new System.EventHandler(this.CaptureBtn_Click);
            // 
            // captureLog
            // 
            this.captureLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F);
            this.captureLog.Location = new System.Drawing.Point(278, 187);
            this.captureLog.Name = "captureLog";
            this.captureLog.Size = new System.Drawing.Size(265, 142);
            this.captureLog.TabIndex = 21;
            this.captureLog.Text = "";
            // 
            // Done
            // 
            this.Done.Enabled = false;
            this.Done.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Done.Location = new System.Drawing.Point(313, 101);
            this.Done.Name = "Done";
            this.Done.Size = new System.Drawing.Size(192, 44);
            this.Done.TabIndex = 22;
            this.Done.Text = "Confirm";
            this.Done.UseVisualStyleBackColor = true;
            this.Done.Click += new System.EventHandler(this.close_Click);
            // 
            // frmControlIDCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(581, 397);
            this.Controls.Add(this.Done);
            this.Controls.Add(this.captureLog);
            this.Controls.Add(this.captureBtn);
            this.Controls.Add(this.fingerImage);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmControlIDCapture";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmControlIDCapture";
            this.Load += new System.EventHandler(this.LoadDevice);
            ((System.ComponentModel.ISupportInitialize)(this.fingerImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
