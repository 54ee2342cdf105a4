/*
 * Covers the dashboard's URL list and a full profiling run. The first test fills the list from the
 * clipboard and from a CSV file and checks that duplicates are dropped. The second pastes URLs
 * from a local TestSite, starts processing and supplies the workbook path the save panel asks for.
 * It then waits for the completion sound and reads the written workbook back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace AltaRio.Tests
{
    public class DashboardTests
    {
        [Fact]
        public void UrlListTakesPastedAndImportedUrlsWithoutDuplicates()
        {
            var app = App.Open();
            string file = Path.Combine(TestEnvironment.ConfigFolder, "urls.csv");
            // Only the Address column becomes URLs. The second row repeats a URL the paste already
            // added.
            File.WriteAllText(file, "Address,Status\nhttp://c.example/page,200\nhttp://a.example/one,200\n");

            // Three pasted lines give two URLs: the leading spaces are trimmed and the repeated
            // a.example/one is dropped.
            string output = app.Do(
                @"paste http://a.example/one\n  http://b.example/two\nhttp://a.example/one",
                "menu UrlTableView Paste from clipboard",
                "wait [sheet ended]",
                "show URLCountLabel",
                "menu UrlTableView Import from file and append to list",
                file,
                "wait [sheet ended]",
                "show UrlTableView",
                "menu UrlTableView Import from file and append to list",
                "");

            Assert.Contains("[value] URLCountLabel = 2 URLs", output);
            // Imported URLs are appended after the pasted ones, and a duplicate keeps its first
            // position.
            Assert.Equal(new[] { "http://a.example/one", "http://b.example/two", "http://c.example/page" }, app.Urls);
            Assert.DoesNotContain("Import Failed", output);
        }
    
        [Fact]
        public void ProfilingRunGoesFromProcessThroughTheSavePanelToFinishedAndWritesTheWorkbook()
        {
            var app = App.Open();
            string workbook = Path.Combine(TestEnvironment.ConfigFolder, "run.xlsx");
            using (var pages = new TestSite())
            {
                pages.Add("/a", "<html><body><p>Page a</p></body></html>");
                // Only /a is served and /gone is never added, so its row records 404. The path
                // after ProcessButton answers the save panel, and the Purr sound marks the end of
                // the run.
                string output = app.Do(
                    "paste " + pages.Root + "a\\n" + pages.Root + "gone",
                    "menu UrlTableView Paste from clipboard",
                    "wait [sheet ended]",
                    "click ProcessButton",
                    workbook,
                    "wait [sound] Purr",
                    "show ProgressCurrentHeaderLabel",
                    "click ProgressCancelButton",
                    "wait [sheet ended]");

                Assert.Contains("[sheet] ", output);
                Assert.Contains("[value] ProgressCurrentHeaderLabel = Finished", output);
                var rows = Workbook.Read(workbook, "URLs");
                Assert.Equal(new object[] { pages.Root + "a", pages.Root + "gone" }, rows.Select(row => row["URL"]));
                Assert.Equal(new[] { "200", "404" }, rows.Select(row => System.Convert.ToString(row["HTTP Status"])));
            }
        }
    }
}
