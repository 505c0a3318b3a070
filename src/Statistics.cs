using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Chase.IP.BDVista
{
	/// <summary>
	/// Charts one "Network Interface" counter instance: bytes received and sent a second,
	/// sampled once a second, as two lines over the recent samples, with the latest values as text.
	/// </summary>
	public class Statistics : System.Windows.Forms.UserControl
	{
		const int MaxSamples = 120;

		private PerformanceCounter pcReceived;
		private PerformanceCounter pcSent;
		private ArrayList received = new ArrayList();
		private ArrayList sent = new ArrayList();
		private System.Windows.Forms.Timer tSample;

		public Statistics()
		{
			this.tSample = new System.Windows.Forms.Timer();
			this.tSample.Interval = 1000;
			this.tSample.Tick += new System.EventHandler(this.tSample_Tick);
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;
		}

		/// <summary>
		/// Starts charting an adapter, in place of any that was charted before.
		/// </summary>
		public void Start(string Instance, bool ReadOnly)
		{
			Stop();
			pcReceived	= new PerformanceCounter("Network Interface", "Bytes Received/sec", Instance, ReadOnly);
			pcSent		= new PerformanceCounter("Network Interface", "Bytes Sent/sec", Instance, ReadOnly);
			received.Clear();
			sent.Clear();
			// The first read of a rate counter only sets its starting point.
			pcReceived.NextValue();
			pcSent.NextValue();
			tSample.Start();
			Invalidate();
		}

		public void Stop()
		{
			tSample.Stop();
		}

		private void tSample_Tick(object sender, System.EventArgs e)
		{
			received.Add(pcReceived.NextValue());
			sent.Add(pcSent.NextValue());
			if(received.Count > MaxSamples)
			{
				received.RemoveAt(0);
				sent.RemoveAt(0);
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(received.Count == 0) return;

			float max = 1;
			for(int i = 0; i < received.Count; i++)
			{
				max = Math.Max(max, Math.Max((float)received[i], (float)sent[i]));
			}
			DrawLine(e.Graphics, Pens.Lime, received, max);
			DrawLine(e.Graphics, Pens.Red, sent, max);

			string text = pcReceived.InstanceName + "  Received: " + ((float)received[received.Count - 1]).ToString("N0") + " B/s"
				+ "  Sent: " + ((float)sent[sent.Count - 1]).ToString("N0") + " B/s";
			e.Graphics.DrawString(text, Font, Brushes.White, 2, 2);
		}

		private void DrawLine(Graphics g, Pen pen, ArrayList samples, float max)
		{
			if(samples.Count < 2) return;
			float step = (float)(Width - 1) / (MaxSamples - 1);
			PointF[] points = new PointF[samples.Count];
			for(int i = 0; i < samples.Count; i++)
			{
				points[i] = new PointF(i * step, (Height - 1) - (float)samples[i] / max * (Height - 16));
			}
			g.DrawLines(pen, points);
		}
	}
}
