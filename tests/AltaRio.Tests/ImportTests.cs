/*
 * Checks the two ways URL lists are imported. UrlFileExtracter reads local CSV, TSV and text files
 * written into the config folder. XmlSitemapImporter fetches sitemaps from a TestSite: results
 * arrive through its Finished event, and failures are both thrown and passed to its Message event.
 * Xml and Gzip build the sitemap bodies the site serves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using AltaRio.Core.IO;
using Xunit;

namespace AltaRio.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// The cases are a header row with quoted fields holding a comma, a line break and doubled
        /// quotes; a headerless file with CRLF endings and a query string; a tab-separated file
        /// whose URL holds a comma; and a plain list whose blank line yields nothing.
        /// </summary>
        [Theory]
        [InlineData("header.csv", "Title,URL\n\"Home, sweet\nhome\",http://a.example/1\n\"Say \"\"hi\"\"\",http://a.example/2\n", "http://a.example/1 http://a.example/2")]
        [InlineData("plain.csv", "Page one,http://b.example/x?a=1\r\nPage two,http://b.example/y\r\n", "http://b.example/x?a=1 http://b.example/y")]
        [InlineData("list.tsv", "Name\tAddress\nx\thttp://c.example/a,b\ny\thttp://c.example/c\n", "http://c.example/a,b http://c.example/c")]
        [InlineData("list.txt", "http://d.example/\n\nhttps://d.example/about\n", "http://d.example/ https://d.example/about")]
        public void FilesGiveTheirUrls(string name, string content, string expected)
        {
            TestEnvironment.Start();
            string path = Path.Combine(TestEnvironment.ConfigFolder, name);
            File.WriteAllText(path, content);

            var urls = UrlFileExtracter.Extract(new List<string> { path }, new List<string>());

            Assert.Equal(expected.Split(' '), urls);
        }

        [Fact]
        public void SitemapIndexGivesTheUrlsOfAllItsSitemaps()
        {
            TestEnvironment.Start();
            using (var site = new TestSite())
            {
                // The index names one plain and one gzipped child sitemap, and the expected list
                // keeps the index order and then each child's entry order.
                site.Files["/sitemap_index.xml"] = Xml("sitemapindex", "sitemap", site.Root + "pages.xml", site.Root + "posts.xml.gz");
                site.Files["/pages.xml"] = Xml("urlset", "url", site.Root, site.Root + "about");
                site.Files["/posts.xml.gz"] = Gzip(Xml("urlset", "url", site.Root + "posts/1"));
                var importer = new XmlSitemapImporter();
                List<string> found = null;
                importer.Finished += urls => found = urls;

                importer.ExtractUrls(site.Root + "sitemap_index.xml");

                Assert.Equal(new[] { site.Root, site.Root + "about", site.Root + "posts/1" }, found);
            }
        }

        [Theory]
        [InlineData("missing.xml", "(404) Not Found")]
        [InlineData("page.html", "No XML sitemap was found")]
        public void AddressWithoutSitemapEndsInTheError(string file, string error)
        {
            TestEnvironment.Start();
            using (var site = new TestSite())
            {
                site.Files["/page.html"] = Encoding.UTF8.GetBytes("<html><body><p>Hello<br></body></html>");
                var importer = new XmlSitemapImporter();
                string message = null;
                importer.Message += text => message = text;
                // Finished must not be raised when the address gives no sitemap.
                importer.Finished += urls => Assert.Fail("finished");

                // missing.xml is not in Files, so the site answers 404; page.html is served, but
                // it is HTML rather than a sitemap.
                var ex = Assert.ThrowsAny<Exception>(() => importer.ExtractUrls(site.Root + file));

                Assert.Contains(error, ex.Message);
                Assert.Contains(site.Root + file, ex.Message);
                // The thrown message and the text raised through Message must be the same string.
                Assert.Equal(ex.Message, message);
            }
        }

        static byte[] Xml(string root, string entry, params string[] locations)
        {
            // Builds a document of the form root, entry, loc; for example, Xml("urlset", "url", a)
            // gives one url entry whose loc is a.
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><" + root + " xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">");
            foreach (string location in locations)
            {
                xml.Append("<" + entry + "><loc>" + location + "</loc></" + entry + ">");
            }
            return Encoding.UTF8.GetBytes(xml + "</" + root + ">");
        }

        static byte[] Gzip(byte[] data)
        {
            var output = new MemoryStream();
            // The GZipStream must be disposed before ToArray so the compressed trailer reaches
            // output; ToArray still works after the MemoryStream is closed along with it.
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }
    }
}
