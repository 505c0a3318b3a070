using System;
using System.IO;
using System.Net;

namespace Chase.IP
{
	/// <summary>
	/// Looks up the country of an IPv4 address in dbip.csv, which ships beside the program:
	/// one range a row, as first address, last address, country code, country name.
	/// </summary>
	public class DBIP
	{
		public class Country
		{
			string name = "";
			string code = "";

			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
				}
			}
			public string Code
			{
				get
				{
					return code;
				}
				set
				{
					code = value;
				}
			}
		}

		/// <summary>
		/// Returns the country of the row whose range holds the address, or a Country with an
		/// empty name and code when no row does.
		/// </summary>
		public static Country GetCountry(IPAddress IP)
		{
			Country country = new Country();
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbip.csv");
			uint address = ToNumber(IP);
			foreach(string line in File.ReadAllLines(file))
			{
				string[] fields = line.Split(',');
				if(fields.Length < 4) continue;
				if(ToNumber(IPAddress.Parse(fields[0])) <= address && address <= ToNumber(IPAddress.Parse(fields[1])))
				{
					country.Code = fields[2];
					country.Name = fields[3];
					break;
				}
			}
			return country;
		}

		private static uint ToNumber(IPAddress IP)
		{
			byte[] b = IP.GetAddressBytes();
			return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
		}
	}
}
