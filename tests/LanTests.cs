using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Xunit;

namespace Chase.IP.Tests
{
	public class LanTests : IDisposable
	{
		string hood = Path.GetTempFileName();
		string path = Environment.GetEnvironmentVariable("PATH");

		public LanTests()
		{
			// Lan runs "arp -a": the stand-in under stubs/ comes first, as the start command has it.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("NETWORK_NEIGHBORHOOD", null);
			Environment.SetEnvironmentVariable("PATH", path);
			File.Delete(hood);
		}

		[Fact]
		public void ListsTheNeighbourhoodWithAddressesAndMacs()
		{
			// A neighbour from the real arp table, named by its address, which resolves to itself.
			string[] neighbour = File.ReadAllLines("/proc/net/arp").Skip(1)
				.Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				.FirstOrDefault(f => f[2] == "0x2");
			File.WriteAllLines(hood, new[] {
				"HOME\t" + Dns.GetHostName(),
				"HOME\tPrinter (localhost)",
				"OFFICE\tghost-pc.invalid",
				neighbour == null ? "" : "OFFICE\t" + neighbour[0] });
			Environment.SetEnvironmentVariable("NETWORK_NEIGHBORHOOD", hood);

			Lan.Computer[] comps = new Lan().Computers;

			Lan.Computer self = comps.Single(c => c.Name == Dns.GetHostName());
			Assert.Equal("HOME", self.WorkGroup);
			Assert.Equal(Dns.GetHostByName(Dns.GetHostName()).AddressList[0], self.IPAddress);
			NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(self.IPAddress)));
			if(nic != null && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
			{
				// PhysicalAddress.ToString gives upper-case hex with no separators, so the dashes
				// are dropped and the case raised before comparing.
				Assert.Equal(nic.GetPhysicalAddress().ToString(), self.MAC.Replace("-", "").ToUpper());
			}

			Lan.Computer printer = comps.Single(c => c.Alias == "Printer");
			Assert.Equal("localhost", printer.Name);
			Assert.Equal(IPAddress.Loopback, printer.IPAddress);
			Assert.Equal("", printer.MAC);

			Lan.Computer ghost = comps.Single(c => c.Name == "ghost-pc.invalid");
			Assert.Equal("OFFICE", ghost.WorkGroup);
			// A name under the reserved .invalid domain never resolves, so its address stays
			// IPAddress.Any.
			Assert.Equal(IPAddress.Any, ghost.IPAddress);

			if(neighbour != null)
			{
				Assert.Equal(neighbour[3].Replace(":", "-"), comps.Single(c => c.Name == neighbour[0]).MAC);
			}
		}

		[Fact]
		public void NoNeighbourhoodGivesNoComputers()
		{
			Assert.Empty(new Lan().Computers);
		}
	}
}
