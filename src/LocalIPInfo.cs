/*
 * Fills the Local Info dialog's table in the constructor, so it is complete before the form is
 * shown. There is one row for every adapter the system reports, with no filter on loopback or down
 * adapters. Each row has the adapter's MAC from LocalInfo.FormatMac and its IPv4 addresses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Chase.IP
{
	/// <summary>
	/// The Local Info dialog: this machine's host name and, for each adapter, its name, MAC
	/// address and IPv4 addresses.
	/// </summary>
	public class LocalIPInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblHost;
		private System.Windows.Forms.ListView lvAdapters;
		private System.Windows.Forms.ColumnHeader chAdapter;
		private System.Windows.Forms.ColumnHeader chMac;
		private System.Windows.Forms.ColumnHeader chIP;
		private System.Windows.Forms.Button btnClose;

		public LocalIPInfo()
		{
			InitializeComponent();

			lblHost.Text = "Host Name: " + Dns.GetHostName();
			foreach(NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				string ips = "";
				foreach(UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses)
				{
					if(ua.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						ips += ua.Address.ToString() + " ";
					}
				}
				ListViewItem lvi = new ListViewItem(nic.Name);
				lvi.SubItems.Add(LocalInfo.FormatMac(nic.GetPhysicalAddress()));
				// Trim drops the space after the last address; an adapter with no IPv4 address
				// gets an empty column.
				lvi.SubItems.Add(ips.Trim());
				lvAdapters.Items.Add(lvi);
			}
		}

		private void InitializeComponent()
		{
			this.lblHost = new System.Windows.Forms.Label();
			this.lvAdapters = new System.Windows.Forms.ListView();
			this.chAdapter = new System.Windows.Forms.ColumnHeader();
			this.chMac = new System.Windows.Forms.ColumnHeader();
			this.chIP = new System.Windows.Forms.ColumnHeader();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblHost.Location = new System.Drawing.Point(8, 8);
			this.lblHost.Name = "lblHost";
			this.lblHost.Size = new System.Drawing.Size(464, 16);
			this.lblHost.TabIndex = 0;
			this.lvAdapters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.chAdapter,
																						 this.chMac,
																						 this.chIP});
			this.lvAdapters.FullRowSelect = true;
			this.lvAdapters.GridLines = true;
			this.lvAdapters.Location = new System.Drawing.Point(8, 32);
			this.lvAdapters.Name = "lvAdapters";
			this.lvAdapters.Size = new System.Drawing.Size(464, 160);
			this.lvAdapters.TabIndex = 1;
			this.lvAdapters.View = System.Windows.Forms.View.Details;
			this.chAdapter.Text = "Adapter";
			this.chAdapter.Width = 100;
			this.chMac.Text = "MAC Address";
			this.chMac.Width = 140;
			this.chIP.Text = "IP Address";
			this.chIP.Width = 200;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(397, 200);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "Close";
			this.AcceptButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(480, 231);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnClose,
																		  this.lvAdapters,
																		  this.lblHost});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LocalIPInfo";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Local Info";
			this.ResumeLayout(false);
		}
	}
}
