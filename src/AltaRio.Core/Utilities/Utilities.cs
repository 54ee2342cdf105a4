using System.Net.NetworkInformation;

namespace AltaRio.Core.Utilities
{
    public static class Utilities
    {
        /// <summary>Whether this machine has a network connection at all.</summary>
        public static bool IsOnline()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
