namespace AltaRio.Core.LinkAnaylzer
{
    /// <summary>The disavowed links and domains (a disavow file's lines) the link analysis marks.</summary>
    public static class DisavowClient
    {
        private const string FileName = "disavow.txt";

        public static string[] Fetch()
        {
            return StoredList.Read(FileName);
        }

        /// <summary>The stored lines as the disavow panel shows them.</summary>
        public static string FetchText()
        {
            return string.Join("\n", Fetch());
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }
}
