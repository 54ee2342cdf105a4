/*
 * Fetches an XML sitemap over HTTP and collects the loc values of its url entries. A sitemap index
 * is followed one level down to its child sitemaps. ExtractUrls starts the recursive Read with one
 * shared list. Read gets each document from Download, which also unpacks gzip bodies, and picks
 * entries with Locations. A failure at any level ends the whole import: Message is raised and a
 * SitemapException is thrown, so Finished fires only after every sitemap has been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace AltaRio.Core.IO
{
    /// <summary>
    /// Reads the page URLs of an XML sitemap (the user's own site, fetched directly). A sitemap
    /// index is followed to its sitemaps; gzipped sitemaps (.gz files or gzip content) are read.
    /// On success Finished gets the URLs; on failure Message gets the error, and ExtractUrls
    /// throws with the same text.
    /// </summary>
    public class XmlSitemapImporter
    {
        public event Action<string> Message;

        public event Action<List<string>> Finished;

        public void ExtractUrls(string address)
        {
            var urls = new List<string>();
            try
            {
                Read(address, urls, 0);
            }
            catch (Exception ex)
            {
                // Errors that Read raised itself already name the failing sitemap and are kept as
                // they are; other errors, such as a WebException, get the address put in front.
                var text = ex is SitemapException ? ex.Message : "Could not read the sitemap at " + address + ": " + ex.Message;
                Message?.Invoke(text);
                throw new SitemapException(text, ex);
            }

            Finished?.Invoke(urls);
        }

        private static void Read(string address, List<string> urls, int depth)
        {
            XElement root;
            try
            {
                // Only non-XML content becomes a sitemap error here; network errors pass on to
                // ExtractUrls.
                root = Download(address).Root;
            }
            catch (XmlException)
            {
                throw new SitemapException("No XML sitemap was found at " + address + ".");
            }

            if (root.Name.LocalName == "urlset")
            {
                urls.AddRange(Locations(root, "url"));
            }
            else if (root.Name.LocalName == "sitemapindex" && depth == 0)
            {
                foreach (var sitemap in Locations(root, "sitemap"))
                {
                    Read(sitemap, urls, depth + 1);
                }
            }
            else
            {
                throw new SitemapException("No XML sitemap was found at " + address + ".");
            }
        }

        private static IEnumerable<string> Locations(XElement root, string entry)
        {
            // Elements are matched by local name, so sitemaps with the sitemap namespace or with
            // none both work; loc values that are blank after trimming are dropped.
            return root.Elements().Where(e => e.Name.LocalName == entry)
                       .SelectMany(e => e.Elements().Where(l => l.Name.LocalName == "loc"))
                       .Select(l => l.Value.Trim())
                       .Where(l => l.Length > 0);
        }

        private static XDocument Download(string address)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (var response = request.GetResponse())
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                var bytes = body.ToArray();
                Stream content = new MemoryStream(bytes);
                // The gzip magic bytes 1f 8b mark a gzipped body, such as a .gz file, which HTTP
                // decompression leaves packed. The whole body is buffered first so these bytes can
                // be checked.
                if (bytes.Length > 1 && bytes[0] == 0x1f && bytes[1] == 0x8b)
                {
                    content = new GZipStream(content, CompressionMode.Decompress);
                }

                using (content)
                {
                    return XDocument.Load(content);
                }
            }
        }

        private class SitemapException : Exception
        {
            public SitemapException(string message, Exception inner = null)
                : base(message, inner)
            {
            }
        }
    }
}
