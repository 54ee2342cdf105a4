/*
 * Counts the words and sentences in a page's main text and derives the Flesch Reading Ease and
 * Flesch-Kincaid Grade Level from them. The text comes from the nodes at the content XPath, joined
 * with spaces, or from the body when no XPath is set. Both formulas use Syllables as their
 * per-word syllable estimate.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace AltaRio.Core.Collector
{
    /// <summary>Word and sentence counts and Flesch scores of the text at ContentXPath, else of the body.</summary>
    internal class ReadabilityCheck : Check
    {
        public const string Words = "Word Count";
        public const string Sentences = "Sentence Count";
        public const string ReadingEase = "Flesch Reading Ease";
        public const string GradeLevel = "Flesch-Kincaid Grade Level";

        /// <summary>
        /// A word is a run of letters or digits, optionally joined by apostrophes or hyphens, so
        /// "don't" and "well-known" each count once.
        /// </summary>
        private static readonly Regex Word = new Regex(@"[\p{L}\p{N}]+(?:['’-][\p{L}\p{N}]+)*");
        /// <summary>
        /// A sentence ends at a run of '.', '!' or '?' followed by whitespace or the end of the
        /// text, so the dot in "3.5" does not end a sentence.
        /// </summary>
        private static readonly Regex SentenceEnd = new Regex(@"[.!?]+(?=\s|$)");
        private static readonly Regex VowelGroup = new Regex("[aeiouy]+");

        public override string Name => "Readability";

        public override bool Enabled(DataCollectorSettings settings) => settings.UrlTextAnalysis;

        public override string[] UrlColumns => new[] { Words, Sentences, ReadingEase, GradeLevel };

        public override void CheckUrl(UrlContext context)
        {
            var document = HtmlPage.Parse(context.Page(context.Settings.ProxiesUrlScraping).Body);
            var xpath = context.Settings.ContentXPath?.Trim();
            var nodes = string.IsNullOrEmpty(xpath)
                ? new[] { document.DocumentNode.SelectSingleNode("//body") ?? document.DocumentNode }
                : document.DocumentNode.SelectNodes(xpath)?.ToArray();
            // SelectNodes gives null when nothing matches. That case is reported as an error
            // instead of scoring empty text.
            if (nodes == null)
            {
                throw new InvalidOperationException("Nothing found at the content XPath " + xpath);
            }
            var text = string.Join(" ", nodes.Select(HtmlPage.Text));

            var words = Word.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
            // Only pieces that contain a word count, so trailing punctuation or "!!!" adds no
            // sentence. Every word character lies in some piece, so whenever a word exists the
            // divisor below is at least 1.
            int sentences = SentenceEnd.Split(text).Count(part => Word.IsMatch(part));
            context.Row.Values[Words] = words.Count;
            context.Row.Values[Sentences] = sentences;
            // With no words, both scores are left blank rather than dividing by zero.
            if (words.Count == 0)
            {
                context.Row.Values[ReadingEase] = string.Empty;
                context.Row.Values[GradeLevel] = string.Empty;
                return;
            }
            // For example, 10 words, 2 sentences and 15 syllables give 5 words per sentence and
            // 1.5 syllables per word. Ease is then 206.835 − 5.075 − 126.9 = 74.9, and grade is
            // 1.95 + 17.7 − 15.59 = 4.1.
            double wordsPerSentence = (double)words.Count / sentences;
            double syllablesPerWord = (double)words.Sum(Syllables) / words.Count;
            context.Row.Values[ReadingEase] = Math.Round(206.835 - 1.015 * wordsPerSentence - 84.6 * syllablesPerWord, 1);
            context.Row.Values[GradeLevel] = Math.Round(0.39 * wordsPerSentence + 11.8 * syllablesPerWord - 15.59, 1);
        }

        /// <summary>Vowel groups, less a silent final e, at least one.</summary>
        internal static int Syllables(string word)
        {
            word = word.ToLowerInvariant();
            int count = VowelGroup.Matches(word).Count;
            // "make" has two vowel groups and loses the final e, giving 1. "apple" keeps 2 because
            // it ends in "le". "the" stays at 1, since the count must be above 1 before anything
            // is taken off.
            if (count > 1 && word.EndsWith("e") && !word.EndsWith("le"))
            {
                count--;
            }
            // Words with no vowel, such as numbers, still count as one syllable.
            return Math.Max(1, count);
        }
    }
}
