using System.Collections.Generic;

namespace AltaRio.Core
{
    /// <summary>A domain of a profiling run: its profiled URLs and its domain-level columns.</summary>
    public class Domain
    {
        public Domain(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>UrlResult.Done, or UrlResult.Skipped when Skip abandoned its domain-level work.</summary>
        public string Profiled { get; set; }

        public List<UrlResult> Urls { get; } = new List<UrlResult>();

        /// <summary>Domain sheet cells by column name, filled by the domain-level checks.</summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }

    /// <summary>One input URL of a run: what became of it and its URL sheet cells by column name.</summary>
    public class UrlResult
    {
        public const string Done = "Yes";
        public const string Skipped = "Skipped";
        public const string OverLicenceLimit = "No - licence URL limit";
        public const string OverDomainLimit = "No - maximum URLs per domain";
        public const string InvalidUrl = "No - invalid URL";

        public UrlResult(string url, string domain)
        {
            Url = url;
            Domain = domain;
        }

        public string Url { get; }

        public string Domain { get; }

        public string Profiled { get; set; }

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }
}
