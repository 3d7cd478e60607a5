namespace PortalPluginsManager
{
    partial class frmMagstripe
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMagstripe));
            this.txtTrack1Data = new System.Windows.Forms.TextBox();
            this.grpTrack1 = new System.Windows.Forms.GroupBox();
            this.grpTrack2 = new System.Windows.Forms.GroupBox();
            this.txtTrack2Data = new System.Windows.Forms.TextBox();
            this.grpTrack3 = new System.Windows.Forms.GroupBox();
            this.txtTrack3Data = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbLowCoercivity = new System.Windows.Forms.RadioButton();
            this.rbHighCoercivity = new System.Windows.Forms.RadioButton();
            this.btnReadCardData = new System.Windows.Forms.Button();
            this.btnWriteCardData = new System.Windows.Forms.Button();
            this.txtCardStatus = new System.Windows.Forms.TextBox();
            this.btnTracksErase = new System.Windows.Forms.Button();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.rtbDisplay = new System.Windows.Forms.RichTextBox();
            this.btnMagInit = new System.Windows.Forms.Button();
            this.grpTrack1.SuspendLayout();
            this.grpTrack2.SuspendLayout();
            this.grpTrack3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTrack1Data
            // 
            this.txtTrack1Data.Location = new System.Drawing.Point(6, 19);
            this.txtTrack1Data.MaxLength = 76;
            this.txtTrack1Data.Multiline = true;
            this.txtTrack1Data.Name = "txtTrack1Data";
            this.txtTrack1Data.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTrack1Data.Size = new System.Drawing.Size(386, 39);
            this.txtTrack1Data.TabIndex = 0;
            // 
            // grpTrack1
            // 
            this.grpTrack1.Controls.Add(this.txtTrack1Data);
            this.grpTrack1.Location = new System.Drawing.Point(7, 81);
            this.grpTrack1.Name = "grpTrack1";
            this.grpTrack1.Size = new System.Drawing.Size(399, 68);
            this.grpTrack1.TabIndex = 1;
            this.grpTrack1.TabStop = false;
            this.grpTrack1.Text = "Track 1 Data (Alpha-numeric, 76 Characters)";
            // 
            // grpTrack2
            // 
            this.grpTrack2.Controls.Add(this.txtTrack2Data);
            this.grpTrack2.Location = new System.Drawing.Point(7, 155);
            this.grpTrack2.Name = "grpTrack2";
            this.grpTrack2.Size = new System.Drawing.Size(399, 68);
            this.grpTrack2.TabIndex = 2;
            this.grpTrack2.TabStop = false;
            this.grpTrack2.Text = "Track 2 Data (Numeric Values Only, 37 Characters)";
            // 
            // txtTrack2Data
            // 
            this.txtTrack2Data.Location = new System.Drawing.Point(6, 19);
            this.txtTrack2Data.MaxLength = 37;
            this.txtTrack2Data.Multiline = true;
            this.txtTrack2Data.Name = "txtTrack2Data";
            this.txtTrack2Data.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTrack2Data.Size = new System.Drawing.Size(386, 39);
            this.txtTrack2Data.TabIndex = 0;
            // 
            // grpTrack3
            // 
            this.grpTrack3.Controls.Add(this.txtTrack3Data);
            this.grpTrack3.Location = new System.Drawing.Point(7, 229);
            this.grpTrack3.Name = "grpTrack3";
            this.grpTrack3.Size = new System.Drawing.Size(399, 69);
            this.grpTrack3.TabIndex = 2;
            this.grpTrack3.TabStop = false;
            this.grpTrack3.Text = "Track 3 Data (Numeric Values Only, 104 Characters)";
            // 
            // txtTrack3Data
            // 
            this.txtTrack3Data.Location = new System.Drawing.Point(6, 19);
            this.txtTrack3Data.MaxLength = 107;
            this.txtTrack3Data.Multiline = true;
            this.txtTrack3Data.Name = "txtTrack3Data";
            this.txtTrack3Data.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTrack3Data.Size = new System.Drawing.Size(386, 39);
            this.txtTrack3Data.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbLowCoercivity);
            this.groupBox1.Controls.Add(this.rbHighCoercivity);
            this.groupBox1.Location = new System.Drawing.Point(285, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(121, 72);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Coercivity";
            // 
            // rbLowCoercivity
            // 
            this.rbLowCoercivity.AutoSize = true;
            this.rbLowCoercivity.Location = new System.Drawing.Point(6, 42);
            this.rbLowCoercivity.Name = "rbLowCoercivity";
            this.rbLowCoercivity.Size = new System.Drawing.Size(114, 17);
            this.rbLowCoercivity.TabIndex = 1;
            this.rbLowCoercivity.Text = "Low (Brown Stripe)";
            this.rbLowCoercivity.UseVisualStyleBackColor = true;
            // 
            // rbHighCoercivity
            // 
            this.rbHighCoercivity.AutoSize = true;
            this.rbHighCoercivity.Checked = true;
            this.rbHighCoercivity.Location = new System.Drawing.Point(6, 19);
            this.rbHighCoercivity.Name = "rbHighCoercivity";
            this.rbHighCoercivity.Size = new System.Drawing.Size(111, 17);
            this.rbHighCoercivity.TabIndex = 0;
            this.rbHighCoercivity.TabStop = true;
            this.rbHighCoercivity.Text = "High (Black stripe)";
            this.rbHighCoercivity.UseVisualStyleBackColor = true;
            this.rbHighCoercivity.CheckedChanged += new System.EventHandler(this.rbHighCoercivity_CheckedChanged);
            // 
            // btnReadCardData
            // 
            this.btnReadCardData.Location = new System.Drawing.Point(145, 20);
            this.btnReadCardData.Name = "btnReadCardData";
            this.btnReadCardData.Size = new System.Drawing.Size(133, 23);
            this.btnReadCardData.TabIndex = 4;
            this.btnReadCardData.Text = "Read Data from Card";
            this.btnReadCardData.UseVisualStyleBackColor = true;
            this.btnReadCardData.Click += new System.EventHandler(this.btnReadCardData_Click);
            // 
            // btnWriteCardData
            // 
            this.btnWriteCardData.Location = new System.Drawing.Point(145, 49);
            this.btnWriteCardData.Name = "btnWriteCardData";
            this.btnWriteCardData.Size = new System.Drawing.Size(133, 23);
            this.btnWriteCardData.TabIndex = 5;
            this.btnWriteCardData.Text = "Write Data to Card";
            this.btnWriteCardData.UseVisualStyleBackColor = true;
            this.btnWriteCardData.Click += new System.EventHandler(this.btnWriteCardData_Click);
            // 
            // txtCardStatus
            // 
            this.txtCardStatus.BackColor = System.Drawing.Color.Red;
            this.txtCardStatus.ForeColor = System.Drawing.Color.White;
            this.txtCardStatus.Location = new System.Drawing.Point(12, 12);
            this.txtCardStatus.Name = "txtCardStatus";
            this.txtCardStatus.Size = new System.Drawing.Size(417, 20);
            this.txtCardStatus.TabIndex = 27;
            this.txtCardStatus.Text = "Waiting for Initialise...";
            this.txtCardStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnTracksErase
            // 
            this.btnTracksErase.Location = new System.Drawing.Point(145, 304);
            this.btnTracksErase.Name = "btnTracksErase";
            this.btnTracksErase.Size = new System.Drawing.Size(133, 23);
            this.btnTracksErase.TabIndex = 28;
            this.btnTracksErase.Text = "Erase All Track Data";
            this.btnTracksErase.UseVisualStyleBackColor = true;
            this.btnTracksErase.Click += new System.EventHandler(this.btnTracksErase_Click);
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.groupBox1);
            this.contentPanel.Controls.Add(this.grpTrack1);
            this.contentPanel.Controls.Add(this.btnTracksErase);
            this.contentPanel.Controls.Add(this.grpTrack2);
            this.contentPanel.Controls.Add(this.btnWriteCardData);
            this.contentPanel.Controls.Add(this.grpTrack3);
            this.contentPanel.Controls.Add(this.btnReadCardData);
            this.contentPanel.Location = new System.Drawing.Point(12, 62);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(417, 330);
            this.contentPanel.TabIndex = 29;
            // 
            // rtbDisplay
            // 
            this.rtbDisplay.Location = new System.Drawing.Point(516, 41);
            this.rtbDisplay.Name = "rtbDisplay";
            this.rtbDisplay.Size = new System.Drawing.Size(109, 308);
            this.rtbDisplay.TabIndex = 30;
            this.rtbDisplay.Text = "";
            // 
            // btnMagInit
            // 
            this.btnMagInit.Location = new System.Drawing.Point(157, 35);
            this.btnMagInit.Name = "btnMagInit";
            this.btnMagInit.Size = new System.Drawing.Size(133, 23);
            this.btnMagInit.TabIndex = 29;
            this.btnMagInit.Text = "Initialize";
            this.btnMagInit.UseVisualStyleBackColor = true;
            this.btnMagInit.Visible = false;
            this.btnMagInit.Click += new System.EventHandler(this.btnMagInit_Click);
            // 
            // frmMagstripe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(447, 424);
            this.Controls.Add(this.btnMagInit);
            this.Controls.Add(this.rtbDisplay);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.txtCardStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMagstripe";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Magstripe Read/Write";
            this.Load += new System.EventHandler(this.frmMagstripe_Load);
            this.grpTrack1.ResumeLayout(false);
            this.grpTrack1.PerformLayout();
            this.grpTrack2.ResumeLayout(false);
            this.grpTrack2.PerformLayout();
            this.grpTrack3.ResumeLayout(false);
            this.grpTrack3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox txtTrack1Data;
        private System.Windows.Forms.GroupBox grpTrack1;
        private System.Windows.Forms.GroupBox grpTrack2;
        private System.Windows.Forms.TextBox txtTrack2Data;
        private System.Windows.Forms.GroupBox grpTrack3;
        private System.Windows.Forms.TextBox txtTrack3Data;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbLowCoercivity;
        private System.Windows.Forms.RadioButton rbHighCoercivity;
        private System.Windows.Forms.Button btnReadCardData;
        private System.Windows.Forms.Button btnWriteCardData;
        private System.Windows.Forms.TextBox txtCardStatus;
        private System.Windows.Forms.Button btnTracksErase;
        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.RichTextBox rtbDisplay;
        private System.Windows.Forms.Button btnMagInit;
    }
}
