/*
 * Each public call goes through Run, which starts one chromium process with the shared Flags, a
 * fresh profile folder and the call's own arguments. DumpDom and Screenshot depend on chromium's
 * command-line switches: the DOM comes from standard output, and success means exit code 0.
 * PageHeight instead starts a blank browser with remote debugging on. Run reads the DevTools
 * address from standard error and passes it to Measure, which drives a tab over a WebSocket and
 * must close the browser itself. A linked cancellation source kills the process on the caller's
 * cancellation or on the time limit, and Run then turns that into an exception.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// Runs Debian's chromium headless on one page: its rendered DOM, a PNG at a window size, or the
    /// page's full height. Each run gets a new empty profile folder, deleted afterwards, and is stopped
    /// when it outlasts the rendering time plus StartAndLoadSeconds.
    /// </summary>
    internal static class ChromeRenderer
    {
        /// <summary>
        /// The bare file name looked for in each PATH folder by Find.
        /// </summary>
        private const string Program = "chromium";
        /// <summary>
        /// Added to the render time to give the whole run's limit; renderSeconds 5 allows 35
        /// seconds.
        /// </summary>
        private const int StartAndLoadSeconds = 30;

        /// <summary>
        /// Placed before the per-run --user-data-dir and the call's own arguments on every command
        /// line.
        /// </summary>
        private static readonly string[] Flags =
        {
            "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking",
            "--disable-component-update", "--disable-sync", "--hide-scrollbars",
        };

        /// <summary>The page's DOM once loaded and its scripts have had renderSeconds (of virtual time) to run.</summary>
        public static string DumpDom(string url, int renderSeconds, CancellationToken token)
        {
            // With no session, Run returns chromium's standard output, which --dump-dom fills with
            // the serialized DOM.
            return Run(new[] { Budget(renderSeconds), "--dump-dom", url }, renderSeconds, token, null);
        }

        /// <summary>Saves a PNG of the page in a width x height window, taken after renderSeconds of rendering.</summary>
        public static void Screenshot(string url, string path, int width, int height, int renderSeconds, CancellationToken token)
        {
            Run(new[] { Budget(renderSeconds), "--screenshot=" + path, $"--window-size={width},{height}", url }, renderSeconds, token, null);
            // Run checks only the exit code, so a run that exits cleanly but writes no file is
            // caught here.
            if (!File.Exists(path))
            {
                throw new IOException("Chromium saved no screen capture of " + url);
            }
        }

        /// <summary>The height of the page laid out in a width x height window, measured in the page after its load and renderSeconds.</summary>
        public static int PageHeight(string url, int width, int height, int renderSeconds, CancellationToken token)
        {
            string measured = Run(new[] { "--remote-debugging-port=0", $"--window-size={width},{height}", "about:blank" }, renderSeconds, token,
                (devToolsUrl, limit) => Measure(devToolsUrl, url, renderSeconds, limit));
            // Measure returns the height as a string of digits produced by String() in the page.
            return int.Parse(measured);
        }

        /// <summary>
        /// Negative values become 0, and seconds become milliseconds: 5 gives
        /// "--virtual-time-budget=5000".
        /// </summary>
        private static string Budget(int seconds) => "--virtual-time-budget=" + Math.Max(0, seconds) * 1000;

        /// <summary>
        /// Runs chromium with args and returns its output, or, with session, what session returns once the
        /// browser's DevTools address (a ws:// URL) is known, once the browser has closed.
        /// </summary>
        private static string Run(string[] args, int renderSeconds, CancellationToken token, Func<string, CancellationToken, string> session)
        {
            // A new GUID-named folder per run keeps concurrent runs from sharing browser profile
            // state.
            string profile = Path.Combine(Path.GetTempPath(), "altario-chromium-" + Guid.NewGuid().ToString("N"));
            // Every argument is passed through Quote, and the call's arguments come last, so
            // args.Last() is the URL named in the error messages.
            var info = new ProcessStartInfo(Find(), string.Join(" ", Flags.Concat(new[] { "--user-data-dir=" + profile }).Concat(args).Select(Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // This limit bounds the whole run, including startup, load and, for PageHeight, the
            // Measure session.
            int seconds = Math.Max(0, renderSeconds) + StartAndLoadSeconds;
            Directory.CreateDirectory(profile);
            try
            {
                // The limit token fires on the caller's cancellation or on the timeout, and either
                // one kills the process through the registration below.
                using (var limit = CancellationTokenSource.CreateLinkedTokenSource(token))
                using (var process = Process.Start(info))
                using (limit.Token.Register(() => Kill(process)))
                {
                    limit.CancelAfter(seconds * 1000);
                    // Standard output is read asynchronously while standard error is read on
                    // another thread, so neither redirected pipe can fill up and stall chromium.
                    var output = process.StandardOutput.ReadToEndAsync();
                    var devTools = new TaskCompletionSource<string>();
                    // The first "DevTools listening on" line supplies the address. When standard
                    // error ends without one, the result is null, and later TrySetResult calls are
                    // ignored.
                    Task.Run(() =>
                    {
                        string line;
                        while ((line = process.StandardError.ReadLine()) != null)
                        {
                            var match = Regex.Match(line, @"DevTools listening on (ws://\S+)");
                            if (match.Success)
                            {
                                devTools.TrySetResult(match.Groups[1].Value);
                            }
                        }
                        devTools.TrySetResult(null);
                    });
                    string result = null;
                    try
                    {
                        if (session == null)
                        {
                            // The command-line calls simply wait; on a timeout the kill makes this
                            // return.
                            process.WaitForExit();
                        }
                        else if (devTools.Task.Result != null)
                        {
                            // Blocks until the address is known or standard error closes; a null
                            // address leaves result null, which is reported as a failure below.
                            result = session(devTools.Task.Result, limit.Token);
                        }
                    }
                    catch (Exception) when (limit.IsCancellationRequested)
                    {
                    }
                    finally
                    {
                        // With a session result, Measure has already sent Browser.close, so the
                        // process is left to exit on its own; if it never does, the limit's
                        // registration still kills it.
                        if (result == null)
                        {
                            Kill(process);
                        }
                        process.WaitForExit();
                    }
                    // The caller's cancellation is reported in preference to a timeout.
                    token.ThrowIfCancellationRequested();
                    if (limit.IsCancellationRequested)
                    {
                        throw new TimeoutException($"Chromium did not finish {args.Last()} within {seconds} seconds");
                    }
                    // A command-line run succeeds on exit code 0, while a session run succeeds on
                    // a non-null result whatever the exit code.
                    if (session == null ? process.ExitCode != 0 : result == null)
                    {
                        throw new InvalidOperationException($"Chromium failed on {args.Last()} (exit code {process.ExitCode})");
                    }
                    return result ?? output.Result;
                }
            }
            finally
            {
                // The profile is removed even when the run throws; only an IOException from the
                // delete is ignored.
                try
                {
                    Directory.Delete(profile, true);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Opens url in a new tab through the DevTools protocol, waits for its load and renderSeconds, then measures its height and closes the browser.</summary>
        private static string Measure(string devToolsUrl, string url, int renderSeconds, CancellationToken token)
        {
            // One socket carries browser-level commands and the attached tab's session commands
            // alike.
            using (var socket = new ClientWebSocket())
            {
                socket.ConnectAsync(new Uri(devToolsUrl), token).GetAwaiter().GetResult();
                // Each command takes the next id, so call can find its reply among the interleaved
                // event messages.
                int id = 0;
                bool loaded = false;
                // Null sends commands to the browser; once set after attaching, commands carry
                // this sessionId and reach the tab.
                string session = null;
                Action<string, JObject> send = (method, parameters) =>
                {
                    var command = new JObject { ["id"] = ++id, ["method"] = method, ["params"] = parameters };
                    if (session != null)
                    {
                        command["sessionId"] = session;
                    }
                    socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(command.ToString())), WebSocketMessageType.Text, true, token).GetAwaiter().GetResult();
                };
                // Reads messages until the one with this command's id arrives, dropping other
                // events except Page.loadEventFired, which sets loaded. An error reply becomes an
                // exception carrying chromium's message.
                Func<string, JObject, JToken> call = (method, parameters) =>
                {
                    send(method, parameters);
                    while (true)
                    {
                        var message = Receive(socket, token);
                        loaded |= (string)message["method"] == "Page.loadEventFired";
                        if ((int?)message["id"] == id)
                        {
                            return message["error"] != null ? throw new InvalidOperationException("Chromium: " + message["error"]["message"]) : message["result"];
                        }
                    }
                };
                string target = (string)call("Target.createTarget", new JObject { ["url"] = "about:blank" })["targetId"];
                // flatten=true lets the tab's commands go over this same socket, tagged with the
                // returned sessionId.
                session = (string)call("Target.attachToTarget", new JObject { ["targetId"] = target, ["flatten"] = true })["sessionId"];
                // Page events such as loadEventFired are sent only after Page.enable.
                call("Page.enable", new JObject());
                // A non-empty errorText means the navigation itself failed, for example because
                // the host could not be resolved.
                string error = (string)call("Page.navigate", new JObject { ["url"] = url })["errorText"];
                if (!string.IsNullOrEmpty(error))
                {
                    throw new InvalidOperationException($"Chromium could not load {url}: {error}");
                }
                // The load event may already have arrived during the navigate call; otherwise the
                // loop waits for it, bounded by the limit token.
                while (!loaded)
                {
                    loaded = (string)Receive(socket, token)["method"] == "Page.loadEventFired";
                }
                // The page waits renderSeconds of real time, not virtual time, then reports the
                // larger of the root's and the body's scrollHeight. awaitPromise and returnByValue
                // put that string in result.value.
                string height = (string)call("Runtime.evaluate", new JObject
                {
                    ["expression"] = $"new Promise(done => setTimeout(done, {Math.Max(0, renderSeconds) * 1000}))"
                        + ".then(() => String(Math.max(document.documentElement.scrollHeight, document.body ? document.body.scrollHeight : 0)))",
                    ["awaitPromise"] = true,
                    ["returnByValue"] = true,
                })["result"]["value"];
                // Cleared so Browser.close goes to the browser. No reply is awaited, because the
                // browser shuts down.
                session = null;
                send("Browser.close", new JObject());
                return height;
            }
        }

        /// <summary>
        /// Joins the frames of one message in a 64 KiB buffer until EndOfMessage, then parses the
        /// whole message as JSON; a close frame ends the session with an exception.
        /// </summary>
        private static JObject Receive(ClientWebSocket socket, CancellationToken token)
        {
            var bytes = new MemoryStream();
            var buffer = new byte[65536];
            WebSocketReceiveResult received;
            do
            {
                received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), token).GetAwaiter().GetResult();
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    throw new InvalidOperationException("Chromium closed its DevTools connection");
                }
                bytes.Write(buffer, 0, received.Count);
            }
            while (!received.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(bytes.ToArray()));
        }

        /// <summary>chromium on the PATH, else a clear error saying it is missing.</summary>
        private static string Find()
        {
            // Folders are tried in PATH order, and empty entries are skipped; with
            // "/usr/local/bin:/usr/bin", /usr/local/bin/chromium is checked first.
            string found = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                .Where(folder => folder.Length > 0)
                .Select(folder => Path.Combine(folder, Program))
                .FirstOrDefault(File.Exists);
            return found ?? throw new FileNotFoundException("Chromium is not installed: Chrome rendering and screen capture need Debian's chromium (apt-get install chromium)");
        }

        /// <summary>
        /// Doubles each backslash, escapes each double quote and wraps the result in quotes; a"b
        /// becomes "a\"b".
        /// </summary>
        private static string Quote(string arg) => "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        private static void Kill(Process process)
        {
            try
            {
                // Both exceptions are ignored, which covers a process that exits between the check
                // and the kill.
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is Win32Exception)
            {
            }
        }
    }
}
