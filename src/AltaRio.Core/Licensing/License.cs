/*
 * Holds one licence state, as LicensingHelper builds it from the server's answer or from its own
 * fallback.
 */
using System;

namespace AltaRio.Core.Licensing
{
    public enum LicenseType
    {
        None,
        Trial,
        Standard,
        Professional,
        Agency,
    }

    /// <summary>The licence as the licence server last described it.</summary>
    public class License
    {
        public LicensingResponse LicensingResponse { get; set; }
        public string SerialNumber { get; set; } = string.Empty;
        public bool IsTrial { get; set; }
        public bool IsValid { get; set; }
        public LicenseType LicenseType { get; set; }
        /// <summary>
        /// Set to DateTime.MaxValue when a valid answer gives no expiry; otherwise left at its
        /// default.
        /// </summary>
        public DateTime Expires { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
