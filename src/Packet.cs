/*
 * Parses the fixed IPv4 header fields of one captured datagram in the constructor. It keeps the
 * whole byte array for ToString, which prints those fields and a hex dump of all bytes after the
 * IP header.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Chase.IP
{
	/// <summary>
	/// One IPv4 datagram as the PacketMonitor receives it, IP header included.
	/// </summary>
	public class Packet
	{
		byte[] raw;
		int headerLength;
		IPAddress sourceAddress;
		IPAddress destinationAddress;
		ProtocolType protocol;
		int totalLength;
		int sourcePort;
		int destinationPort;
		/// <summary>
		/// Set when the Packet is made, before the constructor body runs, so it records the time of
		/// parsing.
		/// </summary>
		DateTime time = DateTime.Now;

		public Packet(byte[] Raw)
		{
			raw				= Raw;
			// The low nibble of byte 0 counts 32-bit words: 0x45 gives 5 * 4 = 20 bytes. The array
			// must hold at least 20 bytes, or the reads below throw.
			headerLength	= (raw[0] & 0x0F) * 4;
			// Big-endian: bytes 0x00 0x1A give 26.
			totalLength		= raw[2] * 256 + raw[3];
			protocol		= (ProtocolType)raw[9];
			sourceAddress		= new IPAddress(BitConverter.ToUInt32(raw, 12));
			destinationAddress	= new IPAddress(BitConverter.ToUInt32(raw, 16));

			// TCP and UDP both start with the source port and then the destination port.
			if((protocol == ProtocolType.Tcp || protocol == ProtocolType.Udp) && raw.Length >= headerLength + 4)
			{
				// Read right after the IP header, high byte first: 0x1F 0x90 is 31 * 256 + 144 =
				// 8080. Other protocols, or fewer than four bytes there, leave both ports 0.
				sourcePort		= raw[headerLength] * 256 + raw[headerLength + 1];
				destinationPort	= raw[headerLength + 2] * 256 + raw[headerLength + 3];
			}
		}

		public IPAddress SourceAddress
		{
			get
			{
				return sourceAddress;
			}
		}
		public IPAddress DestinationAddress
		{
			get
			{
				return destinationAddress;
			}
		}
		public int SourcePort
		{
			get
			{
				return sourcePort;
			}
		}
		public int DestinationPort
		{
			get
			{
				return destinationPort;
			}
		}
		public ProtocolType Protocol
		{
			get
			{
				return protocol;
			}
		}
		public int TotalLength
		{
			get
			{
				return totalLength;
			}
		}
		public DateTime Time
		{
			get
			{
				return time;
			}
		}

		/// <summary>
		/// The header fields, then the bytes that follow the IP header in hex, 16 a line.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Source: " + sourceAddress + ":" + sourcePort + Environment.NewLine);
			sb.Append("Destination: " + destinationAddress + ":" + destinationPort + Environment.NewLine);
			sb.Append("Protocol: " + protocol + Environment.NewLine);
			sb.Append("Total Length: " + totalLength + Environment.NewLine);
			sb.Append("Header Length: " + headerLength + Environment.NewLine);
			sb.Append("Time To Live: " + raw[8] + Environment.NewLine);
			sb.Append("Time: " + time + Environment.NewLine);
			sb.Append("Data:");
			// Starts at the end of the IP header, so a TCP or UDP header shows up in the data. A
			// line break comes before every 16th byte, the first one included.
			for(int i = headerLength; i < raw.Length; i++)
			{
				if((i - headerLength) % 16 == 0)
				{
					sb.Append(Environment.NewLine);
				}
				sb.Append(raw[i].ToString("X2") + " ");
			}
			return sb.ToString();
		}
	}
}
