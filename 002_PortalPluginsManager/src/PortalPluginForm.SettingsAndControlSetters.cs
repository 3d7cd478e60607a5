/*
 * Saves the form's settings to the running executable's appSettings file, checks numeric input as
 * it is typed, and provides small setters that change form controls through Invoke, so code on any
 * thread can update the UI. saveSettings copies control values to fixed keys. It clears every
 * extension key unless the extension box is checked and all four required extension fields are
 * filled, then updates the extension label, LED and inputs before saving and refreshing the
 * section. The TextChanged handlers reset a box to a default or stored value whenever its text is
 * not an integer, or, for the three quality boxes, falls outside 0 to 100. Because the setters
 * assign Text, values pushed in through them pass through the same handlers. Some setters ask the
 * form to create its handle first when none exists; the others rely on one already existing, since
 * Invoke needs it.
 */
using System;
using System.Windows.Forms;
using System.Configuration;

namespace PortalPluginsManager
{
    public partial class PortalPluginForm : Form 
    {
        #region Button controls

        // Overload to not change the status since this is set during initalization too.
        private void saveSettings(string btnName)
        {
            // Opens the configuration file of the executable itself, not a per-user file. The
            // Settings indexer returns null for a key that is not in appSettings, so every key
            // below must already exist, or the .Value assignment throws NullReferenceException.
            // Values are stored as the raw control text.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            config.AppSettings.Settings["PluginManagerCheck"].Value = ServiceTimerCheckTextBox.Text;
            config.AppSettings.Settings["PluginManagerStatusCheck"].Value = StatusTimerCheckTextBox.Text;
            config.AppSettings.Settings["PrinterName"].Value = cboPrinters.Text;
            config.AppSettings.Settings["PrinterReaderStation"].Value = cbPrinterReadStation.Text;
            // Check boxes are stored as the literal strings "true" or "false"; an Indeterminate
            // box saves as "false" because only Checked maps to "true".
            config.AppSettings.Settings["Printer_MDE_Enrolment"].Value = cbUseMDEForPrintScan.CheckState == CheckState.Checked ? "true" : "false";
            config.AppSettings.Settings["OmnikeyName"].Value = cboEncoderNames.Text;
            config.AppSettings.Settings["PrintJobRetryInMilliseconds"].Value = txtPrintJobRetry.Text;
            config.AppSettings.Settings["NitgenSecurityLevel"].Value = cbNitgenSecLevel.Text;
            config.AppSettings.Settings["NitgenEnrollQuality"].Value = txtNitgenEnrollQuality.Text;
            config.AppSettings.Settings["NitgenVerifyQuality"].Value = txtNitgenVerifyQuality.Text;
            config.AppSettings.Settings["NitgenIdentifyQuality"].Value = txtNitgenIdentifyQuality.Text;
            config.AppSettings.Settings["MonitorOtherApplications"].Value = cbMonitorOtherApps.CheckState == CheckState.Checked ? "true" : "false";
            config.AppSettings.Settings["DefaultCamera"].Value = cbWebcams.Text;
            config.AppSettings.Settings["ReverseMifareCsn"].Value = reversemifarebox.CheckState == CheckState.Checked ? "true" : "false";

            #region Plugin Extensions
            // Store new values
            if (chkEnableExtension.CheckState == CheckState.Checked && 
                txtExtensionName.Text.Trim().Length > 0 &&
                cbSelectExtension.Text.Trim().Length > 0 &&
                cbExtensionClassNames.Text.Trim().Length > 0 &&
                cbMethodName.Text.Trim().Length > 0
                )
            {
                // Reached only when the box is checked and the name, file, class and method all
                // hold non-blank text after trimming. The stored strings keep any surrounding
                // spaces, and the custom data may be empty.
                PluginExtensionEnabled = chkEnableExtension.CheckState == CheckState.Checked ? true : false;
                config.AppSettings.Settings["Plugin_Extension_Enabled"].Value = chkEnableExtension.CheckState == CheckState.Checked ? "true" : "false";
                config.AppSettings.Settings["Plugin_Extension_Name"].Value = txtExtensionName.Text;
                config.AppSettings.Settings["Plugin_Extension_Assembly_Filename"].Value = cbSelectExtension.Text;
                config.AppSettings.Settings["Plugin_Extension_Assembly_ClassName"].Value = cbExtensionClassNames.Text;
                config.AppSettings.Settings["Plugin_Extension_Assembly_Class_MethodName"].Value = cbMethodName.Text;
                config.AppSettings.Settings["Plugin_Extension_Custom_Enroll_Data"].Value = txtExtensionData.Text;
            }
            else
            {
                // Donot show when settings are loaded and called 
                if (btnName == "BtnSaveSettings" && chkEnableExtension.CheckState == CheckState.Checked && 
                    (txtExtensionName.Text.Trim().Length < 1 ||
                    cbSelectExtension.Text.Trim().Length < 1 || 
                    cbExtensionClassNames.Text.Trim().Length < 1 || 
                    cbMethodName.Text.Trim().Length < 1))
                {
                    // The message appears only for the save button's call, and only when the box
                    // is checked with a blank field. For example, checked with a method name of "
                    // " shows it, while an unchecked box lands in this branch silently. In every
                    // case the lines below turn the extension off and blank all five keys, so an
                    // incomplete setup is not stored as enabled.
                    MessageBox.Show("Not all fields are selected! Check all Extension settings are correct.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Only the file is blanked here; the extension controls keep their text on screen.
                PluginExtensionEnabled = false;
                config.AppSettings.Settings["Plugin_Extension_Enabled"].Value = "false";

                config.AppSettings.Settings["Plugin_Extension_Name"].Value = "";
                config.AppSettings.Settings["Plugin_Extension_Assembly_Filename"].Value = "";
                config.AppSettings.Settings["Plugin_Extension_Assembly_ClassName"].Value = "";
                config.AppSettings.Settings["Plugin_Extension_Assembly_Class_MethodName"].Value = "";
                config.AppSettings.Settings["Plugin_Extension_Custom_Enroll_Data"].Value = "";
            }
            
            //Update UI
            if (PluginExtensionEnabled)
            {
                // PluginExtensionName is not assigned in this method, so the label shows whatever
                // value that field already held.
                ExtensionLabelChange(PluginExtensionName);
                pbExtensionStatus.Image = PortalPluginsManager.Properties.Resources.Status_LED_RED_A_16;
            }
            else
            {
                ExtensionLabelChange(PluginExtensionName);
                pbExtensionStatus.Image = PortalPluginsManager.Properties.Resources.Status_LED_RED_A_16;
            }
            // Runs after the image assignment above and replaces it: green when the extension
            // stayed enabled, red otherwise.
            ExtensionLabelImageVisible(PluginExtensionEnabled);
            // Makes the extension inputs editable only when the extension stayed enabled; a
            // rejected save leaves them filled but disabled.
            ExtensionControlsEnable(PluginExtensionEnabled);
            #endregion


            // Modified mode writes only the settings changed since the file was opened.
            config.Save(ConfigurationSaveMode.Modified);

            // Drops the cached appSettings section, so the next ConfigurationManager.AppSettings
            // read loads the values just written instead of the ones cached earlier.
            ConfigurationManager.RefreshSection("appSettings");
        }
        /// <summary>
        /// Accepts whatever Int32.TryParse accepts with its default style and the current culture.
        /// Surrounding spaces and a leading sign pass, so " +7 " is true, while "", "3.5" and
        /// "2147483648" (one past Int32.MaxValue) are false.
        /// </summary>
        public static bool IsInteger(string value)
     {
      int number;
      if (Int32.TryParse(value, out number))
      {
       return true;
      }
      return false;
 
     }

       /// <summary>
       /// Runs on every change, including Text assignments from txtNitgenIdentifyQualityChange and
       /// the reset below. The reset value "50" passes, so the re-entry the reset causes ends
       /// without a second message.
       /// </summary>
       private void txtNitgenIdentifyQuality_TextChanged(object sender, EventArgs e)
       {
        int number = 50;
        // A failed TryParse sets number to 0, discarding the initial 50. IsInteger is therefore
        // what rejects "abc", since 0 alone would pass the range test.
        Int32.TryParse(txtNitgenIdentifyQuality.Text, out number);
        // Accepted range is 0 to 100. For example, "101", "-5" and "abc" reset the box to "50".
        if ((IsInteger(txtNitgenIdentifyQuality.Text)) && (number >= 0) && (number < 101))
        {
        }
            else
            {
            // An empty box also fails, so deleting every digit shows the message and puts "50"
            // back.
            showMessageBoxError("Invalid Value!");
                txtNitgenIdentifyQuality.Text = "50";
                txtNitgenIdentifyQuality.Focus();
            }
       }
       private void txtNitgenVerifyQuality_TextChanged(object sender, EventArgs e)
       {
        // Same rule as the identify box: 0 to 100, with "30" as the default.
        int number = 30;
        Int32.TryParse(txtNitgenVerifyQuality.Text, out number);
        if ((IsInteger(txtNitgenVerifyQuality.Text)) && (number >= 0) && (number < 101))
        {
        }
            else
            {
                showMessageBoxError("Invalid Value!");
                // The default has to be in range itself, because assigning it re-enters this
                // handler.
                txtNitgenVerifyQuality.Text = "30";
                txtNitgenVerifyQuality.Focus();
            }
       }
       private void txtNitgenEnrollQuality_TextChanged(object sender, EventArgs e)
       {
        // Same rule as the identify box: 0 to 100, with "50" as the default.
        int number = 50;
        Int32.TryParse(txtNitgenEnrollQuality.Text, out number);
        if ((IsInteger(txtNitgenEnrollQuality.Text)) && (number >= 0) && (number < 101))
        {
        }
            else
            {
                showMessageBoxError("Invalid Value!");
                txtNitgenEnrollQuality.Text = "50";
                txtNitgenEnrollQuality.Focus();
            }
       }
       /// <summary>
       /// Only the integer form is checked here, with no range, so "-3" or "999" stay while "abc"
       /// becomes "5".
       /// </summary>
       private void cbNitgenSecLevel_TextChanged(object sender, EventArgs e)
       {
        if (IsInteger(cbNitgenSecLevel.Text))
        {
        }
        else
        {
                showMessageBoxError("This is not a valid Number format!");
                cbNitgenSecLevel.Text = "5";
                cbNitgenSecLevel.Focus();
            }
       }
       private void ServiceTimerCheckTextBox_TextChanged(object sender, EventArgs e)
       {
            if (IsInteger(ServiceTimerCheckTextBox.Text))
            {
            }
            else
            {
                showMessageBoxError("This is not a valid Number format.");
                // Restores whatever PluginManagerCheck currently holds rather than a fixed number;
                // an integer's ToString passes IsInteger, so the re-entry is quiet.
                ServiceTimerCheckTextBox.Text = PluginManagerCheck.ToString();
                ServiceTimerCheckTextBox.Focus();
            }
       }
       private void StatusTimerCheckTextBox_TextChanged(object sender, EventArgs e)
       {
            if (IsInteger(StatusTimerCheckTextBox.Text))
            {
            }
            else
            {
                showMessageBoxError("This is not a valid Number format.");
                // Same pattern, restoring PluginManagerStatusCheck.
                StatusTimerCheckTextBox.Text = PluginManagerStatusCheck.ToString();
                StatusTimerCheckTextBox.Focus();
            }
       }
       private void TxtPrintJobRetry_TextChanged(object sender, EventArgs e)
       {
            if (IsInteger(txtPrintJobRetry.Text))
            {
            }
            else
            {
                showMessageBoxError("This is not a valid Number format.");
                // No range is enforced for the retry delay, so "0" or "-1" are kept and later
                // saved as typed.
                txtPrintJobRetry.Text = PrintJobRetryInMilliseconds.ToString();
                txtPrintJobRetry.Focus();
            }
       }
#endregion Button Controls

        private void showMessageBoxError(string text)
        {
            // MessageBox.Show is modal, so the calling handler's reset and Focus wait until the
            // user closes the box.
            MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #region Extension Control
        // Extension Tab Controls
        private void chkExtensionEnabledSet(bool value)
        {
            // Invoke runs the delegate on the thread that owns the form's handle and blocks the
            // caller until it finishes. It needs a handle, so the check below asks the form to
            // create its control when none exists yet.
            MethodInvoker method;
            method = delegate { 
                // Assigning Checked raises the box's CheckedChanged event on the UI thread when
                // the value actually changes.
                chkEnableExtension.Checked = value;
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        // Plugin Extension Name set
        private void txtPluginExtensionNameSet(string value)
        {
            MethodInvoker method;
            method = delegate { 
                txtExtensionName.Text = value; 
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        // Plugin Extension Library
        private void cbPluginExtensionLibraryAdd(string text)
        {
            MethodInvoker method;
            method = delegate {
                // Add does not check for duplicates, so refilling without clearing first lists a
                // file twice.
                cbSelectExtension.Items.Add(text);
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionLibrarySelectIndex(int index)
        {
            MethodInvoker method;
            method = delegate {
                // The index must be from -1 (no selection) to Items.Count - 1. For example, 2 with
                // two items throws ArgumentOutOfRangeException, which Invoke passes back to the
                // calling thread.
                cbSelectExtension.SelectedIndex = index; 
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionLibraryItemsClear()
        {
            MethodInvoker method;
            method = delegate { 
                // Clearing Items alone can leave typed text in an editable combo box; ResetText
                // empties that too, so saveSettings then sees a blank field.
                cbSelectExtension.Items.Clear();
                cbSelectExtension.ResetText();
                };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        // Plugin Extension Class Names
        private void cbPluginExtensionClassNameAdd(string text)
        {
            MethodInvoker method;
            method = delegate {
                // Same add, select and clear pattern as the library combo box, here for class
                // names.
                cbExtensionClassNames.Items.Add(text);
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionClassNameSelectIndex(int index)
        {
            MethodInvoker method;
            method = delegate {
                cbExtensionClassNames.SelectedIndex = index;
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionClassNameItemsClear()
        {
            MethodInvoker method;
            method = delegate {
                cbExtensionClassNames.Items.Clear();
                cbExtensionClassNames.ResetText();
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        // Plugin Extension Method names
        private void cbPluginExtensionMethodNameAdd(string text)
        {
            MethodInvoker method;
            method = delegate {
                // Same pattern again, for method names.
                cbMethodName.Items.Add(text);
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionMethodNameSelectIndex(int index)
        {
            MethodInvoker method;
            method = delegate {
                cbMethodName.SelectedIndex = index;
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        private void cbPluginExtensionMethodNameItemsClear()
        {
            MethodInvoker method;
            method = delegate {
                cbMethodName.Items.Clear();
                cbMethodName.ResetText();
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }

        // Plugin Extension Custom Enroll data
        private void txtPluginExtensionCustomDataSet(string value)
        {
            MethodInvoker method;
            method = delegate {
                // The custom data is optional: saveSettings stores it even when it is empty.
                txtExtensionData.Text = value;
            };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        #endregion Extension Control

        // Encoder ComboBox

        private void cboEncoderNamesChange(string text)
        {
            MethodInvoker method;
            method = delegate {
                    // Sets the text rather than a selection; in an editable combo box the text
                    // need not match a listed encoder.
                    cboEncoderNames.Text = text;
            };
            if (!this.IsHandleCreated)
                this.CreateControl();

            this.Invoke(method);
        }
        private void cboEncoderItemsClear()
        {
            MethodInvoker method;
            method = delegate {
                    cboEncoderNames.Items.Clear();
                }; 
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
        private void cboEncoderNamesAdd(string text)
        {
            MethodInvoker method;
            method = delegate {
                    cboEncoderNames.Items.Add(text);
                }; 
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
       
        private void cboEncoderNamesSelectIndex(int index)
        {
            MethodInvoker method;
            // Same index range rule as the extension combo boxes.
            method = delegate { cboEncoderNames.SelectedIndex = index; };
            if (!this.IsHandleCreated)
                this.CreateControl();
            this.Invoke(method);
        }
       
       private void StatusTimerCheckTextBoxChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Assigning Text fires StatusTimerCheckTextBox_TextChanged, so a non-integer string
               // is replaced by PluginManagerStatusCheck and shows an error.
               StatusTimerCheckTextBox.Text = text;
           };
           // This setter has no handle check, so Invoke throws InvalidOperationException if the
           // form has no handle yet.
           this.Invoke(method);
       }
       
      private void ServiceTimerCheckTextBoxChange(string text)
      {
            MethodInvoker method;
            method = delegate {
              // Goes through ServiceTimerCheckTextBox_TextChanged in the same way.
              ServiceTimerCheckTextBox.Text = text;
          };
          this.Invoke(method);

      }
      
       private void cboPrintersChange(string text)
      {
            MethodInvoker method;
            method = delegate {
              // This text is what saveSettings stores as PrinterName.
              cboPrinters.Text = text;
          };
          this.Invoke(method);
      }
      private void cboPrinterReadStationChange(string text)
      {
            MethodInvoker method;
            method = delegate {
              // This text is what saveSettings stores as PrinterReaderStation.
              cbPrinterReadStation.Text = text;
          };
          this.Invoke(method);
      }
       private void txtPrintJobRetryChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Goes through TxtPrintJobRetry_TextChanged; a non-integer becomes
               // PrintJobRetryInMilliseconds.
               txtPrintJobRetry.Text = text;
           };
           this.Invoke(method);
       }
       private void cbNitgenSecLevelChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Goes through cbNitgenSecLevel_TextChanged; for example, "high" becomes "5" with a
               // message.
               cbNitgenSecLevel.Text = text;
           };
           this.Invoke(method);
       }
       private void txtNitgenEnrollQualityChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Goes through the enroll handler, so a loaded "150" is replaced by "50" with a
               // message.
               txtNitgenEnrollQuality.Text = text;
           };
           this.Invoke(method);
       }
       private void txtNitgenVerifyQualityChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Out-of-range or non-integer values are replaced by "30" in the verify handler.
               txtNitgenVerifyQuality.Text = text;
           };
           this.Invoke(method);
       }
       private void txtNitgenIdentifyQualityChange(string text)
       {
            MethodInvoker method;
            method = delegate {
               // Out-of-range or non-integer values are replaced by "50" in the identify handler.
               txtNitgenIdentifyQuality.Text = text;
           };
           this.Invoke(method);
       }

        
       private void MDELabelChange(string labelText)
       {
            MethodInvoker method;
            method = delegate 
            {
                MDELabel.Text = labelText;
          };
          this.Invoke(method);
      }
      
      private void DevicesTextBoxChange(string Text)
       {
            MethodInvoker method;
            method = delegate
            {
                DevicesTextBox.Text = Text;
          };
          this.Invoke(method);
      }
      
      private void ExtensionTextBoxChange(string Text)
      {
            MethodInvoker method;
          
            method = delegate
            {
                // Replaces the whole results text rather than appending to it.
                txtExtensionResults.Text = Text;
          };
          this.Invoke(method);
      }

      private void txtCardScanResultChange(string Text)
      {
            MethodInvoker method;
            method = delegate
            {
                txtCardScanResult.Text = Text;
             };
             this.Invoke(method);
      }
      
      private void txtOmnikeyMessagesChange(string Text)
      {
            MethodInvoker method;
            method = delegate
            {
                txtOmnikeyMessages.Text = Text;
            };
            try
            {
                // Any exception from Invoke, for example when the form has no handle or has been
                // disposed, is caught, so the message is dropped and the caller carries on.
                this.Invoke(method);
            }
            catch (Exception e)
            {
                // Ignore if form is not visible
            }
        }

    private void TestMDEButtonEnable(bool status){
        MethodInvoker method;
        method = delegate {
            // One flag sets both MDE test buttons in a single UI-thread call.
            TestMDEButton.Enabled = status;
            btnMDETestImprox.Enabled = status;
      };
      this.Invoke(method);
  }


 private void TestSagemButtonEnable(bool status){
    MethodInvoker method;
    method = delegate {
        TestSagemButton.Enabled = status;
  };
  this.Invoke(method);
}
private void btnTestSagemCFV170Enable(bool status){
    MethodInvoker method;
    method = delegate {
        btnTestSagemCFV170.Enabled = status;
  };
  this.Invoke(method);
}

private void SagemLabelChange(string labelText){
    MethodInvoker method;
    method = delegate 
        {
        SagemStatusLabel.Text = labelText;
  };
  this.Invoke(method);
}
private void TestSupremaButtonEnable(bool status){
    MethodInvoker method;
    method = delegate {
        TestSupremaButton.Enabled = status;
  };
  this.Invoke(method);
}
private void TestNitgenButtonEnable(bool status){
    MethodInvoker method;
    method = delegate {
        TestNitgenButton.Enabled = status;
   };
   this.Invoke(method);
}

private void TestPrinterEnable(bool status){
    MethodInvoker method;
    method = delegate {
        // One flag sets all three debug buttons together.
        btnPrinterDebugOnly.Enabled = status;
        btnEjectCard.Enabled = status;
        btnOmnikeyDebug.Enabled = status;
   };
   this.Invoke(method);
}

private void btnTestOmnikeyEnable(bool status){
  MethodInvoker method;
  method = delegate {
      // One flag sets all four encoder card buttons together.
      btnTestOmnikey.Enabled = status;
      btnWriteToCard.Enabled = status;
      btnReadCardData.Enabled = status;
      btnClearDataFromCard.Enabled = status;
  };
  this.Invoke(method);
}
private void MagstripeLabelChange(string labelText){
    MethodInvoker method;
    method = delegate 
    {
        lblMagstripeStatus.Text = labelText;
    };
    this.Invoke(method);
}
private void TestMagstripeButtonEnable(bool status){
    MethodInvoker method;
    method = delegate {
        btnTestMagstripe.Enabled = status;
  };
  this.Invoke(method);
}
private void ExtensionLabelChange(string labelText){
    MethodInvoker method;
    method = delegate 
    {
        lblExtension.Text = labelText;
  };
  this.Invoke(method);
}

private void ExtensionLabelImageVisible(bool value){
  MethodInvoker method;
  method = delegate 
  { 
      // saveSettings calls this after setting its own image, so the colour chosen here is the one
      // left on screen.
      if (value)
        pbExtensionStatus.Image = PortalPluginsManager.Properties.Resources.Status_LED_GREEN_A_16;
    else
        pbExtensionStatus.Image = PortalPluginsManager.Properties.Resources.Status_LED_RED_A_16;

};
this.Invoke(method);
}

private void ExtensionControlsEnable(bool value)
    {
        // Only the extension input fields change here.
        MethodInvoker method;
        method = delegate
       {
           // chkEnableExtension is not in this list: it is how the extension is switched on.
           cbSelectExtension.Enabled = value;
           cbExtensionClassNames.Enabled = value;
           txtExtensionName.Enabled = value;
           cbMethodName.Enabled = value;
           txtExtensionData.Enabled = value;
       };
        this.Invoke(method);
    }

private void CameraLabelChange(string labelText){
    MethodInvoker method;
    method = delegate 
    {
        lblCameraStatus.Text = labelText;
  };
  this.Invoke(method);
}

private void TestBtnTakePhotoEnable(bool status)
{
    MethodInvoker method;
    method = delegate
    {
        btnTakePhoto.Enabled = status;
   };
   this.Invoke(method);
}

private void TestAllavanButtonEnable(bool status){
    MethodInvoker method;
    method = delegate {
        btnTestAllavan.Enabled = status;
   };
   this.Invoke(method);
}

private void TestControlIDButtonEnable(bool status)
{
    MethodInvoker method;
    method = delegate
    {
        btnTestControlid.Enabled = status;
    };
    this.Invoke(method);
}

private void cboAllavanDevicesAdd(string text)
{
    MethodInvoker method;
    method = delegate
    {
        // Like the extension combo boxes, Add keeps duplicates, and the handle check lets this run
        // before the form has been shown.
        cboAllavanDevices.Items.Add(text);
    };
    if (!this.IsHandleCreated)
        this.CreateControl();
    this.Invoke(method);
    }
    }   //end of class
}
