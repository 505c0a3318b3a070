/*
 * A resizable window filled by a read-only text box in Courier New, so hex columns line up;
 * callers fill txtPacket.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Chase.IP
{
	/// <summary>
	/// Shows one packet's text, which the caller puts in txtPacket.
	/// </summary>
	public class ViewPacket : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox txtPacket;

		public ViewPacket()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtPacket = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.txtPacket.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtPacket.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.txtPacket.Multiline = true;
			this.txtPacket.Name = "txtPacket";
			this.txtPacket.ReadOnly = true;
			this.txtPacket.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtPacket.TabIndex = 0;
			this.ClientSize = new System.Drawing.Size(440, 320);
			this.Controls.Add(this.txtPacket);
			this.Name = "ViewPacket";
			this.Text = "View Packet";
			this.ResumeLayout(false);
		}
	}
}
