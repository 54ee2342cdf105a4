namespace AltaRio.Core.LinkAnaylzer
{
    /// <summary>The branded anchor terms of the link analysis, one a line.</summary>
    public static class BrandedTermClient
    {
        private const string FileName = "branded-terms.txt";

        public static string[] Load()
        {
            return StoredList.Read(FileName);
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }

    /// <summary>The money (commercial) anchor terms of the link analysis, one a line.</summary>
    public static class MoneyTermsClient
    {
        private const string FileName = "money-terms.txt";

        public static string[] Load()
        {
            return StoredList.Read(FileName);
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }

    /// <summary>The generic anchor terms of the link analysis, one a line.</summary>
    public static class GenericTermClient
    {
        private const string FileName = "generic-terms.txt";

        public static string[] Load()
        {
            return StoredList.Read(FileName);
        }

        public static void Save(string text)
        {
            StoredList.WriteText(FileName, text);
        }
    }
}
