using System.Collections.Generic;

namespace AltaRio.Core.Scrapers
{
    /// <summary>The excluded phrases of the duplicate content check, one a line.</summary>
    public class DuplicateContentChecker
    {
        private const string ExcludedPhrasesFile = "excluded-phrases.txt";

        /// <summary>The excluded phrases as the duplicate content panel shows them, one a line.</summary>
        public static string Fetch()
        {
            return string.Join("\n", StoredList.Read(ExcludedPhrasesFile));
        }

        public static void Save(IEnumerable<string> phrases)
        {
            StoredList.Write(ExcludedPhrasesFile, phrases);
        }
    }
}
