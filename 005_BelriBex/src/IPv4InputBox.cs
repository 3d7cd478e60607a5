using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;

namespace BelriBex
{
    /// <summary>
    /// Input box for an IPv4 address split into four fields.
    /// </summary>
    public partial class IPv4InputBox : System.Windows.Forms.UserControl
    {
        private IPAddress m_IPAddress = new IPAddress(0);

        public IPv4InputBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the IP address shown in the object.
        /// </summary>
        /// <value>The IP address.</value>
        public IPAddress Address
        {
            get { return m_IPAddress;}
            set
            {
                // A null value is ignored, so Address never returns null.
                if (value != null)
                {
                    m_IPAddress = value;
                    UpdateIPFields();
                }
            }
        }

        /// <summary>
        /// Gets or sets the IP address in string format
        /// </summary>
        /// <value>The Ip address string.</value>
        public string AddressText
        {
            get { return m_IPAddress.ToString(); }
            set
            {
                IPAddress ip;
                //if string is unparsable, do not update
                if ( IPAddress.TryParse(value, out ip))
                {
                    m_IPAddress = ip;
                    UpdateIPFields();
                }
            }
        }

        /// <summary>
        /// Updates the text in the GUI to match the current IP address.
        /// </summary>
        private void UpdateIPFields()
        {
            // Byte 0 is the first octet, so the fields read left to right as in dotted notation.
            IpField1.Text = m_IPAddress.GetAddressBytes()[0].ToString();
            IpField2.Text = m_IPAddress.GetAddressBytes()[1].ToString();
            IpField3.Text = m_IPAddress.GetAddressBytes()[2].ToString();
            IpField4.Text = m_IPAddress.GetAddressBytes()[3].ToString();
        }

        /// <summary>
        /// Creates an IP address string from the values in the text fields. Leading zeros are
        /// dropped, so that a field such as "010" reads as decimal 10 and not as octal.
        /// </summary>
        /// <returns>The IP string address.</returns>
        private String BuildIPString()
        {
            string s1 = (IpField1.Text.TrimStart('0').Length > 0) ? IpField1.Text.TrimStart('0') : "0";
            string s2 = (IpField2.Text.TrimStart('0').Length > 0) ? IpField2.Text.TrimStart('0') : "0";
            string s3 = (IpField3.Text.TrimStart('0').Length > 0) ? IpField3.Text.TrimStart('0') : "0";
            string s4 = (IpField4.Text.TrimStart('0').Length > 0) ? IpField4.Text.TrimStart('0') : "0";
            return s1 + "." + s2 + "." + s3 + "." + s4;
       }

        /// <summary>
        /// Updates the IP address from the textbox text fields.
        /// If the resulting string can be parsed into a valid address, then update is successful.
        /// </summary>
        /// <returns>
        /// True if the conversion was successful.   
        /// </returns>
        private bool UpdateIPAddress()
        {
            String ipString = BuildIPString();
            IPAddress ip;
            // With only digits typed and at most three per field, parsing fails only when a field
            // is above 255, for example "300".
            Boolean success = IPAddress.TryParse(ipString, out ip);
            // On failure the stored address keeps its last valid value.
            if (success)
            {
                //we managed to parse it
                m_IPAddress = ip;
             } // Let the edit boxes update it when they lose the focus.
            return success;
        }

        /// <summary>
        /// IP address text field validating event.    When the address is invalid, 
        /// selects the text of the field and keeps the focus on it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The
        /// <see cref="System.ComponentModel.CancelEventArgs"/>
        /// instance containing the event data.</param>
        private void IpField_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
           // Determine if the textbox is still valid.

            if ((sender as TextBox)==null)
            { 
                return ;
            }
            TextBox senderTextBox = sender as TextBox;

            // This rebuilds the address from all four fields, not only the one being left.
            bool bValid = UpdateIPAddress();
            if (!bValid)
            {
                // Selecting the whole entry lets the operator overwrite it at once. Cancelling
                // keeps the focus in this field until it holds a valid number.
                senderTextBox.Select(0,  senderTextBox.Text.Length);
                e.Cancel=true;
                }
        }
        
        /// <summary>
        /// Restricts the user's input on each text box to digits, control keys and the dot character
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The<see cref="System.Windows.Forms.KeyPressEventArgs"/>instance containing the event data.</param>
        private void IpField_KeyPress(object sender, KeyPressEventArgs e)
        {
             // If DOT was entered, move to next textbox.
            if (e.KeyChar == '.')
            {
                // The sender identifies which field had the dot typed, so the focus moves one
                // field to the right.
                if (ReferenceEquals(sender,IpField1))
                {
                    IpField2.Focus();
                }
                else if(ReferenceEquals(sender,IpField2))
                {
                    IpField3.Focus();
                }
                else if(ReferenceEquals(sender,IpField3))
                {
                    IpField4.Focus();
               }
                
                // The dot is never inserted into the text. In the last field it does nothing.
                e.Handled = true;

            }
            else if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                // Only allow digits
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Validated event of the IpField control.
        /// Ensures correct display when the user has navigate to the next IP box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The
        /// <see cref="System.EventArgs"/>
        /// instance containing the event data.</param>
        private void IpField_Validated(object sender, EventArgs e)
        {
           // This runs only after Validating was not cancelled, so the parse here succeeds and
           // stores the address.
           UpdateIPAddress();
        }

        /// <summary>
        /// Handles the Validated event of the InputBox control, Updates the fiels to the correct set the user teminated with tabs 
        /// and didnot correct a bad entry.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void InputBox_validated(object sender, EventArgs e)
        {
            // This rewrites the fields from the stored address, so blank fields now show "0".
            UpdateIPFields();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Component objects are automatically disposed. If you add 
                // something to that collection, please dispose it.
                // Other resources must be disposed explicitly.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
