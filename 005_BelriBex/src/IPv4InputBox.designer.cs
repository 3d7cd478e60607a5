namespace BelriBex {
    using System.Drawing;
    using System.Windows.Forms;
    
    
    public partial class IPv4InputBox {
        
        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.TextBox IpField1;
        
        private System.Windows.Forms.TextBox IpField2;
        
        private System.Windows.Forms.TextBox IpField3;
        
        private System.Windows.Forms.TextBox IpField4;
        
        private System.Windows.Forms.Label labelDot1;
        
        private System.Windows.Forms.Label labelDot2;
        
        private System.Windows.Forms.Label labelDot3;
        
        private void InitializeComponent() {
            this.IpField1 = new System.Windows.Forms.TextBox();
            this.IpField2 = new System.Windows.Forms.TextBox();
            this.IpField3 = new System.Windows.Forms.TextBox();
            this.IpField4 = new System.Windows.Forms.TextBox();
            this.labelDot1 = new System.Windows.Forms.Label();
            this.labelDot2 = new System.Windows.Forms.Label();
            this.labelDot3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // IpField1
            // 
            this.IpField1.BackColor = System.Drawing.SystemColors.Window;
            this.IpField1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IpField1.Location = new System.Drawing.Point(3, 4);
            this.IpField1.MaxLength = 3;
            this.IpField1.Name = "IpField1";
            this.IpField1.Size = new System.Drawing.Size(20, 13);
            this.IpField1.TabIndex = 0;
            this.IpField1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IpField1.Validated += new System.EventHandler(this.IpField_Validated);
            this.IpField1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpField_KeyPress);
            this.IpField1.Validating += new System.ComponentModel.CancelEventHandler(this.IpField_Validating);
            // 
            // IpField2
            // 
            this.IpField2.BackColor = System.Drawing.SystemColors.Window;
            this.IpField2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IpField2.Location = new System.Drawing.Point(45, 4);
            this.IpField2.MaxLength = 3;
            this.IpField2.Name = "IpField2";
            this.IpField2.Size = new System.Drawing.Size(20, 13);
            this.IpField2.TabIndex = 1;
            this.IpField2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IpField2.Validated += new System.EventHandler(this.IpField_Validated);
            this.IpField2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpField_KeyPress);
            this.IpField2.Validating += new System.ComponentModel.CancelEventHandler(this.IpField_Validating);
            // 
            // IpField3
            // 
            this.IpField3.BackColor = System.Drawing.SystemColors.Window;
            this.IpField3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IpField3.Location = new System.Drawing.Point(87, 4);
            this.IpField3.MaxLength = 3;
            this.IpField3.Name = "IpField3";
            this.IpField3.Size = new System.Drawing.Size(20, 13);
            this.IpField3.TabIndex = 2;
            this.IpField3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IpField3.Validated += new System.EventHandler(this.IpField_Validated);
            this.IpField3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpField_KeyPress);
            this.IpField3.Validating += new System.ComponentModel.CancelEventHandler(this.IpField_Validating);
            // 
            // IpField4
            // 
            this.IpField4.BackColor = System.Drawing.SystemColors.Window;
            this.IpField4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.IpField4.Location = new System.Drawing.Point(129, 4);
            this.IpField4.MaxLength = 3;
            this.IpField4.Name = "IpField4";
            this.IpField4.Size = new System.Drawing.Size(20, 13);
            this.IpField4.TabIndex = 3;
            this.IpField4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IpField4.Validated += new System.EventHandler(this.IpField_Validated);
            this.IpField4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpField_KeyPress);
            this.IpField4.Validating += new System.ComponentModel.CancelEventHandler(this.IpField_Validating);
            // 
            // labelDot1
            // 
            this.labelDot1.BackColor = System.Drawing.SystemColors.Window;
            this.labelDot1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelDot1.Location = new System.Drawing.Point(29, -1);
            this.labelDot1.Name = "labelDot1";
            this.labelDot1.Size = new System.Drawing.Size(10, 19);
            this.labelDot1.TabIndex = 4;
            this.labelDot1.Text = ".";
            this.labelDot1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // labelDot2
            // 
            this.labelDot2.BackColor = System.Drawing.SystemColors.Window;
            this.labelDot2.Location = new System.Drawing.Point(71, -1);
            this.labelDot2.Name = "labelDot2";
            this.labelDot2.Size = new System.Drawing.Size(10, 19);
            this.labelDot2.TabIndex = 5;
            this.labelDot2.Text = ".";
            this.labelDot2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // labelDot3
            // 
            this.labelDot3.BackColor = System.Drawing.SystemColors.Window;
            this.labelDot3.Location = new System.Drawing.Point(113, -1);
            this.labelDot3.Name = "labelDot3";
            this.labelDot3.Size = new System.Drawing.Size(10, 19);
            this.labelDot3.TabIndex = 6;
            this.labelDot3.Text = ".";
            this.labelDot3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // IPv4InputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.labelDot3);
            this.Controls.Add(this.labelDot2);
            this.Controls.Add(this.labelDot1);
            this.Controls.Add(this.IpField4);
            this.Controls.Add(this.IpField3);
            this.Controls.Add(this.IpField2);
            this.Controls.Add(this.IpField1);
            this.Name = "IPv4InputBox";
            this.Size = new System.Drawing.Size(152, 25);
            this.Validated += new System.EventHandler(this.InputBox_validated);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
