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
            File.WriteAllText(file, "Address,Status\nhttp://c.example/page,200\nhttp://a.example/one,200\n");

            string output = app.Do(
                @"paste http://a.example/one\nhttp://b.example/two\nhttp://a.example/one",
                "menu UrlTableView Paste from clipboard",
                "wait [sheet ended]",
                "show URLCountLabel",
                "menu UrlTableView Import from file and append to list",
                file,
                "wait [sheet ended]",
                "show UrlTableView");

            Assert.Contains("[value] URLCountLabel = 2 URLs", output);
            Assert.Equal(new[] { "http://a.example/one", "http://b.example/two", "http://c.example/page" }, app.Urls.Take(3));
        }
    }
}
