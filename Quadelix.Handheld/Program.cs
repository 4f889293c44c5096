/*
 * A handheld music-remote window whose load handler creates a ControlManager and subscribes to its
 * new-device, status, search and device-list events; those events arrive off the UI thread, so
 * each handler hands its work to the form through Invoke. A two-second timer keeps asking the
 * controller to find a music server until it reports Connected, and the first device found unlocks
 * the tabs and builds the playlist menus. Letter buttons start a search, and the results are
 * turned into a tree whose path keys map to file locations. Choosing "Add To Playlist" walks the
 * selected subtree to collect those keys and queues matching titles and locations. A status
 * refresh fills the controls while ProcessingMessage is set, so the trackbar handlers only send
 * changes made by the user.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Quadelix
{
    /// <summary>
    /// The form also holds Main, so the same class is both the entry point and the only window
    /// started here.
    /// </summary>
    public class Form1 : Form
    {
        private Microsoft.WindowsCE.Forms.InputPanel ipInputs;
        public System.Windows.Forms.TabPage tpDevices;
        private System.Windows.Forms.ContextMenu cmLVSearch;
        private System.Windows.Forms.TabControl tcDevices;
        private System.Windows.Forms.TabPage tpMusic;
        private System.Windows.Forms.TextBox txtDeviceName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtNetworkAddress;
        private System.Windows.Forms.TabPage tpDeviceConfig;
        private System.Windows.Forms.Label lblDeviceName;
        protected System.Windows.Forms.ColumnHeader chTrack;
        private System.Windows.Forms.ContextMenu cmDeviceStatus;
        private System.Windows.Forms.ListView lvMusicQ;
        /// <summary>
        /// Stays null until Form1_Load runs, so every handler that goes through Controller depends
        /// on Load having happened first.
        /// </summary>
        private ControlManager m_cmControl = null;
        private System.Windows.Forms.TreeView tvSearch;
        private System.Windows.Forms.TabPage tpServerConfig;
        private System.Windows.Forms.Label lblMusicLoc;
        private System.Windows.Forms.TextBox txtMusicLoc;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.MainMenu mmDevices;
        private System.Windows.Forms.TextBox txtAvailTracks;
        private System.Windows.Forms.Button btnUpdateServer;
        private System.Windows.Forms.Button btnRebuildLibrary;
        private System.Windows.Forms.TrackBar tbVolume;
        private System.Windows.Forms.TrackBar tbBass;
        private System.Windows.Forms.TrackBar tbTreble;
        private System.Windows.Forms.TrackBar tbBalance;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Timer tPollMusicServer;
        private System.Windows.Forms.TrackBar tbMinListeners;
        private System.Windows.Forms.TrackBar tbMinBitRate;
        private System.Windows.Forms.ComboBox cbSearchType;
        private System.Windows.Forms.Label lblMinBitrate;
        private System.Windows.Forms.Label lblMinListeners;
        private System.Windows.Forms.Label lblAvailableStations;
        private System.Windows.Forms.TextBox txtAvailableStations;
        private System.Windows.Forms.Label lblListenersNum;
        private System.Windows.Forms.Label lblBitRateNum;
        private System.Windows.Forms.Label lblSearchBy;
        /// <summary>
        /// Both helper objects are created when the field is set up, so they exist before
        /// InitializeComponent and Load use them.
        /// </summary>
        private Quadelix.GUIHelpers.MenuManagement _MenuManager = new Quadelix.GUIHelpers.MenuManagement();
        private Quadelix.GUIHelpers.TreeNodeManagement _TreeNodeManager = new Quadelix.GUIHelpers.TreeNodeManagement();
        /// <summary>
        /// Taken from MenuManager.DeviceList in Form1_Load; its Text shows the connection state and
        /// its child items are the players the user can pick.
        /// </summary>
        private System.Windows.Forms.MenuItem m_mDeviceList = null;
        private System.Windows.Forms.MenuItem m_mmCopyPlayList = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem m_mmMovePlayList = new System.Windows.Forms.MenuItem();
        /// <summary>
        /// While true, the audio trackbar ValueChanged handlers send nothing to the controller.
        /// </summary>
        private bool _ProcessingMessage = false;
        /// <summary>
        /// Hands the built search tree from Controller_onNewSearch, which runs on the calling
        /// thread, to onUpdateTreeView on the UI thread.
        /// </summary>
        private System.Windows.Forms.TreeNode[] m_tn = null;
        /// <summary>
        /// Set to false by the first device event, so the "Players" setup in SetPlayerText runs at
        /// most once from the shown code.
        /// </summary>
        private bool _InitialLoad = true;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnLastFM;
        /// <summary>
        /// Grows by one on each "Searching" update and is shown in the menu text while no player is
        /// listed.
        /// </summary>
        private int _PingCount = 0;
        public Form1()
        {
            // InitializeComponent also calls makeSearchButtons, so the 26 letter buttons are added
            // to tpMusic while the form is being built.
            InitializeComponent();
        }
        private ControlManager Controller
        {
            get { return m_cmControl; }
            set	{ m_cmControl = value; }
        }
        private Quadelix.GUIHelpers.MenuManagement MenuManager
        {
            set { _MenuManager = value; }
            get { return _MenuManager; }
        }
        private Quadelix.GUIHelpers.TreeNodeManagement TreeNodeManager
        {
            set { _TreeNodeManager = value; }
            get { return _TreeNodeManager; }
        }
        public bool ProcessingMessage
        {
            set { _ProcessingMessage = value; }
            get { return _ProcessingMessage; }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only passes through to the base class; the controller is closed in Form1_UnLoad
            // instead.
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tcDevices = new System.Windows.Forms.TabControl();
            this.tpMusic = new System.Windows.Forms.TabPage();
            this.cbSearchType = new System.Windows.Forms.ComboBox();
            this.tvSearch = new System.Windows.Forms.TreeView();
            this.cmLVSearch = new System.Windows.Forms.ContextMenu();
            this.lblSearchBy = new System.Windows.Forms.Label();
            this.tpDevices = new System.Windows.Forms.TabPage();
            this.lvMusicQ = new System.Windows.Forms.ListView();
            this.chTrack = new System.Windows.Forms.ColumnHeader();
            this.tpDeviceConfig = new System.Windows.Forms.TabPage();
            this.btnSave = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbTreble = new System.Windows.Forms.TrackBar();
            this.tbBalance = new System.Windows.Forms.TrackBar();
            this.tbBass = new System.Windows.Forms.TrackBar();
            this.tbVolume = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNetworkAddress = new System.Windows.Forms.TextBox();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.tpServerConfig = new System.Windows.Forms.TabPage();
            this.btnLastFM = new System.Windows.Forms.Button();
            this.lblBitRateNum = new System.Windows.Forms.Label();
            this.lblListenersNum = new System.Windows.Forms.Label();
            this.txtAvailableStations = new System.Windows.Forms.TextBox();
            this.lblAvailableStations = new System.Windows.Forms.Label();
            this.lblMinBitrate = new System.Windows.Forms.Label();
            this.lblMinListeners = new System.Windows.Forms.Label();
            this.tbMinListeners = new System.Windows.Forms.TrackBar();
            this.tbMinBitRate = new System.Windows.Forms.TrackBar();
            this.btnRebuildLibrary = new System.Windows.Forms.Button();
            this.btnUpdateServer = new System.Windows.Forms.Button();
            this.txtAvailTracks = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtMusicLoc = new System.Windows.Forms.TextBox();
            this.lblMusicLoc = new System.Windows.Forms.Label();
            this.cmDeviceStatus = new System.Windows.Forms.ContextMenu();
            this.mmDevices = new System.Windows.Forms.MainMenu();
            this.ipInputs = new Microsoft.WindowsCE.Forms.InputPanel();
            this.tPollMusicServer = new System.Windows.Forms.Timer();
            this.tcDevices.SuspendLayout();
            this.tpMusic.SuspendLayout();
            this.tpDevices.SuspendLayout();
            this.tpDeviceConfig.SuspendLayout();
            this.tpServerConfig.SuspendLayout();
            this.SuspendLayout();
            this.makeSearchButtons();
            // 
            // tcDevices
            // 
            this.tcDevices.Controls.Add(this.tpMusic);
            this.tcDevices.Controls.Add(this.tpDevices);
            this.tcDevices.Controls.Add(this.tpDeviceConfig);
            this.tcDevices.Controls.Add(this.tpServerConfig);
            this.tcDevices.Location = new System.Drawing.Point(0, 0);
            this.tcDevices.Name = "tcDevices";
            this.tcDevices.SelectedIndex = 0;
            this.tcDevices.Size = new System.Drawing.Size(240, 272);
            this.tcDevices.TabIndex = 0;
            // 
            // tpMusic
            // 
            this.tpMusic.Controls.Add(this.cbSearchType);
            this.tpMusic.Controls.Add(this.tvSearch);
            this.tpMusic.Controls.Add(this.lblSearchBy);
            this.tpMusic.Location = new System.Drawing.Point(0, 0);
            this.tpMusic.Name = "tpMusic";
            this.tpMusic.Size = new System.Drawing.Size(240, 249);
            this.tpMusic.Text = "Search";
            // 
            // cbSearchType
            // 
            this.cbSearchType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
            this.cbSearchType.Items.Add("Artists");
            this.cbSearchType.Items.Add("Albums");
            this.cbSearchType.Items.Add("Tracks");
            this.cbSearchType.Items.Add("Genres");
            this.cbSearchType.Items.Add("Stations");
            this.cbSearchType.Location = new System.Drawing.Point(72, 7);
            this.cbSearchType.Name = "cbSearchType";
            this.cbSearchType.Size = new System.Drawing.Size(100, 20);
            this.cbSearchType.TabIndex = 0;
            // 
            // tvSearch
            // 
            this.tvSearch.ContextMenu = this.cmLVSearch;
            this.tvSearch.Location = new System.Drawing.Point(9, 71);
            this.tvSearch.Name = "tvSearch";
            this.tvSearch.Size = new System.Drawing.Size(222, 169);
            this.tvSearch.TabIndex = 1;
            // 
            // lblSearchBy
            // 
            this.lblSearchBy.Location = new System.Drawing.Point(8, 8);
            this.lblSearchBy.Name = "lblSearchBy";
            this.lblSearchBy.Size = new System.Drawing.Size(60, 16);
            this.lblSearchBy.Text = "Search By:";
            // 
            // tpDevices
            // 
            this.tpDevices.Controls.Add(this.lvMusicQ);
            this.tpDevices.Location = new System.Drawing.Point(0, 0);
            this.tpDevices.Name = "tpDevices";
            this.tpDevices.Size = new System.Drawing.Size(232, 246);
            this.tpDevices.Text = "Playlist";
            // 
            // lvMusicQ
            // 
            this.lvMusicQ.Columns.Add(this.chTrack);
            this.lvMusicQ.FullRowSelect = true;
            this.lvMusicQ.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            System.Windows.Forms.ListViewItem resource = new System.Windows.Forms.ListViewItem();
            resource.Text = "";
            this.lvMusicQ.Items.Add(resource);
            this.lvMusicQ.Location = new System.Drawing.Point(8, 8);
            this.lvMusicQ.Name = "lvMusicQ";
            this.lvMusicQ.Size = new System.Drawing.Size(222, 232);
            this.lvMusicQ.TabIndex = 0;
            this.lvMusicQ.View = System.Windows.Forms.View.Details;
            resource = null;
            // 
            // chTrack
            // 
            this.chTrack.Text = "Playlist";
            this.chTrack.Width = 222;
            // 
            // tpDeviceConfig
            // 
            this.tpDeviceConfig.Controls.Add(this.btnSave);
            this.tpDeviceConfig.Controls.Add(this.label6);
            this.tpDeviceConfig.Controls.Add(this.label5);
            this.tpDeviceConfig.Controls.Add(this.label4);
            this.tpDeviceConfig.Controls.Add(this.label3);
            this.tpDeviceConfig.Controls.Add(this.tbTreble);
            this.tpDeviceConfig.Controls.Add(this.tbBalance);
            this.tpDeviceConfig.Controls.Add(this.tbBass);
            this.tpDeviceConfig.Controls.Add(this.tbVolume);
            this.tpDeviceConfig.Controls.Add(this.label1);
            this.tpDeviceConfig.Controls.Add(this.txtNetworkAddress);
            this.tpDeviceConfig.Controls.Add(this.lblDeviceName);
            this.tpDeviceConfig.Controls.Add(this.txtDeviceName);
            this.tpDeviceConfig.Location = new System.Drawing.Point(0, 0);
            this.tpDeviceConfig.Name = "tpDeviceConfig";
            this.tpDeviceConfig.Size = new System.Drawing.Size(232, 246);
            this.tpDeviceConfig.Text = "Player";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(8, 216);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(71, 24);
            this.btnSave.TabIndex = 14;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(10, 179);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 16);
            this.label6.Text = "Treble";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 148);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 16);
            this.label5.Text = "Bass";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 117);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 16);
            this.label4.Text = "Balance";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 86);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 16);
            this.label3.Text = "Volume";
            // 
            // tbTreble
            // 
            this.tbTreble.Location = new System.Drawing.Point(62, 170);
            this.tbTreble.Name = "tbTreble";
            this.tbTreble.Size = new System.Drawing.Size(168, 25);
            this.tbTreble.TabIndex = 4;
            this.tbTreble.ValueChanged += new System.EventHandler(this.tbTreble_ValueChanged);
            // 
            // tbBalance
            // 
            this.tbBalance.Location = new System.Drawing.Point(62, 108);
            this.tbBalance.Minimum = -10;
            this.tbBalance.Name = "tbBalance";
            this.tbBalance.Size = new System.Drawing.Size(168, 25);
            this.tbBalance.TabIndex = 5;
            this.tbBalance.ValueChanged += new System.EventHandler(this.tbBalance_ValueChanged);
            // 
            // tbBass
            // 
            this.tbBass.Location = new System.Drawing.Point(62, 139);
            this.tbBass.Name = "tbBass";
            this.tbBass.Size = new System.Drawing.Size(168, 25);
            this.tbBass.TabIndex = 6;
            this.tbBass.ValueChanged += new System.EventHandler(this.tbBass_ValueChanged);
            // 
            // tbVolume
            // 
            this.tbVolume.Location = new System.Drawing.Point(62, 77);
            this.tbVolume.Maximum = 20;
            this.tbVolume.Name = "tbVolume";
            this.tbVolume.Size = new System.Drawing.Size(168, 25);
            this.tbVolume.TabIndex = 7;
            this.tbVolume.Value = 10;
            this.tbVolume.ValueChanged += new System.EventHandler(this.tbVolume_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.Text = "IP Address";
            // 
            // txtNetworkAddress
            // 
            this.txtNetworkAddress.Location = new System.Drawing.Point(87, 40);
            this.txtNetworkAddress.Name = "txtNetworkAddress";
            this.txtNetworkAddress.Size = new System.Drawing.Size(143, 21);
            this.txtNetworkAddress.TabIndex = 9;
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.Location = new System.Drawing.Point(7, 13);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(40, 16);
            this.lblDeviceName.Text = "Name";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(87, 8);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(143, 21);
            this.txtDeviceName.TabIndex = 12;
            // 
            // tpServerConfig
            // 
            this.tpServerConfig.Controls.Add(this.btnLastFM);
            this.tpServerConfig.Controls.Add(this.lblBitRateNum);
            this.tpServerConfig.Controls.Add(this.lblListenersNum);
            this.tpServerConfig.Controls.Add(this.txtAvailableStations);
            this.tpServerConfig.Controls.Add(this.lblAvailableStations);
            this.tpServerConfig.Controls.Add(this.lblMinBitrate);
            this.tpServerConfig.Controls.Add(this.lblMinListeners);
            this.tpServerConfig.Controls.Add(this.tbMinListeners);
            this.tpServerConfig.Controls.Add(this.tbMinBitRate);
            this.tpServerConfig.Controls.Add(this.btnRebuildLibrary);
            this.tpServerConfig.Controls.Add(this.btnUpdateServer);
            this.tpServerConfig.Controls.Add(this.txtAvailTracks);
            this.tpServerConfig.Controls.Add(this.label2);
            this.tpServerConfig.Controls.Add(this.txtMusicLoc);
            this.tpServerConfig.Controls.Add(this.lblMusicLoc);
            this.tpServerConfig.Location = new System.Drawing.Point(0, 0);
            this.tpServerConfig.Name = "tpServerConfig";
            this.tpServerConfig.Size = new System.Drawing.Size(240, 249);
            this.tpServerConfig.Text = "Library";
            // 
            // btnLastFM
            // 
            this.btnLastFM.Location = new System.Drawing.Point(8, 216);
            this.btnLastFM.Name = "btnLastFM";
            this.btnLastFM.Size = new System.Drawing.Size(66, 24);
            this.btnLastFM.TabIndex = 17;
            this.btnLastFM.Text = "Last.FM";
            this.btnLastFM.Visible = false;
            this.btnLastFM.Click += new System.EventHandler(this.btnLastFM_Click);
            // 
            // lblBitRateNum
            // 
            this.lblBitRateNum.Location = new System.Drawing.Point(200, 157);
            this.lblBitRateNum.Name = "lblBitRateNum";
            this.lblBitRateNum.Size = new System.Drawing.Size(36, 20);
            this.lblBitRateNum.Text = "0";
            // 
            // lblListenersNum
            // 
            this.lblListenersNum.Location = new System.Drawing.Point(201, 121);
            this.lblListenersNum.Name = "lblListenersNum";
            this.lblListenersNum.Size = new System.Drawing.Size(36, 20);
            this.lblListenersNum.Text = "0";
            // 
            // txtAvailableStations
            // 
            this.txtAvailableStations.Location = new System.Drawing.Point(114, 87);
            this.txtAvailableStations.Name = "txtAvailableStations";
            this.txtAvailableStations.ReadOnly = true;
            this.txtAvailableStations.Size = new System.Drawing.Size(110, 21);
            this.txtAvailableStations.TabIndex = 11;
            // 
            // lblAvailableStations
            // 
            this.lblAvailableStations.Location = new System.Drawing.Point(8, 92);
            this.lblAvailableStations.Name = "lblAvailableStations";
            this.lblAvailableStations.Size = new System.Drawing.Size(100, 20);
            this.lblAvailableStations.Text = "Available Stations";
            // 
            // lblMinBitrate
            // 
            this.lblMinBitrate.Location = new System.Drawing.Point(15, 157);
            this.lblMinBitrate.Name = "lblMinBitrate";
            this.lblMinBitrate.Size = new System.Drawing.Size(80, 20);
            this.lblMinBitrate.Text = "Min Bit-Rate";
            // 
            // lblMinListeners
            // 
            this.lblMinListeners.Location = new System.Drawing.Point(15, 121);
            this.lblMinListeners.Name = "lblMinListeners";
            this.lblMinListeners.Size = new System.Drawing.Size(80, 20);
            this.lblMinListeners.Text = "Min Listeners";
            // 
            // tbMinListeners
            // 
            this.tbMinListeners.LargeChange = 50;
            this.tbMinListeners.Location = new System.Drawing.Point(104, 115);
            this.tbMinListeners.Maximum = 200;
            this.tbMinListeners.Name = "tbMinListeners";
            this.tbMinListeners.Size = new System.Drawing.Size(90, 34);
            this.tbMinListeners.SmallChange = 10;
            this.tbMinListeners.TabIndex = 7;
            this.tbMinListeners.TickFrequency = 10;
            this.tbMinListeners.ValueChanged += new System.EventHandler(this.tbMinListeners_ValueChanged);
            // 
            // tbMinBitRate
            // 
            this.tbMinBitRate.LargeChange = 64;
            this.tbMinBitRate.Location = new System.Drawing.Point(104, 151);
            this.tbMinBitRate.Maximum = 256;
            this.tbMinBitRate.Name = "tbMinBitRate";
            this.tbMinBitRate.Size = new System.Drawing.Size(90, 34);
            this.tbMinBitRate.SmallChange = 32;
            this.tbMinBitRate.TabIndex = 6;
            this.tbMinBitRate.TickFrequency = 32;
            this.tbMinBitRate.ValueChanged += new System.EventHandler(this.tbMinBitRate_ValueChanged);
            // 
            // btnRebuildLibrary
            // 
            this.btnRebuildLibrary.Location = new System.Drawing.Point(80, 216);
            this.btnRebuildLibrary.Name = "btnRebuildLibrary";
            this.btnRebuildLibrary.Size = new System.Drawing.Size(82, 24);
            this.btnRebuildLibrary.TabIndex = 0;
            this.btnRebuildLibrary.Text = "Rebuild";
            this.btnRebuildLibrary.Click += new System.EventHandler(this.btnRebuildLibrary_Click);
            // 
            // btnUpdateServer
            // 
            this.btnUpdateServer.Location = new System.Drawing.Point(168, 216);
            this.btnUpdateServer.Name = "btnUpdateServer";
            this.btnUpdateServer.Size = new System.Drawing.Size(65, 24);
            this.btnUpdateServer.TabIndex = 1;
            this.btnUpdateServer.Text = "Update";
            this.btnUpdateServer.Click += new System.EventHandler(this.btnUpdateServer_Click);
            // 
            // txtAvailTracks
            // 
            this.txtAvailTracks.Location = new System.Drawing.Point(114, 56);
            this.txtAvailTracks.Name = "txtAvailTracks";
            this.txtAvailTracks.ReadOnly = true;
            this.txtAvailTracks.Size = new System.Drawing.Size(110, 21);
            this.txtAvailTracks.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.Text = "Available Tracks:";
            // 
            // txtMusicLoc
            // 
            this.txtMusicLoc.Location = new System.Drawing.Point(8, 24);
            this.txtMusicLoc.Name = "txtMusicLoc";
            this.txtMusicLoc.Size = new System.Drawing.Size(216, 21);
            this.txtMusicLoc.TabIndex = 4;
            // 
            // lblMusicLoc
            // 
            this.lblMusicLoc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
            this.lblMusicLoc.Location = new System.Drawing.Point(8, 8);
            this.lblMusicLoc.Name = "lblMusicLoc";
            this.lblMusicLoc.Size = new System.Drawing.Size(88, 16);
            this.lblMusicLoc.Text = "Music Directory:";
            // 
            // tPollMusicServer
            // 
            this.tPollMusicServer.Interval = 2000;
            this.tPollMusicServer.Tick += new System.EventHandler(this.tPollMusicServer_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tcDevices);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Menu = this.mmDevices;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Music";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_UnLoad);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tcDevices.ResumeLayout(false);
            this.tpMusic.ResumeLayout(false);
            this.tpDevices.ResumeLayout(false);
            this.tpDeviceConfig.ResumeLayout(false);
            this.tpServerConfig.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Main

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Blocks until the message loop ends, which happens through Application.Exit in
            // Form1_UnLoad.
            Application.Run( new Form1() );
        }

        #endregion

        #region Form Events

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The controller and every subscription exist before the poll timer is enabled further
            // down, so no server event can arrive with no handler attached.
            Controller = new ControlManager();
            Controller.onNewDevice += new Quadelix.ControlManager.NewDevice(Controller_onNewDevice);
            Controller.onNewStatus += new EventHandler(Controller_onNewStatus);
            Controller.onNewSearch += new Quadelix.ControlManager.NewSearch(Controller_onNewSearch);
            Controller.onCleanDeviceList += new Quadelix.ControlManager.CleanDevices(Controller_onCleanDeviceList);
            m_mDeviceList = MenuManager.DeviceList;
            // Replaced by "Searching (n)..." on the first timer tick and by "Players" once a
            // device arrives.
            m_mDeviceList.Text = "Not Connected";
            mmDevices.MenuItems.Add(m_mDeviceList);
            // Off the device the window gets extra height and width so the tabs and menu still
            // fit.
            if (System.Environment.OSVersion.Platform.ToString() != "WinCE")
            {
                this.Height += 25;
                this.Width += 15;
            }
            tPollMusicServer.Enabled = true;
            // Index 0 selects "Artists", so btnSearching_Click always has a selected item to read.
            cbSearchType.SelectedIndex = 0;
            cbSearchType.Enabled = false;
            // When the first device is added, CreateAddMenuItem puts an "Add Player" entry into
            // the device list.
            MenuManager.OnFirstDeviceAdded += new System.EventHandler(CreateAddMenuItem);
            // Tabs stay disabled until the first player arrives and SetPlayerText("Players")
            // unlocks them.
            lockUnlock(false);
        }
        private void CreateAddMenuItem(object sender, System.EventArgs e)
        {
            MenuManager.DeviceList.MenuItems.Add(
                Quadelix.GUIHelpers.MenuManagement.CreateMenuItem(
                "Add Player", 
                    new EventHandler(this.CreatePlayer)));
        }
        private void CreatePlayer(object sender, System.EventArgs e)
        {
            // Shown without blocking; the chosen values come back later through OnDeviceAdding.
            Quadelix.Forms.CreatePlayer cp = new Quadelix.Forms.CreatePlayer();
            cp.OnDeviceAdding += new System.EventHandler(cp_OnDeviceAdding);
            cp.Visible = true;
        }
        private void cp_OnDeviceAdding(object sender, System.EventArgs e)
        {
            Quadelix.Forms.CreatePlayer sd = sender as Quadelix.Forms.CreatePlayer;
            // DeviceParams holds three strings in order: name, address and type.
            string DeviceName = sd.DeviceParams[0];
            string DeviceAddress = sd.DeviceParams[1];
            string DeviceType = sd.DeviceParams[2];
            this.Activate();
            this.Visible = true;
            this.Focus();
            sd.Close();
            // The parameters are read before Close, so the device is added from values already
            // copied out of the form.
            if (sd != null)
                Controller.AddDevice(DeviceName, DeviceAddress, DeviceType);
        }

        public void makeSearchButtons()
        {
            // The first button sits at (9, 30). Each later one moves 17 pixels right, so M, the
            // 13th, lands at x = 9 + 12 * 17 = 213 before N moves to the second row.
            int iXPoint = 9;
            int iYPoint = 30;

            // Character codes 65 to 90 are 'A' to 'Z', giving one button per letter.
            for (int iString = 65; iString < 91; iString++)
            {
                Button newButt = new Button();
                char letter = (char)iString;
                newButt.Text = letter.ToString();
                // Wraps at "N", so A to M sit on the first row and N to Z on the second, each row
                // 13 buttons 17 pixels apart.
                if (newButt.Text == "N")
                {
                    iXPoint = 9;
                    iYPoint = 46;
                }

                newButt.Size = new System.Drawing.Size(18, 17);
                newButt.Width = 18;
                newButt.Height = 17;
                // At 8.25 points the letter does not fit the button under Mono and is not drawn.
                newButt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
                newButt.Location = new System.Drawing.Point(iXPoint, iYPoint);
                iXPoint += 17; 
                // All 26 buttons share one handler, which reads the letter from the clicked
                // button's Text.
                newButt.Click += new System.EventHandler(this.btnSearching_Click);
                tpMusic.Controls.Add(newButt);
            }
        }


        private void mI_Click(object sender, System.EventArgs e)
        {
            // If no item text matches, sdItem stays null; every item is still unchecked and
            // nothing else changes.
            System.Windows.Forms.MenuItem sdItem = null;
            System.Windows.Forms.MenuItem mItem = sender as System.Windows.Forms.MenuItem;
            if (mItem != null)
            {
                foreach (System.Windows.Forms.MenuItem mI in m_mDeviceList.MenuItems)
                {
                    // Every item is unchecked, and the one whose text matches the clicked item
                    // ends up as the only checked player.
                    if (mI.Text == mItem.Text)
                        sdItem = mI;
                    mI.Checked = false;
                }
                if (sdItem != null)
                {
                    sdItem.Checked = true;
                    // The controller identifies the selected device by its menu label text.
                    Controller.SelectedDevice = sdItem.Text;
                    // The copy and move submenus are rebuilt against the new selection before the
                    // status is requested.
                    MenuManager.CopyList = MenuManager.resetPlaylistCopyMenus(MenuManager.CopyList,m_mDeviceList, new System.EventHandler(this.mI_ContextClick));
                    MenuManager.MoveList = MenuManager.resetPlaylistCopyMenus(MenuManager.MoveList, m_mDeviceList, new System.EventHandler(this.mI_ContextClick));
                    Controller.getDeviceStatus();
                }
            }
        }

        #endregion 

        #region Events

        /// <summary>
        /// Raised from outside the UI thread, so menu changes go through Invoke.
        /// </summary>
        private void Controller_onNewDevice(string s)
        {
            // Invoke passes the object array as the handler arguments, so ManageMenuEventHook
            // receives the device name as its sender.
            System.EventHandler ManageMenuEvents = new System.EventHandler(this.ManageMenuEventHook);
            object[] o = { s, System.EventArgs.Empty };
            this.Invoke(ManageMenuEvents, o);
            // Only the first device triggers the one-time "Players" menu setup; later devices only
            // update the device list.
            if (_InitialLoad)
            {
                _InitialLoad = false;
                // The same argument array is reused, so SetPlayerText gets "Players" as its
                // sender.
                o[0] = "Players";
                this.Invoke(new EventHandler(this.SetPlayerText), o);
            }
            // Lets pending UI messages run before control returns to the controller.
            System.Windows.Forms.Application.DoEvents();
            
        }
        /// <summary>
        /// "Players" builds the context menus and action buttons once and unlocks the tabs;
        /// "Searching" shows the attempt count until the menu already reads "Players".
        /// </summary>
        private void SetPlayerText(object sender, System.EventArgs e)
        {
            // The sender is always a string here, either "Players" or "Searching", and it picks
            // the case.
            string sSetText = sender.ToString();
            switch (sSetText)
            {
                case "Players":
                    // The search tree's context menu gets its single "Add To Playlist" item here,
                    // once the first player exists.
                    cmLVSearch.MenuItems.Add(Quadelix.GUIHelpers.MenuManagement.CreateMenuItem(
                        "Add To Playlist",
                        new System.EventHandler(this.cmSearch_Click)));

                    // Replaces the designer-created context menu with one built by MenuManager,
                    // with remove, clear, play-now and copy/move handlers.
                    cmDeviceStatus = MenuManager.GetPlaylistContextMenu(
                    new System.EventHandler(cmStatus_Click),
                    new System.EventHandler(cmClearStatus_Click),
                    new System.EventHandler(cmPlayNow_Click),
                    m_mDeviceList,
                    new System.EventHandler(mI_ContextClick));
                    lvMusicQ.ContextMenu = cmDeviceStatus;
                    // Each action menu item sends its own text to the controller through
                    // btnActionClick.
                    mmDevices.MenuItems.Add(Quadelix.GUIHelpers.MenuManagement.GetActionButtons( 
                        new System.EventHandler(btnActionClick)));
                    // These two items step the volume trackbar by one, and its ValueChanged
                    // handler sends the new value.
                    mmDevices.MenuItems.Add(Quadelix.GUIHelpers.MenuManagement.CreateMenuItem(
                        "--",
                        new System.EventHandler(this.tbVolume_DecrementValue)));
                    mmDevices.MenuItems.Add(Quadelix.GUIHelpers.MenuManagement.CreateMenuItem(
                        "+",
                        new System.EventHandler(this.tbVolume_IncrementValue)));
                    lockUnlock(true);
                    break;
                case "Searching":
                    // On the third call the menu reads "Searching (3)..." as long as it does not
                    // already say "Players".
                    _PingCount ++;
                    if (m_mDeviceList.Text != "Players")
                    {
                        sSetText += " (" + _PingCount.ToString() + ")...";
                    }
                    else
                    { sSetText = "Players"; }
                    break;
            }
            // The final text is either the one built for "Searching" or the case name itself.
            m_mDeviceList.Text = sSetText;
        }

        private void ManageMenuEventHook(object sender, System.EventArgs e)
        {
            // With no player selected yet, the new device's name is used for the lookup below.
            string sDevName = Controller.SelectedDevice;
            if (string.IsNullOrEmpty(sDevName))
                sDevName = sender as string;
            // Captured before manageMenus adds the device, so only the first device connected is
            // selected automatically.
            bool bShouldSelect = (MenuManager.DevicesConnected == 0); 
            // Adds the new device to the menus, wiring mI_Click for selecting it and
            // mI_ContextClick for the copy and move entries.
            MenuManager.manageMenus(
                sender as string,
                Controller.SelectedDevice.Length,
                new System.EventHandler(this.mI_Click),
                new System.EventHandler(this.mI_ContextClick));

            // The index of sDevName within the device list, or -1 when it is not there.
            int iDeviceIndex = MenuManager.Location(MenuManager.DeviceList, sDevName);
            if (bShouldSelect && iDeviceIndex > -1)
            {
                // Selecting the first device works like a user click, so the check marks, the copy
                // and move menus and the status request are all handled by mI_Click.
                Controller.SelectedDevice = m_mDeviceList.MenuItems[iDeviceIndex].Text;
                this.mI_Click(m_mDeviceList.MenuItems[iDeviceIndex], System.EventArgs.Empty);
            }
        }
        private void ManagePlaylist()
        {
            int iLVIndex = 0;
            // The list is rebuilt from scratch from the children of the current DeviceState
            // element, one row per child, labelled with its QueueName attribute.
            lvMusicQ.Items.Clear();
            System.Windows.Forms.ListViewItem lVI;
            foreach (System.Xml.XmlNode xN in Controller.DeviceState.getElement.ChildNodes)
            {
                lVI = new System.Windows.Forms.ListViewItem(xN.Attributes.GetNamedItem("QueueName").Value);
                // Marks the active track while filling; the later selection is made only for an
                // active track within the list.
                if (iLVIndex == Controller.ActiveTrack)
                    lVI.Selected = true;
                lvMusicQ.Items.Add(lVI);
                iLVIndex++;
            }
            // An ActiveTrack of -1, or one past the last row, leaves nothing selected.
            if (Controller.ActiveTrack >= 0 && Controller.ActiveTrack < iLVIndex)
                lvMusicQ.Items[Controller.ActiveTrack].Selected = true;
        }

        private void lockUnlock(bool bLock)
        {
            // True enables all four tabs and the search-type combo; false disables them.
            tpDeviceConfig.Enabled = bLock;
            tpDevices.Enabled = bLock;
            tpMusic.Enabled = bLock;
            tpServerConfig.Enabled = bLock;
            cbSearchType.Enabled = bLock;
        }
        /// <summary>
        /// ProcessingMessage stays true while the controls are filled, so the ValueChanged handlers
        /// do not echo server values back as config changes.
        /// </summary>
        private void ControllerRefresh(object sender, EventArgs e)
        {
            ProcessingMessage = true;
            // The tabs stay disabled while the fields are filled and are enabled again at the end.
            lockUnlock(false);
            txtDeviceName.Text = Controller.DeviceState.getAttribute("DeviceName");
            txtAvailTracks.Text = Controller.DeviceState.getAttribute("AvailableTracks");
            txtMusicLoc.Text = Controller.DeviceState.getAttribute("MusicFolder");
            txtDeviceName.Text = Controller.DeviceState.getAttribute("DeviceName");
            txtNetworkAddress.Text = Controller.DeviceState.getAttribute("NetworkAddress");
            // Convert.ToInt32 throws on a missing or non-numeric attribute, and TrackBar.Value
            // throws outside 0 to 256 for bitrate or 0 to 200 for listeners.
            tbMinBitRate.Value = Convert.ToInt32(Controller.DeviceState.getAttribute("MinBitRate"));
            // With the trackbar ranges set in InitializeComponent, a MinListeners of 150 is
            // accepted, but 250 is rejected.
            tbMinListeners.Value = Convert.ToInt32(Controller.DeviceState.getAttribute("MinListeners"));
            txtAvailableStations.Text = Controller.DeviceState.getAttribute("AvailableStations");
            txtAvailTracks.Text = Controller.DeviceState.getAttribute("AvailableTracks");
            ManagePlaylist();
            // The trackbar settings are read from the node after the status node, so this step
            // must run before setTrackBars.
            Controller.DeviceState.nextNode();
            // The element reached by nextNode is passed on, and each of its children configures
            // one trackbar.
            setTrackBars(Controller.DeviceState.getElement);
            lockUnlock(true);
            ProcessingMessage = false;
        }
        private void Controller_onNewStatus(object sender, EventArgs e)
        {
            // Status events come from the controller, so the refresh is moved onto the UI thread
            // before any control is touched.
            this.Invoke(new EventHandler(this.ControllerRefresh));
        }

        private void setTrackBars(System.Xml.XmlElement xE)
        {
            foreach (System.Xml.XmlNode xConfig in xE.ChildNodes)
            {
                // Each config child must carry a Name attribute; names other than the four listed
                // here are ignored.
                switch ( xConfig.Attributes.GetNamedItem("Name").Value)
                {
                    case "Volume":
                        configureTrackBar(ref tbVolume,xConfig);
                        break;
                    case "Bass":
                        configureTrackBar(ref tbBass, xConfig);
                        break;
                    case "Treble":
                        configureTrackBar(ref tbTreble, xConfig);
                        break;
                    case "Balance":
                        configureTrackBar(ref tbBalance, xConfig);
                        break;
                }
            }

        }
        /// <summary>
        /// The trackbar's range and position are both taken from the Max, Min and Value attributes
        /// of one XML config node.
        /// </summary>
        private void configureTrackBar(ref TrackBar tb, System.Xml.XmlNode xConfig)
        {
            string sValue;
            lock (tb)
            {
                sValue = xConfig.Attributes.GetNamedItem("Value").Value;
                if (sValue.Length == 0)
                    sValue = "0";
                // Maximum is set before Minimum and Value, and an empty Value becomes 0, which
                // still throws if 0 is outside Min to Max.
                tb.Maximum = Convert.ToInt32(xConfig.Attributes.GetNamedItem("Max").Value);
                tb.Minimum = Convert.ToInt32(xConfig.Attributes.GetNamedItem("Min").Value);
                tb.Value = Convert.ToInt32(sValue);
            }
        }
        
        /// <summary>
        /// The tree is built on the calling thread and only the node insertion runs on the UI
        /// thread.
        /// </summary>
        private void Controller_onNewSearch(Quadelix.Classes.xmlWorker xW)
        {
            // Moves the worker to the results element before its element is read for the tree.
            xW.moveToChild();
            // GenerateTree clears TreeNodeTags, so the path keys of any earlier search stop
            // resolving.
            m_tn = TreeNodeManager.GenerateTree(xW.getElement,"");
            // Only the insertion of the ready nodes is marshalled to the UI thread.
            tvSearch.Invoke(new EventHandler(this.onUpdateTreeView));
        }
        private void onUpdateTreeView(object sender, EventArgs e)
        {
            // Nodes are appended; the old ones were removed in btnSearching_Click before the
            // search was sent.
            tvSearch.Nodes.AddRange(m_tn);

        }
        #endregion
        #region ContextMenuEvents

        private void cmSearch_Click(object sender, System.EventArgs e)
        {
            // With nothing selected there is nothing to queue.
            if (tvSearch.SelectedNode == null)
                return;
            // Walks down to the deepest selected descendant so the path matches the node the user
            // picked.
            System.Windows.Forms.TreeNode tnSelTN = findSelectedNode(tvSearch.SelectedNode);
            // For a track under album 1 of artist 0, findPrefix gives "-0-1". For album 1 itself
            // it gives "-0".
            string sPrefix = findPrefix(tnSelTN);
            // For album 1 under artist 0, which has two tracks, this yields ",-0-1-0,-0-1-1".
            // These are the same keys GenerateTree stored.
            string sNodeLocation = findLocation(tnSelTN, sPrefix);
            // findLocation returns ",-0-1,-0-2" for leaves, so the leading comma is dropped before
            // splitting.
            if (sNodeLocation.Length > 0)
            {
                // ",-0-1-0,-0-1-1" becomes "-0-1-0,-0-1-1".
                sNodeLocation = sNodeLocation.Substring(1, sNodeLocation.Length - 1);
                string[] saFileLocs, saFileTitles;
                genTrackArrays(sNodeLocation, out saFileTitles, out saFileLocs);
                // The search type text, for example "Tracks", goes to the controller with the two
                // matching arrays.
                Controller.addAllToQueue(saFileTitles, saFileLocs, cbSearchType.Text);
                // The tree selection is cleared after the tracks are queued.
                tvSearch.SelectedNode = null;
            }
        }
        /// <summary>
        /// Titles and locations share the same index, so the queue receives matching pairs.
        /// </summary>
        private void genTrackArrays(string sNodeLocs, out string[] sFileTitles, out string[] sFileLocs)
        {
            // Each entry is one leaf key such as "-0-1-0".
            string[] saNodeLocs = sNodeLocs.Split(',');
            sFileLocs = genFileLocs(saNodeLocs);
            sFileTitles = genFileTitles(saNodeLocs);
        }
        private string[] genFileTitles(string[] saNodeLocs)
        {
            // 0 = Empty //1 = Artist Title //2 = Album Title // 3 = Song Title
            string[] sSongTitles = new string[saNodeLocs.Length];
            for (int iFileTitle = 0; iFileTitle < saNodeLocs.Length; iFileTitle++)
            {
                // A key with more than three levels matches no case, and its title stays null.
                string[] sNodeParts = saNodeLocs[iFileTitle].Split('-');
                // The part count after splitting "-a-b-c" on '-' is depth plus one, because the
                // leading '-' yields an empty first part; for example "-1-3" has three parts and
                // addresses tvSearch.Nodes[1].Nodes[3].
                switch(sNodeParts.Length)
                {
                    case 2://searching on artists
                        // "-2" splits into "" and "2", so the title is the text of root node 2.
                        sSongTitles[iFileTitle] = tvSearch.Nodes[Convert.ToInt32(sNodeParts[1])].Text;
                        break;
                    case 3://searching on album
                        sSongTitles[iFileTitle] = tvSearch.Nodes[Convert.ToInt32(sNodeParts[1])].Nodes[Convert.ToInt32(sNodeParts[2])].Text;
                        break;
                    case 4://searching on track
                        sSongTitles[iFileTitle] = tvSearch.Nodes[Convert.ToInt32(sNodeParts[1])].Nodes[Convert.ToInt32(sNodeParts[2])].Nodes[Convert.ToInt32(sNodeParts[3])].Text;
                        break;
                }
            }
            return sSongTitles;
        }
        /// <summary>
        /// Each location is looked up in TreeNodeTags by the same key that GenerateTree stored for
        /// that node.
        /// </summary>
        private string[] genFileLocs(string[] saNodeLocs)
        {
            string[] sFileLocs = new string[saNodeLocs.Length];
            for (int iFileLoc = 0; iFileLoc < saNodeLocs.Length; iFileLoc++)
            {
                // Throws if a leaf has no TreeNodeTags entry, meaning its XML node had no File
                // attribute.
                sFileLocs[iFileLoc] = TreeNodeManager.TreeNodeTags[saNodeLocs[iFileLoc]].ToString();
            }
            return sFileLocs;
        }
        /// <summary>
        /// Collects every leaf under the node as ",prefix-index", so selecting an artist queues all
        /// of its tracks.
        /// </summary>
        private string findLocation(System.Windows.Forms.TreeNode tn, string sPrefix)
        {
            string sFind = "";
            if (tn.Nodes.Count > 0)
            {
                // Children are given the prefix extended by this node's own index, so the path
                // grows one level per recursion.
                foreach (System.Windows.Forms.TreeNode tN in tn.Nodes)
                    sFind += findLocation(tN, sPrefix + "-" + tn.Index.ToString());
            }
            else
            {
                // A leaf ends the recursion and contributes one key, led by a comma separator.
                sFind = "," + sPrefix + "-" + tn.Index.ToString();
            }
            return sFind;
        }

        private System.Windows.Forms.TreeNode findSelectedNode(System.Windows.Forms.TreeNode tn)
        {
            // Only direct children are checked; when one reports IsSelected the search goes deeper
            // into it, and otherwise tn itself is returned.
            foreach (System.Windows.Forms.TreeNode tN in tn.Nodes)
            {
                if (tN.IsSelected)
                    tn = findSelectedNode(tN);
            }
                return tn;
        }

        /// <summary>
        /// Builds the path of ancestor indexes from the root down, for example "-0-2" for a node
        /// whose parent is child 2 of root 0.
        /// </summary>
        private string findPrefix(System.Windows.Forms.TreeNode tn)
        {
            // A root node has no parent and gets an empty prefix.
            string sPrefix = "";
            if (tn.Parent != null)
            {
                // The parent's own prefix comes first, so indexes read from the root downward.
                sPrefix += findPrefix(tn.Parent);
                sPrefix += "-" + tn.Parent.Index.ToString();
            }
            return sPrefix;
        }
        /// <summary>
        /// The grandparent menu text names the action, the current selection is the source player,
        /// and the clicked item is the target.
        /// </summary>
        private void mI_ContextClick(object sender, System.EventArgs e)
        {
            System.Windows.Forms.MenuItem mItemCopy = (sender as System.Windows.Forms.MenuItem);
            string sDeviceSelected = mItemCopy.Text;
            System.Windows.Forms.MenuItem mItemParent = mItemCopy.Parent as System.Windows.Forms.MenuItem;
            if (mItemParent != null)
            {
                System.Windows.Forms.MenuItem mItemGrandParent = mItemParent.Parent as System.Windows.Forms.MenuItem;
                // The grandparent menu text names the action to the controller, for example the
                // copy or move menu.
                Controller.ManageQueue(mItemGrandParent.Text, Controller.SelectedDevice, sDeviceSelected);
                // After the action, the target player is selected as if the user had clicked it in
                // the device list.
                mI_Click(mItemCopy, System.EventArgs.Empty);
            }
        }

        private void btnActionClick(object sender, System.EventArgs e)
        {
            // Only a MenuItem sender sends anything; its text is the message.
            System.Windows.Forms.MenuItem mItemCopy = (sender as System.Windows.Forms.MenuItem);
            if (mItemCopy != null)
                Controller.sendMessage(mItemCopy.Text);
        }

        private void cmStatus_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ListView.SelectedIndexCollection sIC = lvMusicQ.SelectedIndices;
            // The last positions go first, so each removal leaves the positions before it as they
            // were.
            for (int i = sIC.Count - 1; i >= 0; i--)
            {
                // Each selected row position is sent as a string.
                Controller.removeFromQueue(sIC[i].ToString());
            }
        }
        private void cmClearStatus_Click(object sender, System.EventArgs e)
        {
            Controller.removeAllFromQueue();
        }
        private void cmPlayNow_Click(object sender, System.EventArgs e)
        {
            // Plays the first selected track; with none selected there is nothing to play.
            if (lvMusicQ.SelectedIndices.Count > 0)
                Controller.playSelectedTrack(lvMusicQ.SelectedIndices[0]);
        }
        #endregion
        #region Combo Box
        private void btnSearching_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button butSender = (System.Windows.Forms.Button)sender;
            // This reads the selected entry, for example "Albums", which is trimmed to "Album"
            // below.
            string sSearchType = cbSearchType.SelectedItem.ToString();
            // Drops the trailing "s", so "Artists" is sent as "Artist".
            sSearchType = sSearchType.Substring(0, sSearchType.Length - 1);
            tvSearch.Nodes.Clear();
            // The clicked letter and the search type go to the controller, and the results come
            // back through Controller_onNewSearch.
            Controller.musicSearch(butSender.Text, sSearchType);
        }
        #endregion

        #region Timers
        private void tPollMusicServer_Tick(object sender, System.EventArgs e)
        {
            // The timer is stopped during the attempt so ticks never overlap, and it restarts only
            // while still unconnected.
            tPollMusicServer.Enabled = false;
            try
            {
                // The controller decides whether a new attempt is allowed, but the "Searching"
                // text is updated on every tick.
                if (Controller.ControllerState.AllowConnectionAttempt())
                    Controller.findMusicServer();
                object[] o = {"Searching", EventArgs.Empty };
                this.Invoke(new EventHandler(this.SetPlayerText), o);
            }
            catch (Exception ex)
            {
                
                // Any failure in the attempt shows its stack trace, and the timer is then re-armed
                // below like any other tick.
                MessageBox.Show(ex.StackTrace);
            }
            tPollMusicServer.Enabled =  
                Controller.ControllerState.ControllerConnectionState != Quadelix.Classes.ControllerConnectionState.Connected;
        }
        #endregion
        #region DeviceConfig
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Parses only to validate the address; a parse failure shows the message and
                // nothing is sent.
                System.Net.IPAddress iPA = System.Net.IPAddress.Parse(txtNetworkAddress.Text);
                // The name and address are sent exactly as typed.
                Controller.updateDeviceStatus(txtDeviceName.Text, txtNetworkAddress.Text);
            }
            catch (System.Exception)
            {
                MessageBox.Show("The IP Address is not valid", "IP Incorrect", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            Controller.DeleteDevice();

        }
        #endregion
        #region Lib Management
        private void btnUpdateServer_Click(object sender, System.EventArgs e)
        {

            // The two minimum values are sent as strings taken straight from the trackbars, within
            // 0 to 256 and 0 to 200.
            Controller.updateServerStatus(
                txtMusicLoc.Text,
                tbMinBitRate.Value.ToString(),
                tbMinListeners.Value.ToString());
        }
        private void btnRebuildLibrary_Click(object sender, System.EventArgs e)
        {
            // Goes through the same sendMessage call as the action buttons.
            Controller.sendMessage("RebuildLibrary");
        }
        #endregion 
        #region Controller Events

        private void Controller_onCleanDeviceList()
        {
            try
            {
                System.EventHandler eH = new System.EventHandler(CleanDeviceList);
                // Any exception from the Invoke is caught and its message is dropped, so the menu
                // is then left unchanged.
                this.Invoke(eH);
            }
            catch(System.Exception ex)
            {
                string sMsg = ex.Message;
            }
        }
        private void CleanDeviceList(object sender, System.EventArgs e)
        {
            // Every child item of the device list is removed.
            m_mDeviceList.MenuItems.Clear();
        }
#endregion


        /// <summary>
        /// Changing Value raises ValueChanged, whose handler sends the new volume.
        /// </summary>
        private void tbVolume_DecrementValue(object sender, System.EventArgs e)
        {
            if (tbVolume.Value > tbVolume.Minimum)
            {
                // With the designer range of 0 to 20, a value of 10 steps to 9, and
                // tbVolume_ValueChanged sends "9".
                tbVolume.Value -= 1;
            }
        }
        private void tbVolume_IncrementValue(object sender, System.EventArgs e)
        {
            if (tbVolume.Value < tbVolume.Maximum)
            {
                tbVolume.Value += 1;
            }
        }

        private void tbVolume_ValueChanged(object sender, System.EventArgs e)
        {
            // Server-driven updates set ProcessingMessage, so only user moves reach ModifyConfig.
            if (!ProcessingMessage)
            {
                System.Windows.Forms.TrackBar trackBar = (System.Windows.Forms.TrackBar)sender;
                // The config name matches the Name attribute that setTrackBars uses, which here is
                // "Volume".
                Controller.ModifyConfig("Volume", trackBar.Value.ToString());
            }
        }

        private void tbBalance_ValueChanged(object sender, System.EventArgs e)
        {
            if (!ProcessingMessage)
            {
                System.Windows.Forms.TrackBar trackBar = (System.Windows.Forms.TrackBar)sender;
                Controller.ModifyConfig("Balance", trackBar.Value.ToString());
            }
        }
        private void tbBass_ValueChanged(object sender, System.EventArgs e)
        {
            if (!ProcessingMessage)
            {
                System.Windows.Forms.TrackBar trackBar = (System.Windows.Forms.TrackBar)sender;
                Controller.ModifyConfig("Bass", trackBar.Value.ToString());
            }
        }

        private void tbTreble_ValueChanged(object sender, System.EventArgs e)
        {
            if (!ProcessingMessage)
            {
                System.Windows.Forms.TrackBar trackBar = (System.Windows.Forms.TrackBar)sender;
                Controller.ModifyConfig("Treble", trackBar.Value.ToString());
            }
        }
        #region Unloading Events
        private void Form1_UnLoad(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Application.Exit raises Closing on this form again; that must not come back here.
            this.Closing -= new System.ComponentModel.CancelEventHandler(this.Form1_UnLoad);
            // The controller is closed before the message loop is told to end.
            Controller.Close();
            System.Windows.Forms.Application.Exit();
        }
        #endregion

        private void tbMinBitRate_ValueChanged(object sender, System.EventArgs e)
        {
            // Only the label changes; the value reaches the server when Update is pressed.
            lblBitRateNum.Text = tbMinBitRate.Value.ToString();
        }

        private void tbMinListeners_ValueChanged(object sender, System.EventArgs e)
        {
            lblListenersNum.Text = tbMinListeners.Value.ToString();
        }

        private void btnLastFM_Click(object sender, System.EventArgs e)
        {
            // The button that starts this is hidden in InitializeComponent, so this runs only
            // after it has been made visible.
            Quadelix.Forms.LastFM lF = new Quadelix.Forms.LastFM();
            lF.OnLastFMSaved += new System.EventHandler(form_OnLastFMSaved);
            lF.Visible = true;
        }

        private void form_OnLastFMSaved(object sender, System.EventArgs e)
        {
            // The saved event passes the user name and password list as the sender, not the form.
            System.Collections.Generic.List<string> lF = sender as System.Collections.Generic.List<string>;
            // The list must hold at least two entries; the first two are passed in order.
            Controller.SetLastFMDetails(lF[0], lF[1]);
        }

    }
}
