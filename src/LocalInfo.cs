using System;
using System.Net.NetworkInformation;

namespace Chase.IP
{
	/// <summary>
	/// This machine's own details, which its arp table does not hold.
	/// </summary>
	public class LocalInfo
	{
		string mac = "";

		public LocalInfo()
		{
			foreach(NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if(nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				{
					mac = FormatMac(nic.GetPhysicalAddress());
					break;
				}
			}
		}

		/// <summary>
		/// The physical address of the first adapter that is up and not loopback.
		/// </summary>
		public string MAC
		{
			get
			{
				return mac;
			}
		}

		/// <summary>
		/// Writes a physical address as arp rows show it: aa-bb-cc-dd-ee-ff.
		/// </summary>
		public static string FormatMac(PhysicalAddress Address)
		{
			byte[] bytes = Address.GetAddressBytes();
			string[] parts = new string[bytes.Length];
			for(int i = 0; i < bytes.Length; i++)
			{
				parts[i] = bytes[i].ToString("x2");
			}
			return String.Join("-", parts);
		}
	}
}
