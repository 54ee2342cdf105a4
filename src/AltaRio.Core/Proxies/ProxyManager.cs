using System.Collections.Generic;

namespace AltaRio.Core.Proxies
{
    /// <summary>
    /// The user's proxies (host:port or host:port:user:password, one a line). Made with true,
    /// Fetch reads the stored list (at each call, so proxies saved since are seen, as the
    /// dashboard's proxy prompts expect); made with false it starts empty, to Save a new list.
    /// </summary>
    public class ProxyManager
    {
        private const string FileName = "proxies.txt";

        private readonly bool _load;
        private string[] _proxies;

        public ProxyManager(bool load)
        {
            _load = load;
            _proxies = load ? StoredList.Read(FileName) : new string[0];
        }

        public string[] Fetch()
        {
            return _load ? StoredList.Read(FileName) : _proxies;
        }

        public void Save(IEnumerable<string> proxies)
        {
            StoredList.Write(FileName, proxies);
            _proxies = StoredList.Read(FileName);
        }
    }
}
