/*
 * Builds the program's forms and controls without showing them, then checks layout, toolbar state,
 * thread use, the bandwidth chart, the adapter list and the About text. Private controls are read
 * by field name through Helpers.Field, so renaming a field breaks these tests.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chase.IP.BDVista;
using Xunit;

namespace Chase.IP.Tests
{
	public class FormsTests
	{
		[Fact]
		public void MainWindowLeavesRoomForToolbarAndStats()
		{
			using(GUI gui = new GUI())
			{
				Control toolBar = Helpers.Field<Control>(gui, "toolBar1");
				Assert.True(Helpers.Field<Control>(gui, "gbStats").Height > 50);
				Assert.True(Helpers.Field<Control>(gui, "gpSniffer").Top >= toolBar.Bottom);
			}
		}

		[Fact]
		public void ReleasingMonitorPacketsWithNoCaptureRunningLeavesItIdle()
		{
			using(GUI gui = new GUI())
			{
				// Released as after a start that failed before any monitor was made.
				ToolBarButton button = Helpers.Field<ToolBarButton>(gui, "tbbMonitorPacks");
				// OnButtonClick is protected, so reflection calls it to raise ButtonClick as a
				// real click would; the test then expects image index 2.
				typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Helpers.Field<ToolBar>(gui, "toolBar1"), new object[] { new ToolBarButtonClickEventArgs(button) });
				Assert.Equal(2, button.ImageIndex);
			}
		}

		[Fact]
		public void CountryOfALocalSourceIsSetOnTheFormsThread()
		{
			// Mono checks where a control's handle is used only when asked to.
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				using(GUI gui = new GUI())
				{
					Label country = Helpers.Field<Label>(gui, "lblCountry");
					// The window and both controls exist, as once the window is shown.
					Assert.All(new Control[] { gui, country, Helpers.Field<PictureBox>(gui, "picCountry") }, c => Assert.NotEqual(IntPtr.Zero, c.Handle));
					Exception error = null;
					// As lvPakets_SelectedIndexChanged runs it, on a worker thread.
					Thread worker = new Thread(() =>
					{
						try { typeof(GUI).GetMethod("ShowIPInfo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gui, new object[] { new ListViewItem("127.0.0.1") }); }
						catch(TargetInvocationException ex) { error = ex.InnerException; }
					});
					worker.Start();
					while(worker.IsAlive) Application.DoEvents();
					Assert.Null(error);
					Assert.Equal("Local", country.Text);
				}
			}
			finally
			{
				// Reset even when the test fails, so later tests run with the check off again.
				Control.CheckForIllegalCrossThreadCalls = false;
			}
		}

		[Fact]
		public void BandwidthChartDrawsLoopbackTraffic()
		{
			using(Statistics stats = new Statistics())
			{
				stats.Size = new Size(200, 100);
				stats.BackColor = Color.Black;
				// "lo" is the counter instance of the loopback adapter, which the traffic below
				// crosses.
				stats.Start("lo", false);
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				using(TcpClient client = new TcpClient())
				{
					client.Connect((IPEndPoint)listener.LocalEndpoint);
					using(TcpClient accepted = listener.AcceptTcpClient())
					{
						Stopwatch sw = Stopwatch.StartNew();
						// 3.5 seconds allows at least three one-second ticks, enough for the two
						// samples DrawLine needs; DoEvents lets this thread's Forms timer fire.
						while(sw.ElapsedMilliseconds < 3500)
						{
							client.GetStream().Write(new byte[100000], 0, 100000);
							accepted.GetStream().Read(new byte[100000], 0, 100000);
							Application.DoEvents();
							Thread.Sleep(20);
						}
					}
				}
				listener.Stop();
				stats.Stop();

				Bitmap b = new Bitmap(200, 100);
				using(Graphics g = Graphics.FromImage(b))
				{
					g.Clear(Color.Black);
					// OnPaint is protected, so it is called through reflection to draw into the
					// bitmap.
					typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stats, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 200, 100)) });
				}
				// The received line is lime and the sent line red, and with traffic they rise off the bottom.
				bool drawn = false;
				for(int x = 0; x < 200; x++)
					for(int y = 0; y < 90; y++)
						drawn |= b.GetPixel(x, y).ToArgb() == Color.Lime.ToArgb() || b.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
				Assert.True(drawn);
			}
		}

		[Fact]
		public void LocalInfoListsTheAdapters()
		{
			using(LocalIPInfo info = new LocalIPInfo())
			{
				ListView list = Helpers.Field<ListView>(info, "lvAdapters");
				ListViewItem lo = list.Items.Cast<ListViewItem>().Single(i => i.Text == "lo");
				// Only IPv4 addresses are listed, so the loopback row holds exactly 127.0.0.1.
				Assert.Equal("127.0.0.1", lo.SubItems[2].Text);
				Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.SubItems[2].Text.Contains(Helpers.LocalAddress().ToString()));
			}
		}

		[Fact]
		public void AboutShowsNameAndVersion()
		{
			using(About about = new About())
			{
				AssemblyName name = typeof(GUI).Assembly.GetName();
				// About and GUI share one assembly, so GUI's assembly gives the expected text.
				Assert.Equal(name.Name + " " + name.Version, Helpers.Field<Label>(about, "lblName").Text);
			}
		}
	}
}
