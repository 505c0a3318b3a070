/*
 * Feeds Packet hand-built datagrams, and checks a live PacketMonitor against TCP traffic to this
 * machine's own address. The live test needs root, and it subscribes only after Start has
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Chase.IP.Tests
{
	public class PacketTests
	{
		static byte[] Datagram(byte protocol, byte[] payload)
		{
			// A bare 20-byte header: 0x45 is version 4 with five header words, and bytes 2 and 3
			// hold the big-endian total length. 64 is the time to live, and the addresses lie in
			// ranges set aside for documentation.
			byte[] d = new byte[20 + payload.Length];
			d[0] = 0x45;
			d[2] = (byte)(d.Length >> 8);
			d[3] = (byte)d.Length;
			d[8] = 64;
			d[9] = protocol;
			new byte[] { 203, 0, 113, 7 }.CopyTo(d, 12);
			new byte[] { 198, 51, 100, 9 }.CopyTo(d, 16);
			payload.CopyTo(d, 20);
			return d;
		}

		[Fact]
		public void TcpDatagramGivesAddressesPortsAndHexText()
		{
			Packet p = new Packet(Datagram(6, new byte[] { 0x1F, 0x90, 0x00, 0x50, 0xAB, 0xCD }));

			Assert.Equal("203.0.113.7", p.SourceAddress.ToString());
			Assert.Equal("198.51.100.9", p.DestinationAddress.ToString());
			Assert.Equal(8080, p.SourcePort);
			Assert.Equal(80, p.DestinationPort);
			Assert.Equal(ProtocolType.Tcp, p.Protocol);
			// 20 header bytes plus six payload bytes give 26; the dump starts after the header, so
			// the port bytes appear in it.
			Assert.Equal(26, p.TotalLength);
			Assert.Contains("1F 90 00 50 AB CD", p.ToString());
		}

		[Fact]
		public void OtherProtocolsHaveNoPorts()
		{
			// Protocol 1 is ICMP; read as ports, its first four bytes would give 2048 and 4660.
			Packet p = new Packet(Datagram(1, new byte[] { 8, 0, 0x12, 0x34 }));

			Assert.Equal(ProtocolType.Icmp, p.Protocol);
			Assert.Equal(0, p.SourcePort);
			Assert.Equal(0, p.DestinationPort);
		}

		/// <summary>Needs root, as capture does.</summary>
		[Fact]
		public void MonitorListsTcpSentToThisMachineUntilStopped()
		{
			IPAddress ip = Helpers.LocalAddress();
			TcpListener listener = new TcpListener(ip, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			List<Packet> seen = new List<Packet>();
			PacketMonitor pm = new PacketMonitor();
			PacketMonitor again = new PacketMonitor();
			try
			{
				Assert.True(Start(pm, ip, port, listener));
				pm.PacketReceived += p => { lock(seen) seen.Add(p); };

				Connect(ip, port, listener);
				Thread.Sleep(500);
				lock(seen) Assert.Contains(seen, p => p.DestinationPort == port && p.Protocol == ProtocolType.Tcp && p.DestinationAddress.Equals(ip));

				pm.Stop();
				Thread.Sleep(200);
				int count;
				lock(seen) count = seen.Count;
				// Capture starts again at once, as the toolbar button does it: the stopped monitor lists none of it.
				Assert.True(Start(again, ip, port, listener));
				Connect(ip, port, listener);
				Thread.Sleep(500);
				lock(seen) Assert.Equal(count, seen.Count);
			}
			finally
			{
				pm.Stop();
				again.Stop();
				listener.Stop();
			}
		}

		/// <summary>Start returns once the first datagram has arrived, so traffic runs until it does.</summary>
		static bool Start(PacketMonitor pm, IPAddress ip, int port, TcpListener listener)
		{
			Task<bool> started = Task.Run(() => pm.Start(ip));
			Stopwatch sw = Stopwatch.StartNew();
			// Connections go on until Start returns or ten seconds pass; after that, Result blocks
			// until Start returns.
			while(!started.IsCompleted && sw.Elapsed < TimeSpan.FromSeconds(10))
			{
				Connect(ip, port, listener);
			}
			return started.Result;
		}

		static void Connect(IPAddress ip, int port, TcpListener listener)
		{
			using(TcpClient client = new TcpClient())
			{
				client.Connect(ip, port);
				// Each connection is accepted, so the listener's backlog does not fill across the
				// many calls Start makes.
				using(TcpClient accepted = listener.AcceptTcpClient())
				{
					client.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
				}
			}
		}
	}
}
