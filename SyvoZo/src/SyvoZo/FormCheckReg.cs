/*
 * Connects to a Windows CE device over RAPI, then shows whether a key exists under the device's
 * HKEY_LOCAL_MACHINE. It also offers buttons that start the desktop application manager with a
 * setup .ini stored beside the assembly. Each connect attempt runs two threads: one waits on RAPI
 * and one fills the progress bar. Both threads report back to the UI thread through Invoke. The
 * progress thread stops sleeping once _isConnected turns true, and that flag is only written in
 * OnConnect. The device registry is read only after a successful connect, and Dispose ends any
 * running attempt and uninitializes RAPI.
 */
namespace SyvoZo
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public class FormCheckReg : Form
    {
        /// <summary>
        /// Called through Invoke by the progress thread. The constructor assigns it directly, so
        /// the event below is not needed to wire it.
        /// </summary>
        private progressDelegate progressHandler;
        /// <summary>
        /// Called through Invoke by the connect thread with the outcome and message, so OnConnect
        /// always runs on the UI thread.
        /// </summary>
        private connectDelegate connectHandler;
        private Thread progressThread;
        private Thread connectThread;
        private ProgressBar progressBar1;
        private Label label2;
        private Button buttonConnect;
        private Button buttonOK;
        private Label lblInstalled;
        private Label labelStatus;
        private PictureBox pictureBox1;
        private Label label3;
        private GroupBox groupBox1;
        private Panel panel1;
        private GroupBox groupBox2;
        private Button buttonInstallRemote;
        private GroupBox groupBox3;
        private Button buttonCancel;
        private Label label1;
        private Label label4;
        /// <summary>
        /// The HRESULT and wait codes compared against the native returns below.
        /// </summary>
        public const uint S_OK = 0;
        public const uint E_FAIL = 0x80004005;
        public const uint WAIT_FAILED = uint.MaxValue;
        public const uint WAIT_TIMEOUT = 258;
        private IContainer components = null;
        /// <summary>
        /// Holds "" after a success. On failure it is written by the connect thread and then
        /// written again by OnConnect on the UI thread.
        /// </summary>
        private string _errorDescription = "";
        /// <summary>
        /// Stays false until OnConnect receives true, which also ends connect() retries and the
        /// progress pacing.
        /// </summary>
        private bool _isConnected = false;

        /// <summary>
        /// Synchronized accessors lock on the form instance while the delegate field is combined or
        /// removed.
        /// </summary>
        private event progressDelegate Progress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                progressHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                progressHandler -= value;
            }
        }

        private event connectDelegate Connected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                connectHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                connectHandler -= value;
            }
        }

        /// <summary>
        /// Opens a key in the connected device's registry, not the desktop's.
        /// </summary>
        [DllImport("rapi.dll", CharSet=CharSet.Unicode)]
        private static extern uint CeRegOpenKeyEx(uint HKEY, string lpSubKey, int ulOptions, int samDesired, out uint phkResult);
        [DllImport("rapi.dll")]
        private static extern int CeRegCloseKey(uint hKey);
        [DllImport("rapi.dll", ExactSpelling=true, CharSet=CharSet.Unicode)]
        private static extern uint CeRegQueryValueEx(uint hKey, string lpValueName, uint lpReserved, ref uint lpType, uint pValue, ref uint lpchData);
        [DllImport("rapi.dll", CharSet=CharSet.Unicode, SetLastError=true)]
        internal static extern int CeGetLastError();
        [DllImport("rapi.dll", CharSet=CharSet.Unicode)]
        internal static extern int CeRapiUninit();
        /// <summary>
        /// The handle is passed as a 32-bit uint, to match the heRapiInit field it is given.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Ansi)]
        public static extern uint WaitForSingleObject(uint hHandle, int milliseconds);
        /// <summary>
        /// Returns at once; the connection completes later, signalling heRapiInit and leaving its
        /// result in hrRapiInit.
        /// </summary>
        [DllImport("rapi.dll", CharSet=CharSet.Unicode)]
        public static extern uint CeRapiInitEx([MarshalAs(UnmanagedType.Struct)]ref RAPIINIT pRapiInit);

        /// <summary>
        /// groupBox2 shows only when NETCompactFramework\NETSetup.ini sits beside the running
        /// assembly. Otherwise the form height drops to 0x188 (392) pixels.
        /// </summary>
        public FormCheckReg()
        {
            this.InitializeComponent();
            base.Load += new EventHandler(this.FormCheckReg_Load);
            this.progressHandler = new progressDelegate(this.OnProgress);
            this.connectHandler = new connectDelegate(this.OnConnect);
            if (File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"NETCompactFramework\NETSetup.ini")))
            {
                this.groupBox2.Visible = true;
            }
            else
            {
                this.groupBox2.Visible = false;
                base.Height = 0x188;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                // A form closed while connecting ends both threads, so neither reports to it.
                this.abortAttempt();
                // RAPI is also uninitialized here when the last attempt connected. Failed attempts
                // already called CeRapiUninit.
                if (this._isConnected)
                {
                    CeRapiUninit();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls; the image and icon come from the resources named after
        /// FormCheckReg. groupBox2 starts hidden, and the constructor decides its visibility
        /// afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(FormCheckReg));
            this.buttonConnect = new Button();
            this.progressBar1 = new ProgressBar();
            this.label2 = new Label();
            this.labelStatus = new Label();
            this.lblInstalled = new Label();
            this.buttonOK = new Button();
            this.pictureBox1 = new PictureBox();
            this.label3 = new Label();
            this.groupBox1 = new GroupBox();
            this.panel1 = new Panel();
            this.groupBox2 = new GroupBox();
            this.buttonInstallRemote = new Button();
            this.groupBox3 = new GroupBox();
            this.buttonCancel = new Button();
            this.label1 = new Label();
            this.label4 = new Label();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            base.SuspendLayout();
            this.buttonConnect.Location = new Point(0x1cd, 90);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new Size(90, 0x1b);
            this.buttonConnect.TabIndex = 1;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.Click += new EventHandler(this.buttonConnect_Click);
            this.progressBar1.Location = new Point(0x1a, 90);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(0x1a0, 0x1b);
            this.progressBar1.TabIndex = 2;
            this.label2.Location = new Point(0x18, 0x19);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x22f, 0x3f);
            this.label2.TabIndex = 3;
            this.label2.Tag = "";
            this.label2.Text = "Please start ActiveSync to begin the installation process. Once ActiveSync is Connected, press the Connect button. The installer will check the Pocket PC for the .NET Compact Framework before continuing. Installation of the .NET Compact Framework is required for the Tortavo Remote to work properly.";
            this.labelStatus.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.labelStatus.Location = new Point(0xa3, 0x7d);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(0x101, 20);
            this.labelStatus.TabIndex = 4;
            this.labelStatus.Text = "Attempting to Connect";
            this.lblInstalled.Location = new Point(14, 0x15);
            this.lblInstalled.Name = "lblInstalled";
            this.lblInstalled.Size = new Size(0x22d, 0x3c);
            this.lblInstalled.TabIndex = 5;
            this.lblInstalled.Text = ".NET Compact Framework was detected on your Pocket PC, therefore you do not need to re-install. If you would like to reinstall/repair, check the Install .NET compact framework Checkbox and press Install. ";
            this.buttonOK.Location = new Point(0x1ca, 0x58);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(0x5e, 0x1a);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "Install";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.pictureBox1.Image = (Image) manager.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(0x4a, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x1d7, 0x3a);
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(110, 0x7d);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x33, 20);
            this.label3.TabIndex = 13;
            this.label3.Text = "Status:";
            this.groupBox1.Controls.Add(this.buttonConnect);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Controls.Add(this.labelStatus);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new Point(10, 0x43);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(0x257, 0x98);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Connect to the Pocket PC";
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x26e, 60);
            this.panel1.TabIndex = 15;
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.buttonOK);
            this.groupBox2.Controls.Add(this.lblInstalled);
            this.groupBox2.Location = new Point(10, 0xe2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(0x257, 0x7d);
            this.groupBox2.TabIndex = 0x10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Install .NET Compact Framework";
            this.groupBox2.Visible = false;
            this.buttonInstallRemote.Location = new Point(0x1ca, 0x1c);
            this.buttonInstallRemote.Name = "buttonInstallRemote";
            this.buttonInstallRemote.Size = new Size(0x5c, 0x1a);
            this.buttonInstallRemote.TabIndex = 0x11;
            this.buttonInstallRemote.Text = "Install";
            this.buttonInstallRemote.Click += new EventHandler(this.buttonInstallRemote_Click);
            this.groupBox3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.buttonInstallRemote);
            this.groupBox3.Location = new Point(10, 0x166);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(0x259, 0x40);
            this.groupBox3.TabIndex = 0x12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Install Tortavo Remote";
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.Location = new Point(470, 0x1b9);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 0x1a);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Close";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.label1.Location = new Point(20, 30);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x182, 0x17);
            this.label1.TabIndex = 0x12;
            this.label1.Text = "Install Tortavo Remote to your Pocket PC";
            this.label4.Location = new Point(0x12, 0x5c);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x19a, 0x17);
            this.label4.TabIndex = 8;
            this.label4.Text = "Install .NET Compact Framework for the Pocket PC  (Required)";
            base.AutoScaleBaseSize = new Size(6, 15);
            this.BackColor = SystemColors.Control;
            base.ClientSize = new Size(0x26b, 0x1e2);
            base.Controls.Add(this.groupBox3);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.buttonCancel);
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Name = "FormCheckReg";
            base.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "SyvoZo -Install Tortavo Remote";
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Runs on connectThread. Invoke blocks this thread until OnConnect finishes on the UI
        /// thread, so each branch reports before it uninitializes.
        /// </summary>
        public void RAPIConnect(int millisecondsToWait)
        {
            RAPIINIT rapiinit;
            // 12 bytes is the struct's size: three uint fields of 4 bytes each.
            rapiinit = new RAPIINIT {
                cbSize = 12
            };
            uint handle = CeRapiInitEx(ref rapiinit);
            // Any return other than E_FAIL lets the code go on and wait on the event in heRapiInit.
            if (handle == E_FAIL)
            {
                this._errorDescription = "Unable to initialize connection to device";
                base.Invoke(this.connectHandler, new object[] { false, this._errorDescription });
                CeRapiUninit();
            }
            else
            {
                uint waitResult = WaitForSingleObject(rapiinit.heRapiInit, millisecondsToWait);
                // Each failure branch calls CeRapiUninit itself, so Dispose only uninitializes after
                // a success or during an attempt.
                if (waitResult == WAIT_FAILED)
                {
                    this._errorDescription = "Unable to wait for device: ";
                    base.Invoke(this.connectHandler, new object[] { false, this._errorDescription });
                    CeRapiUninit();
                }
                else if (waitResult == WAIT_TIMEOUT)
                {
                    this._errorDescription = "Timed out waiting for device";
                    base.Invoke(this.connectHandler, new object[] { false, this._errorDescription });
                    CeRapiUninit();
                }
                else if ((int)rapiinit.hrRapiInit < 0)
                {
                    this._errorDescription = "Failed to connect to device";
                    base.Invoke(this.connectHandler, new object[] { false, this._errorDescription });
                    CeRapiUninit();
                }
                else
                {
                    base.Invoke(this.connectHandler, new object[] { true, this._errorDescription });
                }
            }
        }

        /// <summary>
        /// Returns the open status rather than a handle, so 0 (S_OK) means the key exists. An
        /// opened key is closed at once, since only its presence matters.
        /// </summary>
        public uint GetRegistryKey(string regKey)
        {
            uint lpchData = 0;
            // The return is the open status, and S_OK means the key exists. The out value is the key
            // handle.
            uint status = CeRegOpenKeyEx((uint)RegistryHive.HKEY_LOCAL_MACHINE, regKey, 0, 0, out lpchData);
            if (status == S_OK)
                CeRegCloseKey(lpchData);
            return status;
        }

        /// <summary>
        /// A maximum of 40 matches the last value startProgress sends, so its final step fills the
        /// bar.
        /// </summary>
        private void FormCheckReg_Load(object sender, EventArgs e)
        {
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = 40;
            this.connect();
        }

        /// <summary>
        /// A success enables both install buttons and checks the device for the
        /// .NETCompactFramework key; a failure only shows the message.
        /// </summary>
        private void OnConnect(bool isConnect, string errorDescription)
        {
            this._isConnected = isConnect;
            this._errorDescription = errorDescription;
            if (this._isConnected)
            {
                this.setButtons(true);
                // Jumps to full because the progress thread stops advancing the bar once
                // connected.
                this.progressBar1.Value = this.progressBar1.Maximum;
                this.labelStatus.Text = "Connected";
                uint regKey = this.GetRegistryKey(@"SOFTWARE\Microsoft\.NETCompactFramework");
                if (regKey == 0)
                {
                    this.lblInstalled.Text = ".NET Compact Framework was detected on your Pocket PC, therefore you do not need to re-install. If you would like to reinstall/repair, check the Install .NET compact framework Checkbox and press Install.";
                }
                else
                {
                    this.lblInstalled.Text = ".Net Compact Framework was not found on your pocket PC. The framework is required to use the Tortavo Remote. Click the Install button to install the framework and the Tortavo Remote.";
                }
            }
            else
            {
                this.labelStatus.Text = this._errorDescription;
            }
        }

        private void OnProgress(int myvalue)
        {
            this.progressBar1.Value = myvalue;
        }

        /// <summary>
        /// Finds the application manager's path in the desktop App Paths default value. A missing
        /// key or a non-string value both end in the message box.
        /// </summary>
        private void RunAppManager(string arg)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe");
            string fileName = key == null ? null : key.GetValue("") as string;
            if (key != null)
                key.Close();
            if (fileName != null)
            {
                // The .ini path is quoted, since it can contain spaces, for example
                // "Tortavo Remote\Setup.ini"; the file name is passed as it is. With a null arg the
                // manager is started with no arguments.
                Process.Start(fileName, arg == null ? "" : string.Format("\"{0}\"", arg));
            }
            else
            {
                MessageBox.Show("Could not launch the WinCE Application Manager.");
            }
        }

        private void setButtons(bool setbuttons)
        {
            this.buttonOK.Enabled = setbuttons;
            this.buttonInstallRemote.Enabled = setbuttons;
        }

        /// <summary>
        /// 0xfa0 is 4000 ms, the limit for waiting on the RAPI init event.
        /// </summary>
        private void startConnect()
        {
            this.RAPIConnect(0xfa0);
        }

        /// <summary>
        /// Sends 0..40 at 100 ms apart, about 4.1 s, just past the 4000 ms wait. After a connect,
        /// the remaining iterations skip both the Invoke and the sleep, so the loop ends at once.
        /// After a failure, the bar keeps filling to 40.
        /// </summary>
        private void startProgress()
        {
            for (int i = 0; i <= 40; i++)
            {
                if (!this._isConnected)
                {
                    base.Invoke(this.progressHandler, new object[] { i });
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Ends the threads of an attempt still running, so neither drives the bar or reports.
        /// </summary>
        private void abortAttempt()
        {
            if ((this.connectThread != null) && this.connectThread.IsAlive)
            {
                this.connectThread.Abort();
                // The aborted attempt never reaches its own CeRapiUninit.
                CeRapiUninit();
            }
            if ((this.progressThread != null) && this.progressThread.IsAlive)
            {
                this.progressThread.Abort();
            }
        }

        /// <summary>
        /// Does nothing once connected. Otherwise any earlier attempt is ended first, so only one
        /// pair of threads drives the bar and reports.
        /// </summary>
        private void connect()
        {
            if (!this._isConnected)
            {
                this.abortAttempt();
                this.setButtons(false);
                // The status is set before the attempt starts, so a quick answer isn't overwritten.
                this.labelStatus.Text = "Attempting to Connect...";
                this.progressBar1.Value = 0;
                this.connectThread = new Thread(new ThreadStart(this.startConnect));
                this.connectThread.Start();
                this.progressThread = new Thread(new ThreadStart(this.startProgress));
                this.progressThread.Start();
            }
        }

        /// <summary>
        /// Starts a new attempt, for example after a timeout once ActiveSync is running.
        /// </summary>
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            this.connect();
        }

        /// <summary>
        /// Starts the application manager with the .NET Compact Framework setup .ini.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string arg = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"NETCompactFramework\NETSetup.ini");
            this.RunAppManager(arg);
        }

        /// <summary>
        /// Closes with Cancel; Dispose then ends any attempt still running.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        /// <summary>
        /// Starts the application manager with the remote's Setup.ini from the folder beside the
        /// assembly.
        /// </summary>
        private void buttonInstallRemote_Click(object sender, EventArgs e)
        {
            string arg = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Tortavo Remote\Setup.ini");
            this.RunAppManager(arg);
        }

        /// <summary>
        /// Field order and 32-bit widths give the 12-byte layout passed to CeRapiInitEx.
        /// </summary>
        public struct RAPIINIT
        {
            public uint cbSize;
            public uint heRapiInit;
            public uint hrRapiInit;
        }

        /// <summary>
        /// Predefined root key values as RAPI expects them; only HKEY_LOCAL_MACHINE is used here.
        /// </summary>
        public enum RegistryHive : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002
        }
    }
}
