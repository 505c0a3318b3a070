/*
 * Checks DBIP.GetCountry against the dbip.csv placed beside the test binaries, so these rows must
 * be in that file.
 */
using System.Net;
using Xunit;

namespace Chase.IP.Tests
{
	public class DBIPTests
	{
		[Fact]
		public void FindsTheRowThatHoldsTheAddress()
		{
			DBIP.Country c = DBIP.GetCountry(IPAddress.Parse("8.8.8.8"));
			Assert.Equal("United States", c.Name);
			Assert.Equal("US", c.Code);
			// Both ends of a range belong to it.
			Assert.Equal("JP", DBIP.GetCountry(IPAddress.Parse("1.0.16.0")).Code);
			// Both ends match because GetCountry compares with <= at each end of the row.
			Assert.Equal("JP", DBIP.GetCountry(IPAddress.Parse("1.0.31.255")).Code);
			// Special-purpose ranges are rows of their own.
			Assert.Equal("Local", DBIP.GetCountry(IPAddress.Parse("172.31.255.255")).Name);
			Assert.Equal("Local", DBIP.GetCountry(IPAddress.Parse("192.0.2.2")).Name);
		}

		[Fact]
		public void AnAddressInNoRowGivesTheEmptyCountry()
		{
			// One address past the last one of the JP row above.
			DBIP.Country c = DBIP.GetCountry(IPAddress.Parse("1.0.32.0"));
			Assert.Equal("", c.Name);
			Assert.Equal("", c.Code);
		}
	}
}
