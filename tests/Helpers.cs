using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

// The forms share Mono's one X connection, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Chase.IP.Tests
{
	static class Helpers
	{
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>This machine's own address, as the program's packet monitor takes it.</summary>
		public static IPAddress LocalAddress()
		{
			return Dns.GetHostByName(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
		}
	}
}
