using System;
using System.Collections.Generic;
using System.Linq;

namespace AltaRio.Core.CountryCodes
{
    /// <summary>A country as Search Console filters by it: Code is the ISO 3166-1 alpha-3 code in lower case.</summary>
    public class CountryCode
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }

    public static class CountryCodes
    {
        /// <summary>The ISO 3166-1 countries shipped with the library (Data/countries.txt), by name.</summary>
        public static List<CountryCode> Fetch()
        {
            return ShippedData.Read("countries.txt")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.TrimEnd('\r').Split('\t'))
                .Where(parts => parts.Length == 2)
                .Select(parts => new CountryCode { Code = parts[0], Name = parts[1] })
                .ToList();
        }
    }
}
