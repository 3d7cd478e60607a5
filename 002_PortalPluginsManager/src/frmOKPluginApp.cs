/*
 * A small fixed dialog with the brand icon, the translated plugin manager name, a running notice
 * and the app version; its OK button also answers the Enter key and returns DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PortalPluginsManager
{
    /// <summary>
    /// The tray window of the brands that have no status window: it confirms that the plugin
    /// application is running and shows its version.
    /// </summary>
    public class frmOKPluginApp : Form
    {
        private Label lblRunning;
        private Button btnOK;

        public frmOKPluginApp()
        {
            InitializeComponent();

            this.Icon = Utils.ImageHelper.convertResourcePngBrandToIcon();
            lblRunning.Text = language.Translations.PluginManager + " is running." + Environment.NewLine + "App Version: " + Messages.MessageHelpers.getAppVersion();
        }

        private void InitializeComponent()
        {
            this.lblRunning = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblRunning
            // 
            this.lblRunning.Location = new Point(12, 12);
            this.lblRunning.Name = "lblRunning";
            this.lblRunning.Size = new Size(260, 40);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(197, 60);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // frmOKPluginApp
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(284, 95);
            this.Controls.Add(this.lblRunning);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOKPluginApp";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = language.Translations.PluginStatus;
            this.ResumeLayout(false);
        }
    }
}
