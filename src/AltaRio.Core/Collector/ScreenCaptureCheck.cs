using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// A PNG of the URL for each active screen capture resolution (the whole page's height when
    /// ScreenCaptureEntirePage), saved beside the workbook, in a folder per domain and/or per URL as
    /// the settings say. The column names the files, relative to the workbook's folder.
    /// </summary>
    internal class ScreenCaptureCheck : Check
    {
        public const string Files = "Screen Captures";

        public override string Name => "Screen Capture";

        public override bool Enabled(DataCollectorSettings settings) => settings.ScreenCapture && settings.ScreenCaptureResolutions.Any(r => r.Active);

        public override string[] UrlColumns => new[] { Files };

        public override void CheckUrl(UrlContext context)
        {
            var settings = context.Settings;
            string workbookFolder = Path.GetDirectoryName(Path.GetFullPath(settings.SaveFilePath));
            string name = SafeName(new Uri(context.Row.Url).GetComponents(UriComponents.HostAndPort | UriComponents.PathAndQuery, UriFormat.UriEscaped));
            string folder = workbookFolder;
            if (settings.ScreenCaptureDirectoryPerDomain)
            {
                folder = Path.Combine(folder, SafeName(context.Row.Domain));
            }
            if (settings.ScreenCaptureDirectoryPerUrl)
            {
                folder = Path.Combine(folder, name);
            }
            Directory.CreateDirectory(folder);

            int seconds = settings.ScreenCaptureRenderTimeout > 0 ? settings.ScreenCaptureRenderTimeout : settings.ScreenCaptureTimeout;
            var files = new List<string>();
            foreach (var resolution in settings.ScreenCaptureResolutions.Where(r => r.Active))
            {
                int height = resolution.Height;
                if (settings.ScreenCaptureEntirePage)
                {
                    height = Math.Max(height, ChromeRenderer.PageHeight(context.Row.Url, resolution.Width, resolution.Height, seconds, context.Token));
                }
                string file = Path.Combine(folder, $"{name}-{resolution.ScreenResolution}-{resolution.Width}x{resolution.Height}.png");
                ChromeRenderer.Screenshot(context.Row.Url, file, resolution.Width, height, seconds, context.Token);
                files.Add(file.Substring(workbookFolder.Length).TrimStart(Path.DirectorySeparatorChar));
            }
            context.Row.Values[Files] = string.Join("; ", files);
        }

        /// <summary>host_port_path as a file or folder name: runs of other characters than letters, digits, '.' and '-' become '_'.</summary>
        private static string SafeName(string text)
        {
            string name = Regex.Replace(text, "[^A-Za-z0-9.-]+", "_").Trim('_');
            return name.Length > 100 ? name.Substring(0, 100) : name;
        }
    }
}
