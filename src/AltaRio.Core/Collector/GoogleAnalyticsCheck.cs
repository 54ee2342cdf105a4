using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using AltaRio.Core.Google;

namespace AltaRio.Core.Collector
{
    /// <summary>Google Analytics totals of the URL's page path for the chosen profile, dates and segment.</summary>
    internal class GoogleAnalyticsCheck : Check
    {
        public const string Sessions = "GA Sessions";
        public const string Users = "GA Users";
        public const string Pageviews = "GA Pageviews";
        public const string BounceRate = "GA Bounce Rate";
        private static readonly ConditionalWeakTable<DataCollectorSettings, GoogleAnalyticsClient> Clients =
            new ConditionalWeakTable<DataCollectorSettings, GoogleAnalyticsClient>();

        public override string Name => "Google Analytics";

        public override bool Enabled(DataCollectorSettings settings) => settings.CheckGoogleAnalytics;

        public override string[] UrlColumns => new[] { Sessions, Users, Pageviews, BounceRate };

        public override void CheckUrl(UrlContext context)
        {
            var settings = context.Settings;
            var client = Clients.GetValue(settings, key => new GoogleAnalyticsClient());
            var totals = client.Totals(settings.GoogleAnalyticsProfileId, settings.GoogleAnalyticsFromDate, settings.GoogleAnalyticsToDate,
                "ga:sessions,ga:users,ga:pageviews,ga:bounceRate", "ga:pagePath==" + new Uri(context.Row.Url).PathAndQuery, Segment(settings.GoogleAnalyticsSegment));
            context.Row.Values[Sessions] = int.Parse((string)totals["ga:sessions"], CultureInfo.InvariantCulture);
            context.Row.Values[Users] = int.Parse((string)totals["ga:users"], CultureInfo.InvariantCulture);
            context.Row.Values[Pageviews] = int.Parse((string)totals["ga:pageviews"], CultureInfo.InvariantCulture);
            context.Row.Values[BounceRate] = Math.Round(double.Parse((string)totals["ga:bounceRate"], CultureInfo.InvariantCulture), 2);
        }

        /// <summary>The segment parameter: a built-in segment id or a dynamic segment; null for all visits.</summary>
        internal static string Segment(GaSegments segment)
        {
            switch (segment)
            {
                case GaSegments.Paid: return "gaid::-4";
                case GaSegments.Organic: return "gaid::-5";
                case GaSegments.Direct: return "gaid::-7";
                case GaSegments.Referral: return "gaid::-8";
                case GaSegments.Mobile: return "gaid::-14";
                case GaSegments.Tablet: return "gaid::-13";
                case GaSegments.Desktop: return "sessions::condition::ga:deviceCategory==desktop";
                case GaSegments.Male: return "sessions::condition::ga:userGender==male";
                case GaSegments.Female: return "sessions::condition::ga:userGender==female";
                case GaSegments.AllNames: return "gaid::-1";
                case GaSegments.OrganicPaidConvertingHeavy: return "sessions::condition::ga:medium=~^(organic|cpc)$;ga:goalCompletionsAll>0";
                case GaSegments.MobileOrganic: return "sessions::condition::ga:deviceCategory==mobile;ga:medium==organic";
                case GaSegments.Goal4ConversionAvg: return "sessions::condition::ga:goal4Completions>0";
                default: return null;
            }
        }
    }
}
