/*
 * Answers two questions for each URL: whether its site's root robots.txt comes back with a 2xx
 * status, and whether its rules let the fetcher's user agent reach the URL's path and query. Each
 * robots.txt is fetched once per fetcher and shared by every URL of that site. IsAllowed parses
 * the file into user-agent groups and picks the rule that applies. Matches turns each rule path
 * into an anchored pattern.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace AltaRio.Core.Collector
{
    /// <summary>Whether the URL's site has a robots.txt and whether it lets the run's user agent fetch the URL.</summary>
    internal class RobotsCheck : Check
    {
        public const string Exists = "Robots.txt";
        public const string Allowed = "Robots.txt Allows URL";

        /// <summary>Each run's robots.txt files (by its fetcher), fetched once a site.</summary>
        private static readonly ConditionalWeakTable<PageFetcher, ConcurrentDictionary<string, Lazy<FetchedPage>>> Fetched =
            new ConditionalWeakTable<PageFetcher, ConcurrentDictionary<string, Lazy<FetchedPage>>>();

        public override string Name => "Robots.txt";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckRobotsFile;

        public override string[] UrlColumns => new[] { Exists, Allowed };

        public override void CheckUrl(UrlContext context)
        {
            var url = new Uri(context.Row.Url);
            var address = new Uri(url, "/robots.txt").AbsoluteUri;
            // The cache is attached to the fetcher, so it lasts as long as that fetcher and goes
            // away with it.
            var files = Fetched.GetOrCreateValue(context.Fetcher);
            // The Lazy makes concurrent URLs of one site wait on a single fetch instead of each
            // fetching the file.
            var file = files.GetOrAdd(address, key => new Lazy<FetchedPage>(() => context.Fetcher.Fetch(key, context.Settings.ProxiesUrlScraping, context.Token)));
            FetchedPage robots;
            try
            {
                robots = file.Value;
            }
            catch (Exception)
            {
                // A failed fetch would stay cached inside the Lazy. Removing it lets the next URL
                // of the site try again before the exception is passed on.
                files.TryRemove(address, out _);
                throw;
            }
            // Any final status outside 200 to 299 counts as no file, and with no file the URL is
            // reported as allowed.
            bool found = robots.FinalStatusCode >= 200 && robots.FinalStatusCode < 300;
            context.Row.Values[Exists] = found ? "Yes" : "No";
            context.Row.Values[Allowed] = !found || IsAllowed(robots.Body, context.Fetcher.UserAgent ?? string.Empty, url.PathAndQuery) ? "Yes" : "No";
        }

        /// <summary>
        /// The rules of the groups naming the user agent (the longest name found in it), else of "*";
        /// the longest matching rule wins, Allow on a tie.
        /// </summary>
        internal static bool IsAllowed(string robots, string userAgent, string path)
        {
            // Each group pairs the agent names of consecutive User-agent lines with the rules that
            // follow them. A User-agent line that comes after rules starts a new group.
            var groups = new List<KeyValuePair<List<string>, List<KeyValuePair<bool, string>>>>();
            List<string> agents = null;
            List<KeyValuePair<bool, string>> rules = null;
            foreach (var raw in robots.Split('\n'))
            {
                // Text after '#' is a comment and lines without a colon are skipped. Trim below
                // also drops any '\r' left by Windows line ends.
                var line = raw.Split('#')[0];
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                var key = line.Substring(0, colon).Trim().ToLowerInvariant();
                var value = line.Substring(colon + 1).Trim();
                if (key == "user-agent")
                {
                    if (rules == null || rules.Count > 0)
                    {
                        agents = new List<string>();
                        rules = new List<KeyValuePair<bool, string>>();
                        groups.Add(new KeyValuePair<List<string>, List<KeyValuePair<bool, string>>>(agents, rules));
                    }
                    agents.Add(value.ToLowerInvariant());
                }
                else if ((key == "allow" || key == "disallow") && rules != null && value.Length > 0)
                {
                    // Rules before any User-agent line and Allow or Disallow lines with empty
                    // values are ignored. The value keeps its case and is matched against the path
                    // as it is.
                    rules.Add(new KeyValuePair<bool, string>(key == "allow", value));
                }
            }

            var agent = userAgent.ToLowerInvariant();
            // A group counts as named when one of its agent names, other than "*", is a substring
            // of the lowercased user agent. For example, "examplebot" matches "Mozilla/5.0
            // (compatible; ExampleBot/1.0)".
            var named = groups.SelectMany(g => g.Key.Where(a => a != "*" && agent.Contains(a)).Select(a => new { Name = a, Group = g })).ToList();
            // Only the groups with the longest matching name are used, merged together. When no
            // name matches, every "*" group is used instead.
            var chosen = named.Count > 0
                ? named.Where(n => n.Name.Length == named.Max(m => m.Name.Length)).Select(n => n.Group)
                : groups.Where(g => g.Key.Contains("*"));
            // The longest matching rule wins, and Allow beats Disallow at equal length. With
            // Disallow /a and Allow /a/b, the path /a/b/c is allowed. When no rule matches, the
            // URL is allowed.
            var best = chosen.SelectMany(g => g.Value)
                .Where(rule => Matches(rule.Value, path))
                .OrderByDescending(rule => rule.Value.Length)
                .ThenByDescending(rule => rule.Key)
                .Select(rule => (bool?)rule.Key)
                .FirstOrDefault();
            return best ?? true;
        }

        private static bool Matches(string rule, string path)
        {
            var pattern = "^" + Regex.Escape(rule).Replace("\\*", ".*").Replace("\\$", "$");
            return Regex.IsMatch(path, pattern);
        }
    }
}
