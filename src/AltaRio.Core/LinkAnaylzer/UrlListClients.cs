namespace AltaRio.Core.LinkAnaylzer
{
    /// <summary>The whitelisted URLs and domains of the link analysis, one a line.</summary>
    public static class UrlWhitelistClient
    {
        private const string FileName = "url-whitelist.txt";

        public static string[] Fetch()
        {
            return StoredList.Read(FileName);
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }

    /// <summary>The blacklisted URLs and domains of the link analysis, one a line.</summary>
    public static class UrlBlacklistClient
    {
        private const string FileName = "url-blacklist.txt";

        public static string[] Fetch()
        {
            return StoredList.Read(FileName);
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }
}
