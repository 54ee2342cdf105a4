using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace AltaRio.Core.Collector
{
    /// <summary>The domain's IP address (IPv4 where it has one).</summary>
    internal class IpAddressCheck : Check
    {
        public const string Address = "IP Address";

        public override string Name => "IP address";

        public override bool Enabled(DataCollectorSettings settings) => settings.IpAddress;

        public override string[] DomainColumns => new[] { Address };

        public override void CheckDomain(DomainContext context)
        {
            var addresses = Dns.GetHostAddresses(context.Domain.Name);
            var address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.First();
            context.Domain.Values[Address] = address.ToString();
        }
    }
}
