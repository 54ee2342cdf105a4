using System.Collections.Generic;

namespace AltaRio.Core.Proxies
{
    /// <summary>
    /// The user's proxies (host:port or host:port:user:password, one a line). Made with true it
    /// loads the stored list for Fetch; made with false it starts empty, to Save a new list.
    /// </summary>
    public partial class ProxyManager
    {
        private const string FileName = "proxies.txt";

        private string[] _proxies;

        public ProxyManager(bool load)
        {
            _proxies = load ? StoredList.Read(FileName) : new string[0];
        }

        public string[] Fetch()
        {
            return _proxies;
        }

        public void Save(IEnumerable<string> proxies)
        {
            StoredList.Write(FileName, proxies);
            _proxies = StoredList.Read(FileName);
        }
    }
}
