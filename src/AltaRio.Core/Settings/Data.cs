using System.Collections.Generic;
using Newtonsoft.Json;

namespace AltaRio.Core.Settings
{
    /// <summary>
    /// A user agent to crawl as: the HTTP User-Agent header and the name it answers to in
    /// robots.txt. Entries named Custom are left empty for the user to fill in.
    /// </summary>
    public class UserAgent
    {
        public string Name { get; set; }

        public string HttpUserAgent { get; set; }

        public string BotUserAgent { get; set; }
    }

    /// <summary>The fixed data shipped with the library.</summary>
    public class Data
    {
        private static readonly object Lock = new object();
        private static Data _instance;

        public static Data Instance
        {
            get
            {
                lock (Lock)
                {
                    return _instance ?? (_instance = new Data());
                }
            }
        }

        /// <summary>Data/useragents.json, in the order the settings panel lists them.</summary>
        public List<UserAgent> UserAgents { get; }

        private Data()
        {
            UserAgents = JsonConvert.DeserializeObject<List<UserAgent>>(ShippedData.Read("useragents.json"));
        }
    }
}
