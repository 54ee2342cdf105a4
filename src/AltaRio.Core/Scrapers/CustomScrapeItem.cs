namespace AltaRio.Core.Scrapers
{
    /// <summary>The numbers follow the type combo of the custom scraper: Don't Use, CSS, XPath, Regex.</summary>
    public enum CustomScrapeType
    {
        None = 0,
        Css = 1,
        XPath = 2,
        Regex = 3
    }

    /// <summary>
    /// The numbers follow the value combo: Inner Text, Inner HTML, Attribute. A "Don't Use" row
    /// holds one blank entry at index 0, so None shares 0 with InnerText.
    /// </summary>
    public enum CustomScrapeValueType
    {
        None = 0,
        InnerText = 0,
        InnerHtml = 1,
        Attribute = 2
    }

    /// <summary>One row of the custom scraper: how to look up (Lookup) and what to take from the match.</summary>
    public class CustomScrapeItem
    {
        public CustomScrapeType ScrapeType { get; set; }

        public CustomScrapeValueType ScrapeValueType { get; set; }

        /// <summary>The attribute name read when ScrapeValueType is Attribute.</summary>
        public string Attribute { get; set; } = string.Empty;

        /// <summary>The CSS selector, XPath expression or regular expression.</summary>
        public string Lookup { get; set; } = string.Empty;
    }
}
