/*
 * Main window of a network monitoring tool: it lists computers on the local network, shows
 * captured IP packets, and starts bandwidth statistics for a chosen network adapter. On load it
 * fills the computer list and builds two parallel adapter menus from the Network Interface
 * performance counters, and a timer refreshes the computer list every 60 seconds. The Monitor
 * Packets toggle button starts one PacketMonitor per local address; their PacketReceived events
 * arrive off the form's thread and are moved back with Invoke before rows are added. Selecting a
 * packet row looks up the source address's country on a worker thread. Diagnostics go to one
 * static trace listener that is closed when the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Management;
using System.Threading;
using Chase.IP.BDVista;


namespace Chase.IP
{
	public class GUI : System.Windows.Forms.Form
	{
		private string locallist="";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList ilnetwork;
		private System.Windows.Forms.Timer tLan;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ContextMenu cmTray;
		private System.Windows.Forms.MenuItem mnuShow;
		private System.Windows.Forms.MenuItem mnuExit;
		/// <summary>
		/// Holds the most recently created monitor; monitors below is the list used to stop them.
		/// </summary>
		private PacketMonitor pm;
		/// <summary>
		/// Every PacketMonitor that started; StopIPMonitor stops each one and empties the list.
		/// </summary>
		private System.Collections.ArrayList monitors = new System.Collections.ArrayList();
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ListView lvComputers;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chAlias;
		private System.Windows.Forms.ColumnHeader chIP;
		private System.Windows.Forms.ColumnHeader chWorkGroup;
		private System.Windows.Forms.ColumnHeader chMac;
		private System.Windows.Forms.GroupBox gpNetBios;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuSaveSession;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.MenuItem mnuDonate;
		private System.Windows.Forms.MenuItem mnuEmail;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuSelectNic;
		private System.Windows.Forms.GroupBox gpSniffer;
		private System.Windows.Forms.ListView lvPakets;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Label lblCountry;
		private System.Windows.Forms.PictureBox picCountry;
		private System.Windows.Forms.ColumnHeader chSourceIP;
		private System.Windows.Forms.ColumnHeader chSourcePort;
		private System.Windows.Forms.ColumnHeader chProto;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ColumnHeader chTime;
		private System.Windows.Forms.Splitter splitter5;
		private System.Windows.Forms.GroupBox gbStats;
		private System.Windows.Forms.MenuItem mnuMonitor;
		private System.Windows.Forms.MenuItem mnuMonitorPacks;
		private System.Windows.Forms.ToolBarButton tbbInfo;
		private System.Windows.Forms.ToolBarButton tbbMonitorPacks;
		private System.Windows.Forms.ContextMenu cmNics;
		private System.Windows.Forms.MenuItem mnuBandwidthMonitor;
		private System.Windows.Forms.ColumnHeader chDestip;
		private System.Windows.Forms.ColumnHeader chDestPort;
		private System.Windows.Forms.ContextMenu cmPackets;
		private System.Windows.Forms.MenuItem mnupacketsClear;
		private System.Windows.Forms.MenuItem mnuTrace;
		private System.Windows.Forms.MenuItem mnuPause;
		private System.Windows.Forms.MenuItem mnuPacket;
		private System.Windows.Forms.TextBox txtPacket;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.GroupBox gpBandwidth;
		private Chase.IP.BDVista.Statistics statistics1;
		private System.Windows.Forms.ToolBarButton tbbBandwidth;

		/// <summary>
		/// The listener is added after InitializeComponent, so the start line with the current time
		/// is the first trace output.
		/// </summary>
		public GUI()
		{
			InitializeComponent();
			Trace.Listeners.Add(twtl);
			twtl.WriteLine("TRACE START: "+DateTime.Now.ToString());
		}



		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Static, so it exists before the first constructor adds it to Trace.Listeners; it writes
		/// to debug.bin in the startup folder and is closed in GUI_Closing.
		/// </summary>
		public static TextWriterTraceListener twtl = new TextWriterTraceListener(Application.StartupPath + "\\debug.bin","cipdebug");

		#region INIT

		private void InitializeComponent()
		{

			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GUI));
			this.ilnetwork = new System.Windows.Forms.ImageList(this.components);
			this.tLan = new System.Windows.Forms.Timer(this.components);
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmTray = new System.Windows.Forms.ContextMenu();
			this.mnuBandwidthMonitor = new System.Windows.Forms.MenuItem();
			this.mnuShow = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.lvComputers = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chAlias = new System.Windows.Forms.ColumnHeader();
			this.chIP = new System.Windows.Forms.ColumnHeader();
			this.chWorkGroup = new System.Windows.Forms.ColumnHeader();
			this.chMac = new System.Windows.Forms.ColumnHeader();
			this.lvPakets = new System.Windows.Forms.ListView();
			this.chSourceIP = new System.Windows.Forms.ColumnHeader();
			this.chSourcePort = new System.Windows.Forms.ColumnHeader();
			this.chProto = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chTime = new System.Windows.Forms.ColumnHeader();
			this.chDestip = new System.Windows.Forms.ColumnHeader();
			this.chDestPort = new System.Windows.Forms.ColumnHeader();
			this.cmPackets = new System.Windows.Forms.ContextMenu();
			this.mnupacketsClear = new System.Windows.Forms.MenuItem();
			this.mnuTrace = new System.Windows.Forms.MenuItem();
			this.mnuPause = new System.Windows.Forms.MenuItem();
			this.mnuPacket = new System.Windows.Forms.MenuItem();
			this.splitter5 = new System.Windows.Forms.Splitter();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.gpNetBios = new System.Windows.Forms.GroupBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuDonate = new System.Windows.Forms.MenuItem();
			this.mnuSaveSession = new System.Windows.Forms.MenuItem();
			this.mnuMonitor = new System.Windows.Forms.MenuItem();
			this.mnuSelectNic = new System.Windows.Forms.MenuItem();
			this.mnuMonitorPacks = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.mnuEmail = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbbInfo = new System.Windows.Forms.ToolBarButton();
			this.tbbMonitorPacks = new System.Windows.Forms.ToolBarButton();
			this.tbbBandwidth = new System.Windows.Forms.ToolBarButton();
			this.cmNics = new System.Windows.Forms.ContextMenu();
			this.gpSniffer = new System.Windows.Forms.GroupBox();
			this.btnClear = new System.Windows.Forms.Button();
			this.lblCountry = new System.Windows.Forms.Label();
			this.picCountry = new System.Windows.Forms.PictureBox();
			this.gbStats = new System.Windows.Forms.GroupBox();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.statistics1 = new Statistics();
			this.gpBandwidth = new System.Windows.Forms.GroupBox();
			this.txtPacket = new System.Windows.Forms.TextBox();
			this.gpNetBios.SuspendLayout();
			this.gpSniffer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picCountry)).BeginInit();
			this.gbStats.SuspendLayout();
			this.gpBandwidth.SuspendLayout();
			this.SuspendLayout();
			this.ilnetwork.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilnetwork.ImageStream")));
			this.ilnetwork.TransparentColor = System.Drawing.Color.Transparent;
			this.ilnetwork.Images.SetKeyName(0, "");
			this.ilnetwork.Images.SetKeyName(1, "");
			this.ilnetwork.Images.SetKeyName(2, "");
			this.ilnetwork.Images.SetKeyName(3, "");
			this.ilnetwork.Images.SetKeyName(4, "");
			this.ilnetwork.Images.SetKeyName(5, "");
			this.ilnetwork.Images.SetKeyName(6, "");
			this.tLan.Enabled = true;
			this.tLan.Interval = 60000;
			this.tLan.Tick += new System.EventHandler(this.tLan_Tick);
			this.notifyIcon1.ContextMenu = this.cmTray;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Chase.IP.2005";
			this.notifyIcon1.Visible = true;
			this.cmTray.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.mnuBandwidthMonitor,
																				   this.mnuShow,
																				   this.mnuExit});
			this.mnuBandwidthMonitor.Index = 0;
			this.mnuBandwidthMonitor.Text = "&Bandwidth Monitor";
			this.mnuBandwidthMonitor.Visible = false;
			this.mnuBandwidthMonitor.Click += new System.EventHandler(this.mnuBandwidthMonitor_Click);
			this.mnuShow.Index = 1;
			this.mnuShow.Text = "&Chase IP";
			this.mnuShow.Click += new System.EventHandler(this.mnuShow_Click);
			this.mnuExit.Index = 2;
			this.mnuExit.Text = "&Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			this.lvComputers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.chName,
																						  this.chAlias,
																						  this.chIP,
																						  this.chWorkGroup,
																						  this.chMac});
			this.lvComputers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvComputers.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvComputers.FullRowSelect = true;
			this.lvComputers.GridLines = true;
			this.lvComputers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvComputers.Location = new System.Drawing.Point(3, 18);
			this.lvComputers.Name = "lvComputers";
			this.lvComputers.Size = new System.Drawing.Size(1012, 123);
			this.lvComputers.TabIndex = 9;
			this.toolTip1.SetToolTip(this.lvComputers, "Shows  Computers On Your Network");
			this.lvComputers.UseCompatibleStateImageBehavior = false;
			this.lvComputers.View = System.Windows.Forms.View.Details;
			this.chName.Text = "Computer Name";
			this.chName.Width = 120;
			this.chAlias.Text = "Computer Description";
			this.chAlias.Width = 150;
			this.chIP.Text = "IP Address";
			this.chIP.Width = 120;
			this.chWorkGroup.Text = "WorkGroup";
			this.chWorkGroup.Width = 120;
			this.chMac.Text = "MAC Address";
			this.chMac.Width = 160;
			this.lvPakets.AllowColumnReorder = true;
			this.lvPakets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.chSourceIP,
																					   this.chSourcePort,
																					   this.chProto,
																					   this.chSize,
																					   this.chTime,
																					   this.chDestip,
																					   this.chDestPort});
			this.lvPakets.ContextMenu = this.cmPackets;
			this.lvPakets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvPakets.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvPakets.FullRowSelect = true;
			this.lvPakets.Location = new System.Drawing.Point(3, 22);
			this.lvPakets.Name = "lvPakets";
			this.lvPakets.Size = new System.Drawing.Size(1012, 215);
			this.lvPakets.TabIndex = 7;
			this.toolTip1.SetToolTip(this.lvPakets, "Select An IP Address To View Country Of Origin");
			this.lvPakets.UseCompatibleStateImageBehavior = false;
			this.lvPakets.View = System.Windows.Forms.View.Details;
			this.lvPakets.SelectedIndexChanged += new System.EventHandler(this.lvPakets_SelectedIndexChanged);
			this.lvPakets.DoubleClick += new System.EventHandler(this.lvPakets_DoubleClick);
			this.lvPakets.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvPakets_MouseMove);
			this.chSourceIP.Text = "Source IP";
			this.chSourceIP.Width = 114;
			this.chSourcePort.Text = "Source Port";
			this.chSourcePort.Width = 83;
			this.chProto.Text = "Protocol";
			this.chProto.Width = 67;
			this.chSize.Text = "Packet Size (Bytes)";
			this.chSize.Width = 117;
			this.chTime.Text = "Time";
			this.chTime.Width = 119;
			this.chDestip.Text = "Destination IP";
			this.chDestip.Width = 120;
			this.chDestPort.Text = "Destination Port";
			this.chDestPort.Width = 94;
			this.cmPackets.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnupacketsClear,
																					  this.mnuTrace,
																					  this.mnuPause,
																					  this.mnuPacket});
			this.mnupacketsClear.Index = 0;
			this.mnupacketsClear.Text = "&Clear";
			this.mnupacketsClear.Click += new System.EventHandler(this.mnupacketsClear_Click);
			this.mnuTrace.Index = 1;
			this.mnuTrace.Text = "&Trace";
			this.mnuTrace.Visible = false;
			this.mnuPause.Index = 2;
			this.mnuPause.Text = "&Pause";
			this.mnuPause.Visible = false;
			this.mnuPause.Click += new System.EventHandler(this.mnuPause_Click);
			this.mnuPacket.Index = 3;
			this.mnuPacket.Text = "&View Packet";
			this.mnuPacket.Visible = false;
			this.mnuPacket.Click += new System.EventHandler(this.mnuPacket_Click);
			this.splitter5.BackColor = System.Drawing.Color.Green;
			this.splitter5.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter5.Location = new System.Drawing.Point(0, -9);
			this.splitter5.Name = "splitter5";
			this.splitter5.Size = new System.Drawing.Size(1018, 5);
			this.splitter5.TabIndex = 18;
			this.splitter5.TabStop = false;
			this.toolTip1.SetToolTip(this.splitter5, "Resize Here");
			this.statusBar1.Location = new System.Drawing.Point(0, 385);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(1018, 22);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 7;
			this.statusBar1.Text = "Example Software 2005";
			this.gpNetBios.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvComputers});
			this.gpNetBios.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gpNetBios.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gpNetBios.ForeColor = System.Drawing.Color.Red;
			this.gpNetBios.Location = new System.Drawing.Point(0, 241);
			this.gpNetBios.Name = "gpNetBios";
			this.gpNetBios.Size = new System.Drawing.Size(1018, 144);
			this.gpNetBios.TabIndex = 8;
			this.gpNetBios.TabStop = false;
			this.gpNetBios.Text = "Refreshing Lan";
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuFile,
																					  this.mnuMonitor,
																					  this.mnuHelp});
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuDonate,
																					  this.mnuSaveSession});
			this.mnuFile.Text = "&File";
			this.mnuFile.Visible = false;
			this.mnuDonate.Index = 0;
			this.mnuDonate.Text = "&Donate";
			this.mnuDonate.Click += new System.EventHandler(this.mnuDonate_Click);
			this.mnuSaveSession.Index = 1;
			this.mnuSaveSession.Text = "&Save Session RX && TX";
			this.mnuSaveSession.Visible = false;
			this.mnuSaveSession.Click += new System.EventHandler(this.mnuSaveSession_Click);
			this.mnuMonitor.Index = 1;
			this.mnuMonitor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuSelectNic,
																					   this.mnuMonitorPacks});
			this.mnuMonitor.RadioCheck = true;
			this.mnuMonitor.Text = "&Monitor";
			this.mnuMonitor.Visible = false;
			this.mnuMonitor.Click += new System.EventHandler(this.mnuMonitorPacks_Click);
			this.mnuSelectNic.Index = 0;
			this.mnuSelectNic.Text = "Select Nic";
			this.mnuMonitorPacks.Index = 1;
			this.mnuMonitorPacks.RadioCheck = true;
			this.mnuMonitorPacks.Text = "&Packets";
			this.mnuMonitorPacks.Select += new System.EventHandler(this.mnuMonitorPacks_Select);
			this.mnuMonitorPacks.Click += new System.EventHandler(this.mnuMonitorPacks_Click);
			this.mnuHelp.Index = 2;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuAbout,
																					  this.mnuEmail});
			this.mnuHelp.Text = "&Help";
			this.mnuAbout.Index = 0;
			this.mnuAbout.Text = "&About";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			this.mnuEmail.Index = 1;
			this.mnuEmail.Text = "&Email Alex";
			this.mnuEmail.Click += new System.EventHandler(this.mnuEmail_Click);
			this.splitter1.BackColor = System.Drawing.Color.Green;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 236);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(1018, 5);
			this.splitter1.TabIndex = 9;
			this.splitter1.TabStop = false;
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbInfo,
																						this.tbbMonitorPacks,
																						this.tbbBandwidth});
			this.toolBar1.ContextMenu = this.cmNics;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.ilnetwork;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(1018, 43);
			this.toolBar1.TabIndex = 13;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.tbbInfo.ImageIndex = 0;
			this.tbbInfo.Name = "tbbInfo";
			this.tbbInfo.Text = "Local Info";
			this.tbbInfo.ToolTipText = "Local Info";
			this.tbbMonitorPacks.ImageIndex = 2;
			this.tbbMonitorPacks.Name = "tbbMonitorPacks";
			this.tbbMonitorPacks.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbbMonitorPacks.Text = "Monitor Packets";
			this.tbbMonitorPacks.ToolTipText = "Monitor Packets";
			this.tbbBandwidth.DropDownMenu = this.cmNics;
			this.tbbBandwidth.ImageIndex = 5;
			this.tbbBandwidth.Name = "tbbBandwidth";
			this.tbbBandwidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbbBandwidth.Text = "IP Bandwidth";
			this.gpSniffer.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvPakets,
																					this.btnClear,
																					this.lblCountry});
			this.gpSniffer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gpSniffer.Font = new System.Drawing.Font("Arial Black", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gpSniffer.Location = new System.Drawing.Point(0, -4);
			this.gpSniffer.Name = "gpSniffer";
			this.gpSniffer.Size = new System.Drawing.Size(1018, 240);
			this.gpSniffer.TabIndex = 17;
			this.gpSniffer.TabStop = false;
			this.gpSniffer.Text = "Packet Monitor";
			this.btnClear.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClear.Location = new System.Drawing.Point(288, 136);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(48, 16);
			this.btnClear.TabIndex = 12;
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			this.lblCountry.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCountry.Location = new System.Drawing.Point(8, 184);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new System.Drawing.Size(144, 16);
			this.lblCountry.TabIndex = 8;
			this.picCountry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.picCountry.BackColor = System.Drawing.Color.Transparent;
			this.picCountry.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picCountry.Image = ((System.Drawing.Image)(resources.GetObject("picCountry.Image")));
			this.picCountry.Location = new System.Drawing.Point(8, -33);
			this.picCountry.Name = "picCountry";
			this.picCountry.Size = new System.Drawing.Size(64, 24);
			this.picCountry.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picCountry.TabIndex = 9;
			this.picCountry.TabStop = false;
			this.gbStats.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.splitter2,
																				  this.picCountry,
																				  this.gpBandwidth,
																				  this.txtPacket});
			this.gbStats.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbStats.Location = new System.Drawing.Point(0, 43);
			this.gbStats.Name = "gbStats";
			this.gbStats.Size = new System.Drawing.Size(1018, 0);
			this.gbStats.TabIndex = 19;
			this.gbStats.TabStop = false;
			this.splitter2.BackColor = System.Drawing.Color.ForestGreen;
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter2.Location = new System.Drawing.Point(586, 16);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(5, 0);
			this.splitter2.TabIndex = 11;
			this.splitter2.TabStop = false;
			this.gpBandwidth.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.statistics1});
			this.gpBandwidth.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gpBandwidth.Location = new System.Drawing.Point(3, 16);
			this.gpBandwidth.Name = "gpBandwidth";
			this.gpBandwidth.Size = new System.Drawing.Size(588, 0);
			this.gpBandwidth.TabIndex = 12;
			this.gpBandwidth.TabStop = false;
			this.gpBandwidth.Text = "BandWidth";
			this.txtPacket.BackColor = System.Drawing.SystemColors.Info;
			this.txtPacket.Dock = System.Windows.Forms.DockStyle.Right;
			this.txtPacket.ForeColor = System.Drawing.SystemColors.InfoText;
			this.txtPacket.Location = new System.Drawing.Point(591, 16);
			this.txtPacket.Multiline = true;
			this.txtPacket.Name = "txtPacket";
			this.txtPacket.ReadOnly = true;
			this.txtPacket.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtPacket.Size = new System.Drawing.Size(424, 0);
			this.txtPacket.TabIndex = 10;
			this.txtPacket.Text = "Packet Viewer";
			this.statistics1.BackColor = System.Drawing.Color.Black;
			this.statistics1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statistics1.Location = new System.Drawing.Point(3, 16);
			this.statistics1.Name = "statistics1";
			this.statistics1.Size = new System.Drawing.Size(582, 0);
			this.statistics1.TabIndex = 21;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1018, 700);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbStats,
																		  this.splitter5,
																		  this.gpSniffer,
																		  this.toolBar1,
																		  this.splitter1,
																		  this.gpNetBios,
																		  this.statusBar1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "GUI";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Chase IP 2005 - Network IT";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Resize += new System.EventHandler(this.GUI_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GUI_Closing);
			this.Load += new System.EventHandler(this.GUI_Load);
			this.gpNetBios.ResumeLayout(false);
			this.gpSniffer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picCountry)).EndInit();
			this.gbStats.ResumeLayout(false);
			this.gbStats.PerformLayout();
			this.gpBandwidth.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();


		}
		#endregion
		#region MAIN
	
		[STAThread]
		static void Main()
		{
			// Runs the message loop until this form closes; STAThread is required for Windows
			// Forms.
			Application.Run(new GUI());
		}
		#endregion
		#region STARTUP

		/// <summary>
		/// Order: optional prompt, packet list settings, first LAN scan, then adapter menus.
		/// </summary>
		private void GUI_Load(object sender, System.EventArgs e)
		{
			// When no file named rgr exists in the startup folder, the PayMe prompt is shown
			// before anything else loads.
			if(!File.Exists(Application.StartupPath + @"\rgr"))
			{
				PayMe();
			}
			

	
			lvPakets.Sorting = SortOrder.Descending;
			lvPakets.AllowColumnReorder = true;

			UpdateLan();

			StartBandwidthMonitor();
		}

		#endregion	
		#region Lan Discovery
		private void UpdateLan()
		{
			Lan l = new Lan();

			gpNetBios.Text = "Refreshing Lan";
			gpNetBios.ForeColor = Color.GreenYellow;
			lvComputers.Cursor = Cursors.WaitCursor;
			// The computer list is read on the UI thread, between setting the "Refreshing Lan"
			// title and the final title.
			Lan.Computer[] comps = l.Computers;

			lvComputers.Items.Clear();
			locallist = "";
			if(comps.Length > 0)
			{
				gpNetBios.Text = "Local Area Network";
			}
			else
			{
				gpNetBios.Text = "Local Area Network (requires netbios)";
			}
			gpNetBios.ForeColor = Color.DarkGreen;
			lvComputers.Cursor = Cursors.Arrow;
			ListViewItem lvi;

			for(int i = 0; i < comps.Length; i++)
			{
				lvi	= new ListViewItem();
				lvi.Text = comps[i].Name;
				lvi.SubItems.Add(comps[i].Alias);
				// A computer whose address equals IPAddress.Any is shown as OffLine.
				if(comps[i].IPAddress.Equals(IPAddress.Any))
				{
					lvi.SubItems.Add("OffLine");
				}
				else
				{
					lvi.SubItems.Add(comps[i].IPAddress.ToString());
				}
				lvi.SubItems.Add(comps[i].WorkGroup.ToString());
				// When the MAC text is empty the row gets no fifth column.
				if(comps[i].MAC.ToString() != "")
				{
					lvi.SubItems.Add(comps[i].MAC.ToString());
				}
				lvComputers.Items.Add(lvi);
				locallist += comps[i].IPAddress.ToString() + " ";
			}
		}
		#endregion
		#region Packet IP Monitor
		private void StartIPMonitor()
		{
			try
			{
				foreach(IPAddress ip in Dns.GetHostByName(Dns.GetHostName()).AddressList)
				{
					// One PacketMonitor is created for each local address. The pm field keeps only
					// the monitor created last; monitors keeps each one that started, to stop them all.
					pm = new PacketMonitor();
					
					// Only monitors whose Start succeeded get the event handler and join monitors;
					// the log line below is written either way.
					if(pm.Start(ip))
					{
						pm.PacketReceived += new PacketMonitor.d_PacketReceived(pm_PacketReceived);
						monitors.Add(pm);
					}
					twtl.WriteLine("IP MONITOR STARTED: " + ip.ToString());
				}
			}
			catch(Exception ex)
			{
				// An exception ends the loop; monitors started before it stay in monitors and keep
				// running.
				twtl.WriteLine("StartIPMonitor: " + ex.Message);
			}

		}

		/// <summary>
		/// Stops every monitor that StartIPMonitor started.
		/// </summary>
		private void StopIPMonitor()
		{
			foreach(PacketMonitor m in monitors)
			{
				m.Stop();
			}
			monitors.Clear();
		}

		/// <summary>
		/// Raised by the PacketMonitor on its capture thread, so the handler first moves itself to
		/// the form's thread through Invoke: the UI list is read and changed only there.
		/// </summary>
		private void pm_PacketReceived(Packet Packet)
		{
			if(InvokeRequired)
			{
				Invoke(new PacketMonitor.d_PacketReceived(pm_PacketReceived), new Object[] { Packet });
				return;
			}
			ListViewItem lvi	= new ListViewItem();
			lvi.Tag				= Packet.ToString();
			lvi.Text			= Packet.SourceAddress.ToString();
			lvi.SubItems.Add(Packet.SourcePort.ToString());
			lvi.SubItems.Add(Packet.Protocol.ToString());
			lvi.SubItems.Add(Packet.TotalLength.ToString());
			lvi.SubItems.Add(Packet.Time.ToString());
			lvi.SubItems.Add(Packet.DestinationAddress.ToString());
			lvi.SubItems.Add(Packet.DestinationPort.ToString());
			
			if(!lvPakets.Items.Contains(lvi))
			{
				// Already on the form's thread here, so this Invoke runs addpack synchronously.
				Invoke(new d_AddPacket(this.addpack), new Object[] { lvi });
			}

			// Caps the list: a 501st row triggers one removal, bringing it back to 500.
			if(lvPakets.Items.Count > 500)
			{
				Invoke(new d_REmoveAt( this.remPack));
			}

		}

		private void remPack()
		{
			// Removes the last row in the current sort order, which with descending text sorting
			// is the lowest source IP text, not the oldest packet.
			lvPakets.Items.RemoveAt(lvPakets.Items.Count-1);
		}

		private void addpack(ListViewItem lvi)
		{
			lvPakets.Items.Add(lvi);
		}

		#endregion
		#region Monitor & Control	


		private void tLan_Tick(object sender, System.EventArgs e)
		{
			UpdateLan();
		}

		private void lbIps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}


		private void lvPakets_SelectedIndexChanged(object sender, System.EventArgs e)
		{	
			// The event also fires when the selection is cleared, leaving nothing to show.
			if(lvPakets.SelectedItems.Count <1 ) return;
			// Tag holds Packet.ToString(), set in pm_PacketReceived.
			txtPacket.Text = (string)lvPakets.SelectedItems[0].Tag;
			// A new thread is started for every selection change; ShowIPInfo may do a blocking
			// reverse DNS lookup.
			ParameterizedThreadStart WorkerThreadStart = new ParameterizedThreadStart(ShowIPInfo);
			Thread WorkerThread = new Thread(WorkerThreadStart);
			WorkerThread.Start(lvPakets.SelectedItems[0]);
			
		}

		#endregion

		private delegate void d_CountrySet(DBIP.Country C);
		private delegate void d_AddPacket(ListViewItem lvi);
		private delegate void d_REmoveAt();
		/// <summary>
		/// Runs on a worker thread started from lvPakets_SelectedIndexChanged. The label and flag
		/// are set on the form's thread, through Invoke.
		/// </summary>
		private void ShowIPInfo(Object Lvi)
		{
			ListViewItem lsvi = (ListViewItem)Lvi;

			// The item text is the source address as written by pm_PacketReceived.
			DBIP.Country CT = DBIP.GetCountry(IPAddress.Parse(lsvi.Text));
			// A "Local" result shows the name and clears the flag, skipping setCountry.
			if(CT.Name == "Local")
			{
				Invoke(new MethodInvoker(delegate
				{
					lblCountry.Text = CT.Name;
					picCountry.Image = null;
				}));
				CT = null;
				return;
			}
			// With no country name, the reverse DNS host name is shown instead and the code is
			// cleared; a failed lookup is logged and leaves the name empty.
			if(CT.Name == "")
			{
				try
				{
					CT.Name = Dns.GetHostByAddress(lsvi.Text).HostName;
					CT.Code	= "";
				}
				catch(Exception ex)
				{
					twtl.Write("ShowIPInfo: " + ex.Message);
				}

				Invoke(new MethodInvoker(delegate { picCountry.Image = null; }));
			}
			Invoke(new d_CountrySet(this.setCountry), new Object[] { CT });


		}

		private void setCountry(DBIP.Country c)
		{
			// For example, name "Germany" and code "DE" give "Germany (DE)".
			lblCountry.Text = c.Name + " (" + c.Code + ")";	
			// For example, code "DE" gives "<startup>/flags/de.gif". When the file is absent, the
			// previous flag image stays. A flag that is replaced is disposed, which frees its file.
			string path = Path.Combine(Path.Combine(Application.StartupPath, "flags"), c.Code.ToLower() + ".gif");
			if(File.Exists(path))
			{
				System.Drawing.Bitmap b = new Bitmap(path);
				Image old = picCountry.Image;
				picCountry.Image = b;
				if(old != null) old.Dispose();
				toolTip1.SetToolTip(picCountry,c.Name);
			}
			
		}

		private void setCountryText(string name)
		{
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void lvPakets_DoubleClick(object sender, System.EventArgs e)
		{
			if(lvPakets.SelectedItems.Count <1 ) return;
			string packet = (string)lvPakets.SelectedItems[0].Tag;
			MessageBox.Show(packet);

		}

		private void mnuShow_Click(object sender, System.EventArgs e)
		{
			// Restores the window from the tray menu as maximized.
			WindowState = FormWindowState.Maximized;
			Show();
		}

		private void cbExLoc_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			lvPakets.Items.Clear();
		}

		private void GUI_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closes the shared trace listener; nothing may be written to twtl after this.
			twtl.Flush();
			twtl.Close();
			// Sets the static flag on PacketMonitor to false; the monitor instances in monitors
			// are not stopped here.
			PacketMonitor._running = false;
			// Hiding the icon removes it from the notification area when the window closes.
			notifyIcon1.Visible = false;
			notifyIcon1 = null;
		}

		private void StartBandwidthMonitor()
		{
			// Each instance of the Network Interface counter category is one adapter name.
			PerformanceCounterCategory perfCategory =
				new PerformanceCounterCategory("Network Interface");
			foreach (String Instance in perfCategory.GetInstanceNames())
			{
				// Skips the loopback instance by exact name.
				if(Instance == "MS TCP Loopback interface") continue;
				
				// Items are added to mnuSelectNic and cmNics in the same order, so index i names
				// the same adapter in both; the click handlers rely on this.
				MenuItem mnuSelectNicItem = mnuSelectNic.MenuItems.Add(Instance);
				mnuSelectNicItem.RadioCheck = true;
				mnuSelectNicItem.Click += new System.EventHandler(this.mnuSelectNicItem_Click);

				MenuItem cmNicsItem = cmNics.MenuItems.Add(Instance);
				cmNicsItem.RadioCheck = true;
				cmNicsItem.Click += new System.EventHandler(this.cmNicsItem_Click);
			}
		}


		private void mnuDonate_Click(object sender, System.EventArgs e)
		{
			PayMe();
		}

		private void PayMe()
		{
			// On Yes, starts a browser process with a web page; on No nothing happens.
			if(DialogResult.Yes == MessageBox.Show("Do you want see Chase IP's sligtly better ( and slightly different ) brother?", "Announcing Bandwidth VIsta", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				System.Diagnostics.Process x = new System.Diagnostics.Process();
				System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo(
					@"IExplore.exe","http://www.vendor.example"
					);

				x.StartInfo = si;
				x.Start();
			}			
		}


		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			About abt = new About();
			abt.ShowDialog();
		}

		private void mnuEmail_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process x = new System.Diagnostics.Process();
			// A mailto URI opens the system's default mail handler.
			x.StartInfo = new System.Diagnostics.ProcessStartInfo("mailto:alex@vendor.example");
			x.Start();
		}

		private void mnuSelectNicItem_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			// Marks the matching item in cmNics by index; other adapters keep their check marks.
			cmNics.MenuItems[mi.Index].Checked = true;
			statistics1.Start(mi.Text,false);
		}

		private void mnuMonitorPacks_Click(object sender, System.EventArgs e)
		{
		}


		private void cbMonitor_CheckedChanged_1(object sender, System.EventArgs e)
		{
		}

		private void GUI_Resize(object sender, System.EventArgs e)
		{
			// Every resize resets the statistics panel to 50 pixels high.
			gbStats.Height = 50;
		}

		private void mnuMonitorPacks_Select(object sender, System.EventArgs e)
		{
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{

			// Buttons are matched by their Text, so renaming a button breaks this switch.
			switch(e.Button.Text)
			{

				case "Local Info":
					LocalIPInfo l = new LocalIPInfo();
					l.ShowDialog();
					break;
				case "Monitor Packets":
					e.Button.ImageIndex = 4;
					// For a ToggleButton, Pushed already holds the new state when ButtonClick
					// fires.
					if(e.Button.Pushed)
					{
						// Image 3 marks capturing and image 2 idle.
						e.Button.ImageIndex = 3;
						StartIPMonitor();
						// With no monitor started nothing is captured, so the button shows idle again.
						if(monitors.Count == 0)
						{
							e.Button.Pushed = false;
							e.Button.ImageIndex = 2;
						}
					}
					else
					{
						e.Button.ImageIndex = 2;
						StopIPMonitor();
						// Drops the reference to the last monitor after all are stopped.
						pm = null;
					}
					break;
			}	
		}



		private void cmNicsItem_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			// Clicking a checked adapter stops statistics; clicking an unchecked one starts them,
			// and the same index in mnuSelectNic is kept in step.
			if(mi.Checked)
			{
				mi.Checked = false;
				mnuSelectNic.MenuItems[mi.Index].Checked = false;
				statistics1.Stop();
			}
			else
			{
				mi.Checked = true;
				mnuSelectNic.MenuItems[mi.Index].Checked = true;
				statistics1.Start(mi.Text,false);
			}
		}

	
		private void lvPakets_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		
		}

		private void mnuBandwidthMonitor_Click(object sender, System.EventArgs e)
		{
		}

		private void mnupacketsClear_Click(object sender, System.EventArgs e)
		{
			// Clears only the displayed rows; running monitors keep adding new ones.
			lvPakets.Items.Clear();
		}

		private void mnuPause_Click(object sender, System.EventArgs e)
		{
			// The menu text is the pause state: "&Pause" means capture is running.
			if(mnuPause.Text == "&Pause")
			{
				mnuPause.Text = "&Resume";
				StopIPMonitor();
			}
			else
			{		
				mnuPause.Text = "&Pause";
				// Resuming creates a new set of monitors through StartIPMonitor.
				StartIPMonitor();
			}
		}

		private void mnuPacket_Click(object sender, System.EventArgs e)
		{
			ViewPacket vp = new ViewPacket();
			// Shows the Tag text of the first selected row in a non-modal window.
			vp.txtPacket.Text = (string)lvPakets.SelectedItems[0].Tag;
			vp.Show();
		}

		private void mnuSaveSession_Click(object sender, System.EventArgs e)
		{
		}
	}
}
