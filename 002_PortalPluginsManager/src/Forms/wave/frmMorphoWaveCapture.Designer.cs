namespace PortalPluginsManager.Forms.wave
{
    partial class frmMorphoWaveCapture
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
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.gbStatus = new System.Windows.Forms.GroupBox();
            this.lb_slap_events = new System.Windows.Forms.ListBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.pb_slap_display = new System.Windows.Forms.PictureBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.gb_slap_final4 = new System.Windows.Forms.GroupBox();
            this.pb_slap_final4 = new System.Windows.Forms.PictureBox();
            this.gb_slap_final3 = new System.Windows.Forms.GroupBox();
            this.pb_slap_final3 = new System.Windows.Forms.PictureBox();
            this.gb_slap_final2 = new System.Windows.Forms.GroupBox();
            this.pb_slap_final2 = new System.Windows.Forms.PictureBox();
            this.gb_slap_final1 = new System.Windows.Forms.GroupBox();
            this.pb_slap_final1 = new System.Windows.Forms.PictureBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.lblCommands = new System.Windows.Forms.Label();
            this.btnEnrol = new System.Windows.Forms.Button();
            this.btnStopEnrol = new System.Windows.Forms.Button();
            this.tableLayoutPanel3.SuspendLayout();
            this.gbStatus.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_display)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.gb_slap_final4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final4)).BeginInit();
            this.gb_slap_final3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final3)).BeginInit();
            this.gb_slap_final2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final2)).BeginInit();
            this.gb_slap_final1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final1)).BeginInit();
            this.groupBox12.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.gbStatus, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.groupBox12, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10.7275F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 65.88235F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 23.52941F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(810, 616);
            this.tableLayoutPanel3.TabIndex = 8;
            // 
            // gbStatus
            // 
            this.gbStatus.Controls.Add(this.lb_slap_events);
            this.gbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbStatus.Location = new System.Drawing.Point(3, 473);
            this.gbStatus.Name = "gbStatus";
            this.gbStatus.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.gbStatus.Size = new System.Drawing.Size(804, 140);
            this.gbStatus.TabIndex = 1;
            this.gbStatus.TabStop = false;
            // 
            // lb_slap_events
            // 
            this.lb_slap_events.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lb_slap_events.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_slap_events.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lb_slap_events.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_slap_events.FormattingEnabled = true;
            this.lb_slap_events.HorizontalScrollbar = true;
            this.lb_slap_events.Location = new System.Drawing.Point(10, 13);
            this.lb_slap_events.Name = "lb_slap_events";
            this.lb_slap_events.ScrollAlwaysVisible = true;
            this.lb_slap_events.Size = new System.Drawing.Size(794, 127);
            this.lb_slap_events.TabIndex = 11;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.groupBox11, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 68);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 399F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(804, 399);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.pb_slap_display);
            this.groupBox11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox11.Location = new System.Drawing.Point(405, 3);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(396, 393);
            this.groupBox11.TabIndex = 0;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "Live acquisition";
            // 
            // pb_slap_display
            // 
            this.pb_slap_display.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_slap_display.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_slap_display.Location = new System.Drawing.Point(3, 16);
            this.pb_slap_display.Name = "pb_slap_display";
            this.pb_slap_display.Size = new System.Drawing.Size(390, 374);
            this.pb_slap_display.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_slap_display.TabIndex = 2;
            this.pb_slap_display.TabStop = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.tableLayoutPanel2);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Location = new System.Drawing.Point(3, 3);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(396, 393);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Enroll final images";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.gb_slap_final4, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.gb_slap_final3, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.gb_slap_final2, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.gb_slap_final1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(390, 374);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // gb_slap_final4
            // 
            this.gb_slap_final4.Controls.Add(this.pb_slap_final4);
            this.gb_slap_final4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_slap_final4.Location = new System.Drawing.Point(198, 190);
            this.gb_slap_final4.Name = "gb_slap_final4";
            this.gb_slap_final4.Size = new System.Drawing.Size(189, 181);
            this.gb_slap_final4.TabIndex = 3;
            this.gb_slap_final4.TabStop = false;
            // 
            // pb_slap_final4
            // 
            this.pb_slap_final4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_slap_final4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_slap_final4.Location = new System.Drawing.Point(3, 16);
            this.pb_slap_final4.Name = "pb_slap_final4";
            this.pb_slap_final4.Padding = new System.Windows.Forms.Padding(1);
            this.pb_slap_final4.Size = new System.Drawing.Size(183, 162);
            this.pb_slap_final4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_slap_final4.TabIndex = 13;
            this.pb_slap_final4.TabStop = false;
            // 
            // gb_slap_final3
            // 
            this.gb_slap_final3.Controls.Add(this.pb_slap_final3);
            this.gb_slap_final3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_slap_final3.Location = new System.Drawing.Point(3, 190);
            this.gb_slap_final3.Name = "gb_slap_final3";
            this.gb_slap_final3.Size = new System.Drawing.Size(189, 181);
            this.gb_slap_final3.TabIndex = 2;
            this.gb_slap_final3.TabStop = false;
            // 
            // pb_slap_final3
            // 
            this.pb_slap_final3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_slap_final3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_slap_final3.Location = new System.Drawing.Point(3, 16);
            this.pb_slap_final3.Name = "pb_slap_final3";
            this.pb_slap_final3.Padding = new System.Windows.Forms.Padding(1);
            this.pb_slap_final3.Size = new System.Drawing.Size(183, 162);
            this.pb_slap_final3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_slap_final3.TabIndex = 13;
            this.pb_slap_final3.TabStop = false;
            // 
            // gb_slap_final2
            // 
            this.gb_slap_final2.Controls.Add(this.pb_slap_final2);
            this.gb_slap_final2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_slap_final2.Location = new System.Drawing.Point(198, 3);
            this.gb_slap_final2.Name = "gb_slap_final2";
            this.gb_slap_final2.Size = new System.Drawing.Size(189, 181);
            this.gb_slap_final2.TabIndex = 1;
            this.gb_slap_final2.TabStop = false;
            // 
            // pb_slap_final2
            // 
            this.pb_slap_final2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_slap_final2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_slap_final2.Location = new System.Drawing.Point(3, 16);
            this.pb_slap_final2.Name = "pb_slap_final2";
            this.pb_slap_final2.Padding = new System.Windows.Forms.Padding(1);
            this.pb_slap_final2.Size = new System.Drawing.Size(183, 162);
            this.pb_slap_final2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_slap_final2.TabIndex = 13;
            this.pb_slap_final2.TabStop = false;
            // 
            // gb_slap_final1
            // 
            this.gb_slap_final1.Controls.Add(this.pb_slap_final1);
            this.gb_slap_final1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_slap_final1.Location = new System.Drawing.Point(3, 3);
            this.gb_slap_final1.Name = "gb_slap_final1";
            this.gb_slap_final1.Size = new System.Drawing.Size(189, 181);
            this.gb_slap_final1.TabIndex = 0;
            this.gb_slap_final1.TabStop = false;
            // 
            // pb_slap_final1
            // 
            this.pb_slap_final1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_slap_final1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_slap_final1.Location = new System.Drawing.Point(3, 16);
            this.pb_slap_final1.Name = "pb_slap_final1";
            this.pb_slap_final1.Padding = new System.Windows.Forms.Padding(1);
            this.pb_slap_final1.Size = new System.Drawing.Size(183, 162);
            this.pb_slap_final1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_slap_final1.TabIndex = 13;
            this.pb_slap_final1.TabStop = false;
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.btnStopEnrol);
            this.groupBox12.Controls.Add(this.btnEnrol);
            this.groupBox12.Controls.Add(this.lblCommands);
            this.groupBox12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox12.Location = new System.Drawing.Point(3, 3);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(804, 59);
            this.groupBox12.TabIndex = 5;
            this.groupBox12.TabStop = false;
            // 
            // lblCommands
            // 
            this.lblCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCommands.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCommands.Location = new System.Drawing.Point(3, 16);
            this.lblCommands.Name = "lblCommands";
            this.lblCommands.Size = new System.Drawing.Size(798, 40);
            this.lblCommands.TabIndex = 0;
            this.lblCommands.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnEnrol
            // 
            this.btnEnrol.Location = new System.Drawing.Point(5, 19);
            this.btnEnrol.Name = "btnEnrol";
            this.btnEnrol.Size = new System.Drawing.Size(75, 23);
            this.btnEnrol.TabIndex = 1;
            this.btnEnrol.Text = "Enroll";
            this.btnEnrol.UseVisualStyleBackColor = true;
            this.btnEnrol.Click += new System.EventHandler(this.BtnEnrol_Click);
            // 
            // btnStopEnrol
            // 
            this.btnStopEnrol.Location = new System.Drawing.Point(86, 19);
            this.btnStopEnrol.Name = "btnStopEnrol";
            this.btnStopEnrol.Size = new System.Drawing.Size(75, 23);
            this.btnStopEnrol.TabIndex = 2;
            this.btnStopEnrol.Text = "Cancel";
            this.btnStopEnrol.UseVisualStyleBackColor = true;
            this.btnStopEnrol.Click += new System.EventHandler(this.BtnStopEnrol_Click);
            // 
            // frmMorphoWaveCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(810, 616);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Name = "frmMorphoWaveCapture";
            this.Text = "Morpho Wave Desktop Capture";
            this.Load += new System.EventHandler(this.FrmMorphoWaveCapture_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.gbStatus.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox11.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_display)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.gb_slap_final4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final4)).EndInit();
            this.gb_slap_final3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final3)).EndInit();
            this.gb_slap_final2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final2)).EndInit();
            this.gb_slap_final1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_slap_final1)).EndInit();
            this.groupBox12.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox gbStatus;
        private System.Windows.Forms.ListBox lb_slap_events;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox11;
        private System.Windows.Forms.PictureBox pb_slap_display;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox gb_slap_final4;
        private System.Windows.Forms.PictureBox pb_slap_final4;
        private System.Windows.Forms.GroupBox gb_slap_final3;
        private System.Windows.Forms.PictureBox pb_slap_final3;
        private System.Windows.Forms.GroupBox gb_slap_final2;
        private System.Windows.Forms.PictureBox pb_slap_final2;
        private System.Windows.Forms.GroupBox gb_slap_final1;
        private System.Windows.Forms.PictureBox pb_slap_final1;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.Label lblCommands;
        private System.Windows.Forms.Button btnStopEnrol;
        private System.Windows.Forms.Button btnEnrol;
    }
}
