/*
 * Runs a magnetic card reader/writer from a dialog. Each button sets taskCode and calls Start,
 * which launches one background thread for the matching device routine (read, write, initialise,
 * erase or set coercivity) unless a worker is already running. Every routine disables the content
 * panel, calls the MSR206U object, pushes results back through Control.Invoke helpers and ends
 * with Stop, which clears the running flag and taskCode. The panel is re-enabled when a routine
 * finishes, though initialisation does so only on success. A 500 ms timer repaints the status box
 * from the device's MagAPIState, and closing the form stops the timer, disposes the device and
 * aborts the worker.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PortalPluginsManager.Utils;
using PortalPluginsManager.Magstripe;

namespace PortalPluginsManager
{
    public partial class frmMagstripe : Form
    {
        #region Member Variables
        
        /// <summary>
        /// The device wrapper is created in Load and set to null once disposed, which makes
        /// txtCardStatusChange skip its update.
        /// </summary>
        private MSR206U msr206u;        
        /// <summary>
        /// This flag is true while a worker thread runs, and Start refuses new work until Stop or
        /// EliminateThreads clears it.
        /// </summary>
        private bool m_threadStarted;
        private System.Threading.Thread m_ThreadScan;
        private System.Timers.Timer updateStatus;
        private string[] trackData;
        /// <summary>
        /// Selects the worker in CreateThreads: 1 read, 2 write, 3 initialise, 4 erase, 5 high
        /// coercivity, 6 low coercivity. A value of 0 means no task, and Start ignores it.
        /// </summary>
        private int taskCode = 0;

        #endregion

        public string[] TrackData
        {
            get { return trackData; }
            set { trackData = value; }
        }
        public frmMagstripe()
        {
            InitializeComponent();
            
            this.FormClosing += new FormClosingEventHandler(FrmMagstripe_FormClosing);
            
            
            this.txtTrack2Data.KeyPress += new KeyPressEventHandler(TxtTrack2Data_KeyPress);
            this.txtTrack2Data.TextChanged += new EventHandler(TxtTrack2Data_TextChanged);

            
            this.txtTrack3Data.KeyPress += new KeyPressEventHandler(TxtTrack3Data_KeyPress);
            this.txtTrack3Data.TextChanged += new EventHandler(TxtTrack3Data_TextChanged);
        }

        /// <summary>
        /// Drops any typed character that is neither a digit nor a control key such as Backspace.
        /// Pasted text bypasses this and is checked in TextChanged.
        /// </summary>
        private void TxtTrack2Data_KeyPress(object sender, KeyPressEventArgs e)
        {            
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void TxtTrack2Data_TextChanged(object sender, EventArgs e)
        {           
            // KeyPress does not see pasted text, so this check catches anything other than digits
            // that arrives by paste and clears the box. The separators a card's track holds
            // (: < = >) pass, so a track read from a card stays.
            if (System.Text.RegularExpressions.Regex.IsMatch(txtTrack2Data.Text, "[^0-9:<=>]"))
            {
                MessageBox.Show("Please enter only numbers.");
                txtTrack2DataInvoke(string.Empty);
            }
        }

        private void TxtTrack3Data_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void TxtTrack3Data_TextChanged(object sender, EventArgs e)
        {           
            // Clearing the box raises TextChanged again with empty text, which passes the check,
            // so the message appears once per bad entry.
            if (System.Text.RegularExpressions.Regex.IsMatch(txtTrack3Data.Text, "[^0-9:<=>]"))
            {
                MessageBox.Show("Please enter only numbers.");
                txtTrack3DataInvoke(string.Empty);
            }
        }

        private void frmMagstripe_Load(object sender, EventArgs e)
        {                                
            contentPanel.Enabled = false;
            // TrackData gets one slot per track before any worker can use it.
            TrackData = new string[3];
            msr206u = new MSR206U();

            contentPanelChangeEnable(true);
            // System.Timers.Timer fires on a thread-pool thread, so its handler goes through
            // txtCardStatusChange, which marshals the update to the UI thread.
            updateStatus = new System.Timers.Timer();
            updateStatus.Enabled = true;
            updateStatus.Interval = 500;
            updateStatus.Elapsed += new System.Timers.ElapsedEventHandler(this.updateStatus_Elapsed);
            updateStatus.Start();

            // Initialisation is the first worker. It disables the panel again and re-enables it
            // only if Init_Comms succeeds.
            taskCode = 3;
            Start("InitializeMagStripeThread" + Guid.NewGuid());
            txtCardStatusChange("","");
        }

        private void updateStatus_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (updateStatus != null || this.Disposing == false || this.IsDisposed == false)
            {
                txtCardStatusChange("", "");
            }
        }

        /// <summary>
        /// CloseAll stops the timer and releases the device first, then any running worker is
        /// aborted and the task state is reset.
        /// </summary>
        private void FrmMagstripe_FormClosing(object sender, FormClosingEventArgs e)
		{
            CloseAll();
            EliminateThreads();
		}

        /// <summary>
        /// Runs CloseAll and then Close on the UI thread. If either Invoke throws, the catch stops
        /// the timer and releases the device directly instead.
        /// </summary>
        private void CloseForm()
        {
            try
            {
                //To close a children from children
                MethodInvoker closeAll = delegate
                {
                    CloseAll();                   
                };

                //To close itself                
                MethodInvoker closeSelf = delegate
                {
                    this.Close();
                };

                this.Invoke(closeAll);
                this.Invoke(closeSelf);
            }
            catch
            {
                if (updateStatus != null)
                {
                    updateStatus.Stop();
                    updateStatus.Dispose();
                    updateStatus = null;
                }   
                msr206uDestroy();
            }
        }

        public void CloseAll()
        {
            if (updateStatus != null)
            {
                updateStatus.Stop();
                updateStatus.Dispose();
                updateStatus = null;
            }
            msr206uDestroy();
        }

        /// <summary>
        /// Disposes the device only if it is not already disposed, then drops the reference so
        /// repeated calls do nothing.
        /// </summary>
        private void msr206uDestroy()
        {
            if (msr206u != null)
            {
                if (!msr206u.IsDisposed)
                {
                    msr206u.Dispose();
                }
                msr206u = null;
            }
        }

        /// <summary>
        /// Builds the status line from prependText, the text for the current MagAPIState and
        /// appendText, then colours it by the state's numeric value: up to 20 is red, 21 to 40 is
        /// green-yellow and above 40 is orange. For example, a state of 30 gives black text on
        /// green-yellow.
        /// </summary>
        private void txtCardStatusChange(string prependText, string appendText)
        {
            MethodInvoker cardStatus = delegate
            {
                txtCardStatus.Text = prependText + " " + (MagStripeStatus.getStatusText(msr206u.MagAPIState)) + " " + appendText;
                if (((int)msr206u.MagAPIState <= 20))
                {
                    txtCardStatus.BackColor = Color.Red;
                    txtCardStatus.ForeColor = Color.White;
                }
                else if (((int)msr206u.MagAPIState > 20) && ((int)msr206u.MagAPIState <= 40))
                {
                    txtCardStatus.BackColor = Color.GreenYellow;
                    txtCardStatus.ForeColor = Color.Black;
                }
                else if (((int)msr206u.MagAPIState > 40))
                {
                    txtCardStatus.BackColor = Color.Orange;
                    txtCardStatus.ForeColor = Color.Black;
                }
            };
            // The update is skipped when the device is gone. Any exception from Invoke is
            // discarded, so a timer tick cannot fail its caller.
            if ((this.Disposing == false && msr206u != null))
            {
                try
                {
                    if (this.Disposing == false)
                    {
                        this.Invoke(cardStatus);
                    }
                }
                catch
                {
                }
            }       
        }

        private void btnReadCardData_Click(object sender, EventArgs e)
        {
            // The boxes are cleared on the UI thread before the read worker is requested.
            txtTrack1DataInvoke("");
            txtTrack2DataInvoke("");
            txtTrack3DataInvoke("");
            taskCode = 1;
            Start("ReadMagDataThread" + Guid.NewGuid());
        }

        private void btnWriteCardData_Click(object sender, EventArgs e)
        {
            taskCode = 2;
            Start("WriteMagDataThread" + Guid.NewGuid());
        }

        private void btnTracksErase_Click(object sender, EventArgs e)
        {
            taskCode = 4;
            Start("EraseTracksDataThread" + Guid.NewGuid());
        }

        /// <summary>
        /// Only the high button is wired. Both buttons share a group, so choosing low unchecks high
        /// and raises this handler too, which then starts the low-coercivity task.
        /// </summary>
        private void rbHighCoercivity_CheckedChanged(object sender, EventArgs e)
        {
            if (rbHighCoercivity.Checked)
            {
                taskCode = 5;
                Start("HighCoercivitySetThread" + Guid.NewGuid());
            }
            else
            {
                taskCode = 6;
                Start("LowCoercivitySetThread" + Guid.NewGuid());
            }       
            // This runs right after the worker is requested, not after the setting completes, so
            // the status can read Coercivity Set before the device has changed.
            txtCardStatusChange("", "Coercivity Set");
        }

        private void btnMagInit_Click(object sender, EventArgs e)
        {            
            // The designer hides this button, and it becomes visible only after a failed
            // initialisation, so clicking it retries the task that Load starts.
            taskCode = 3;
            Start("InitializeMagStripeThread" + Guid.NewGuid());
            txtCardStatusChange("", "");
        }
     
        #region Gui handlers

        /// <summary>
        /// Each helper below marshals one UI change through Control.Invoke. Invoke blocks the
        /// worker until the UI thread has run the change, so updates appear in call order.
        /// </summary>
        private void contentPanelChangeEnable(bool state)
        {
            MethodInvoker d = delegate
            {
                contentPanel.Enabled = state;
            };
            this.Invoke(d);
            
        }
        private void txtTrack1DataInvoke(string Track1Data)
        {
            MethodInvoker d = delegate
            {
                txtTrack1Data.Text = Track1Data;
                txtTrack1Data.Refresh();
            };
            this.Invoke(d);            
        }
        private void txtTrack2DataInvoke(string Track2Data)
        {
            MethodInvoker d = delegate
            {
                txtTrack2Data.Text = Track2Data;
                txtTrack2Data.Refresh();
            };
            this.Invoke(d);            
        }

        private void txtTrack3DataInvoke(string Track3Data)
        {
            MethodInvoker d = delegate
            {
                txtTrack3Data.Text = Track3Data;
                txtTrack3Data.Refresh();
            };
            this.Invoke(d);            
        }

        private void rtbDisplayInvoke(string text)
        {
            MethodInvoker d = delegate
            {
                rtbDisplay.AppendText(text + "\n");
            };       
            this.Invoke(d);                       
        }

        private void initButtonToggle(bool state)
        {
            MethodInvoker d = delegate
            {
                btnMagInit.Visible = state;
            };
            this.Invoke(d);
        }
        #endregion

        #region Internal APIs
        private void InitializeMagStripe()
        {
            contentPanelChangeEnable(false);
            initButtonToggle(false);

            txtCardStatusChange("", "Initializing");
            bool initStatus = false;

            try
            {
                // There are up to three tries. A success sets the counter to 0, and the decrement
                // that follows ends the loop. A failure shows the count left before the next try.
                // For example, fail, fail, succeed shows 3 and then 2, then enables the panel.
                int initAttempts = 3;
                do
                {
                    initStatus = msr206u.Init_Comms();
                    if (initStatus == true)
                    {
                        contentPanelChangeEnable(true);
                        initAttempts = 0;
                    }
                    else
                    {
                        // A failed Init_Comms is recorded in MagAPIState so the status text and
                        // colour reflect it.
                        msr206u.MagAPIState = MagStripeStatus.magStripeStatus.InitError;
                        txtCardStatusChange("", initAttempts.ToString());
                    }
                    initAttempts--;
                } while (initAttempts > 0);
            }
            catch (Exception ex)
            {
                // An exception leaves initStatus false. After logging, the failure is shown and
                // the Initialize button is revealed, and the check below then repeats both.
                PluginHelpers.LogException(DateTime.Now.ToString(), ex.Message, System.Diagnostics.EventLogEntryType.Error, 358, "InitializeMagStripe");
                txtCardStatusChange("", "Initializing Failure");
                initButtonToggle(true);
            }

            txtCardStatusChange("", "Initializing Attempt Done");

            // Revealing btnMagInit here or in the catch gives the user a way to retry
            // initialisation.
            if (initStatus == false)
            {
                txtCardStatusChange("", "Initializing Failure");
                initButtonToggle(true);
            }
            Stop();
        }

        private void ReadMagData()
        {
            contentPanelChangeEnable(false);                      
            txtCardStatusChange("", "Reading Track Data");
            TrackData[0] = "null";
            TrackData[1] = "";
            TrackData[2] = "";
            // The result of Read_Data is indexed 0 to 2, so it must hold at least three entries,
            // one for each box.
            string[] readTracks = msr206u.Read_Data();
            txtTrack1DataInvoke(readTracks[0]);
            txtTrack2DataInvoke(readTracks[1]);
            txtTrack3DataInvoke(readTracks[2]);
            contentPanelChangeEnable(true);
            Stop();
        }

        private void WriteMagData()
        {
            contentPanelChangeEnable(false);
            txtCardStatusChange("", "Writing Track Data");
            // The boxes are read on the UI thread, as they are written, and shown in upper case.
            string[] tracks = (string[])this.Invoke((Func<string[]>)(() => new[] { txtTrack1Data.Text.ToUpper(), txtTrack2Data.Text.ToUpper(), txtTrack3Data.Text.ToUpper() }));
            // Writing the upper-case text back raises TextChanged. For tracks 2 and 3, digits and
            // the separators still pass that check.
            txtTrack1DataInvoke(tracks[0]);
            txtTrack2DataInvoke(tracks[1]);
            txtTrack3DataInvoke(tracks[2]);
            // HexEncoding turns each upper-cased track into a hex string before it reaches
            // Write_Data.
            string hexTrack1 = HexEncoding.AsciiStringToHexString(tracks[0]);
            string hexTrack2 = HexEncoding.AsciiStringToHexString(tracks[1]);
            string hexTrack3 = HexEncoding.AsciiStringToHexString(tracks[2]);
            msr206u.Write_Data(hexTrack1, hexTrack2, hexTrack3);
            txtCardStatusChange("", "Writing Track Data Done");
            contentPanelChangeEnable(true);
            Stop();
        }

        private void EraseTracksData()
        {
            contentPanelChangeEnable(false);           
            txtTrack1DataInvoke("");
            txtTrack2DataInvoke("");
            txtTrack3DataInvoke("");
            txtCardStatusChange("", "Erasing Track Data");
            // One call erases all three tracks, and the returned string becomes the status suffix.
            string eraseTracksApiErrorStatus = msr206u.Erase_Data(MSR206U.ERASE_TRACKS.ERASE_CARD_TRACKS1_2_3);
            txtCardStatusChange("", eraseTracksApiErrorStatus);
            contentPanelChangeEnable(true);
            Stop();
        }

        private void HighCoercivitySet()
        {
            contentPanelChangeEnable(false);
            txtCardStatusChange("", "Setting High Coercivity");
            bool HighCoercivity = msr206u.Set_HiLoCo(true);
            contentPanelChangeEnable(true);
            Stop();
        }

        private void LowCoercivitySet()
        {
            contentPanelChangeEnable(false);
            txtCardStatusChange("", "Setting Low Coercivity");
            bool LowCoercivity = msr206u.Set_HiLoCo(false);
            contentPanelChangeEnable(true);
            Stop();
        }
        #endregion

        #region Start / Stop
        /// <summary>
        /// Only one worker runs at a time. While m_threadStarted is set, later requests are
        /// dropped, but taskCode has already been overwritten by the caller.
        /// </summary>
        public void Start(string ThreadName)
        {
            if (taskCode != 0)
            {
                if (!(m_threadStarted))
                {
                    CreateThreads(ThreadName);
                    StartThreads();
                    m_threadStarted = true;
                }
            }
        }

        /// <summary>
        /// Maps taskCode to a worker method. Each thread is marked as a background thread, so it
        /// does not keep the process alive after the form closes.
        /// </summary>
        private void CreateThreads(string ThreadName)
        {
            if (taskCode == 1)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(ReadMagData));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
            else if (taskCode == 2)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(WriteMagData));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
            else if (taskCode == 3)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(InitializeMagStripe));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
            else if (taskCode == 4)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(EraseTracksData));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
            else if (taskCode == 5)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(HighCoercivitySet));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
            else if (taskCode == 6)
            {
                m_ThreadScan = new System.Threading.Thread(new System.Threading.ThreadStart(LowCoercivitySet));
                m_ThreadScan.Name = ThreadName;
                m_ThreadScan.IsBackground = true;
            }
        }

        private void StartThreads()
        {
            m_ThreadScan.Start();
        }

        /// <summary>
        /// Each worker calls this as its last step. It does nothing when no worker is marked as
        /// running.
        /// </summary>
        public void Stop()
		{
            if (m_threadStarted == true)
            {
                EliminateThreads();
            }
        }

        /// <summary>
        /// The running flag is cleared before the abort so that Start accepts new work. When
        /// reached from Stop, the thread being aborted is the worker that is making the call.
        /// </summary>
        private void EliminateThreads()
        {
            m_threadStarted = false;
            if (m_ThreadScan != null)
            {
                m_ThreadScan.Abort();
            }
            taskCode = 0;
            m_ThreadScan = null;
        }
        #endregion
    }

}
