/*
 * Runs a profiling job over a list of URLs and saves the results as a two-sheet workbook. Process
 * first sorts the URLs into rows: invalid, over the per-domain limit, over the total limit, or to
 * be profiled. It then groups the profiled rows into domains. Next it runs the enabled URL checks
 * on every profiled row and, if any domain check is on, the domain checks on every domain, each
 * pass on worker threads that share one PageFetcher. Pause, Resume, Skip and Cancel reach the
 * workers from other threads through shared signals, and BuildAndSaveFile reads the rows and
 * domains that Process leaves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AltaRio.Core.Collector;
using AltaRio.Core.FileBuilder;
using AltaRio.Core.Proxies;
using AltaRio.Core.Settings;

namespace AltaRio.Core
{
    /// <summary>
    /// The profiling run: profiles the URLs with the enabled checks (Check.All) on the settings'
    /// connections, then writes the workbook with BuildAndSaveFile.
    /// </summary>
    public class DataCollector
    {
        public const string UrlColumn = "URL";
        public const string DomainColumn = "Domain";
        public const string ProfiledColumn = "Profiled";
        public const string UrlCountColumn = "URLs";
        public const string UrlSheet = "URLs";
        public const string DomainSheet = "Domains";

        private readonly DataCollectorSettings _settings;
        private readonly List<Check> _checks;
        /// <summary>
        /// Starts signalled; Pause resets it and workers block in WaitWhilePaused until Resume or
        /// Cancel.
        /// </summary>
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        /// <summary>
        /// Holds one linked token source per item being worked on, guarded by _lock; Work adds and
        /// removes its own, and Skip cancels every one present.
        /// </summary>
        private readonly HashSet<CancellationTokenSource> _inHand = new HashSet<CancellationTokenSource>();
        private readonly object _lock = new object();
        private List<UrlResult> _rows = new List<UrlResult>();
        private List<Domain> _domains = new List<Domain>();
        /// <summary>
        /// _done counts finished items across both passes and is updated with Interlocked; _total
        /// is set in Process before any worker starts.
        /// </summary>
        private int _done;
        private int _total;

        public DataCollector(DataCollectorSettings settings)
        {
            _settings = settings;
            // The enabled checks keep the order of Check.All, which is both the order they run in
            // for each item and the order of their columns in the sheets.
            _checks = Check.All.Where(check => check.Enabled(settings)).ToList();
        }

        public event Action Started;
        public event Action<IList<Domain>> Finished;

        /// <summary>The step in hand (text, percent of this URL's checks).</summary>
        public event Action<string, decimal> UpdateProgress;

        /// <summary>The whole run (header text, percent of URLs and domains done).</summary>
        public event Action<string, decimal> UpdateCurrentProgress;

        public void Process(IList<string> urls)
        {
            _rows = Select(urls);
            // Only rows that Select marked Done are profiled and grouped; rows with other marks
            // stay in _rows for the URL sheet.
            var profiled = _rows.Where(row => row.Profiled == UrlResult.Done).ToList();
            _domains = profiled.GroupBy(row => row.Domain).Select(group =>
            {
                var domain = new Domain(group.Key) { Profiled = UrlResult.Done };
                domain.Urls.AddRange(group);
                return domain;
            }).ToList();
            var domainChecks = _checks.Where(check => check.DomainLevel).ToList();
            var urlChecks = _checks.Where(check => check.UrlLevel).ToList();
            // Domains count toward the total only when a domain pass will run; 40 profiled URLs on
            // 12 hosts with a domain check on give a total of 52.
            _total = profiled.Count + (domainChecks.Count > 0 ? _domains.Count : 0);

            int connections = Connections();
            var fetcher = new PageFetcher(_settings, ChosenUserAgent(), Proxies(), connections);

            Started?.Invoke();
            UpdateCurrentProgress?.Invoke($"Profiling 0 of {_total}", 0);
            // A URL abandoned by Skip is marked Skipped and any cells it had partly filled are
            // cleared.
            Run(profiled, connections,
                (row, token) => ProfileUrl(urlChecks, new UrlContext(_settings, fetcher, row, token)),
                row =>
                {
                    row.Profiled = UrlResult.Skipped;
                    row.Values.Clear();
                });
            if (domainChecks.Count > 0)
            {
                Run(_domains, connections,
                    (domain, token) => ProfileDomain(domainChecks, new DomainContext(_settings, fetcher, domain, token)),
                    domain =>
                    {
                        domain.Profiled = UrlResult.Skipped;
                        domain.Values.Clear();
                    });
            }

            // Finished receives null when the run was cancelled, otherwise the domains, which
            // carry their URL rows.
            Finished?.Invoke(_cancel.IsCancellationRequested ? null : _domains);
        }

        /// <summary>Holds the workers at their next step until Resume.</summary>
        public void Pause()
        {
            _running.Reset();
        }

        public void Resume()
        {
            _running.Set();
        }

        /// <summary>Abandons the URLs (or domains) in hand; they are recorded as skipped.</summary>
        public void Skip()
        {
            lock (_lock)
            {
                // Only items in hand are cancelled; items still queued are worked on afterwards
                // with fresh tokens.
                foreach (var hand in _inHand)
                {
                    hand.Cancel();
                }
            }
        }

        /// <summary>Ends the run; Process then raises Finished(null).</summary>
        public void Cancel()
        {
            // This token is linked into every item's token and also ends WaitWhilePaused, so
            // paused workers wake and stop as well.
            _cancel.Cancel();
        }

        /// <summary>Writes the workbook: a URL sheet in the order of urls and a domain sheet.</summary>
        public void BuildAndSaveFile(string path, IList<string> urls, string screamingFrogFile)
        {
            // A URL listed more than once maps to its first row, so every copy in the sheet
            // repeats that row's cells.
            var byUrl = new Dictionary<string, UrlResult>();
            foreach (var row in _rows.Where(row => !byUrl.ContainsKey(row.Url)))
            {
                byUrl.Add(row.Url, row);
            }

            var urlSheet = new Sheet(UrlSheet, new[] { UrlColumn, DomainColumn, ProfiledColumn }.Concat(_checks.SelectMany(check => check.UrlColumnsFor(_settings))));
            foreach (var url in urls)
            {
                // A URL with no row gets null for Domain, "No" for Profiled and no check cells.
                byUrl.TryGetValue(url, out var row);
                // The values are copied so that the URL, Domain and Profiled cells do not land in
                // the row's own dictionary.
                var cells = new Dictionary<string, object>(row?.Values ?? new Dictionary<string, object>());
                cells[UrlColumn] = url;
                cells[DomainColumn] = row?.Domain;
                cells[ProfiledColumn] = row?.Profiled ?? "No";
                urlSheet.Rows.Add(cells);
            }
            if (!string.IsNullOrEmpty(screamingFrogFile))
            {
                CsvMerger.Merge(screamingFrogFile, urlSheet, UrlColumn);
            }

            var domainSheet = new Sheet(DomainSheet, new[] { DomainColumn, UrlCountColumn, ProfiledColumn }.Concat(_checks.SelectMany(check => check.DomainColumnsFor(_settings))));
            foreach (var domain in _domains)
            {
                var cells = new Dictionary<string, object>(domain.Values);
                cells[DomainColumn] = domain.Name;
                cells[UrlCountColumn] = domain.Urls.Count;
                cells[ProfiledColumn] = domain.Profiled;
                domainSheet.Rows.Add(cells);
            }

            WorkbookWriter.Save(path, urlSheet, domainSheet);
        }

        private List<UrlResult> Select(IList<string> urls)
        {
            var rows = new List<UrlResult>();
            var perDomain = new Dictionary<string, int>();
            int profiled = 0;
            foreach (var url in urls)
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    rows.Add(new UrlResult(url, null) { Profiled = UrlResult.InvalidUrl });
                    continue;
                }
                var row = new UrlResult(url, uri.Host.ToLowerInvariant());
                perDomain.TryGetValue(row.Domain, out int count);
                // The per-domain limit is checked first, and zero disables it; a MaximumUrls of 0
                // lets no URL through. With 2 per domain and 3 in all, a.com/1, a.com/2, a.com/3,
                // b.com/1 and c.com/1 give Done, Done, OverDomainLimit, Done, OverLicenceLimit.
                if (_settings.MaximumUrlsPerDomain > 0 && count >= _settings.MaximumUrlsPerDomain)
                {
                    row.Profiled = UrlResult.OverDomainLimit;
                }
                else if (profiled >= _settings.MaximumUrls)
                {
                    row.Profiled = UrlResult.OverLicenceLimit;
                }
                else
                {
                    row.Profiled = UrlResult.Done;
                    perDomain[row.Domain] = count + 1;
                    profiled++;
                }
                rows.Add(row);
            }
            return rows;
        }

        private int Connections()
        {
            // Uses Threads when overriding is on and Threads is positive, else twice the processor
            // count capped at 10. A positive MaximumConnections then caps that, and the result is
            // at least 1: 8 processors give 10, or 4 when MaximumConnections is 4.
            int connections = _settings.OverrideThreadCount && _settings.Threads > 0
                ? _settings.Threads
                : Math.Min(10, Environment.ProcessorCount * 2);
            if (_settings.MaximumConnections > 0)
            {
                connections = Math.Min(connections, _settings.MaximumConnections);
            }
            return Math.Max(1, connections);
        }

        /// <summary>The HTTP user agent as typed in the settings, else the selected shipped one's.</summary>
        private string ChosenUserAgent()
        {
            if (!string.IsNullOrEmpty(_settings.UserAgent))
            {
                return _settings.UserAgent;
            }
            var userAgents = Data.Instance.UserAgents;
            // An out-of-range selection falls back to the first shipped agent; with no shipped
            // agents the result is null.
            int index = _settings.SelectedUserAgent >= 0 && _settings.SelectedUserAgent < userAgents.Count ? _settings.SelectedUserAgent : 0;
            return userAgents.Count > 0 ? userAgents[index].HttpUserAgent : null;
        }

        /// <summary>The stored proxies, loaded when some request kind uses them.</summary>
        private string[] Proxies()
        {
            bool used = _settings.ProxiesHttpScraping || _settings.ProxiesUrlScraping || _settings.ProxiesSocialShares
                || _settings.ProxiesGoogleIndexCheck || _settings.ProxiesWaybackMachine || _settings.ProxiesDropHistory;
            // Blank proxy entries are dropped, and the proxy store is not read at all when no
            // request kind uses proxies.
            return used ? new ProxyManager(true).Fetch().Where(proxy => !string.IsNullOrWhiteSpace(proxy)).ToArray() : new string[0];
        }

        /// <summary>Runs work on each item from connections threads; returns when all are done or the run is cancelled.</summary>
        private void Run<T>(IList<T> items, int connections, Action<T, CancellationToken> work, Action<T> skipped)
        {
            // All workers take items from one concurrent queue, each dequeuing the next as soon as
            // it finishes one.
            var queue = new ConcurrentQueue<T>(items);
            // There are never more threads than items, so an empty list starts none and Run
            // returns at once.
            var threads = Enumerable.Range(0, Math.Min(connections, items.Count))
                .Select(i => new Thread(() => Work(queue, work, skipped)) { IsBackground = true })
                .ToList();
            threads.ForEach(thread => thread.Start());
            // Join blocks the caller, so Process moves on only after every worker has stopped.
            threads.ForEach(thread => thread.Join());
        }

        private void Work<T>(ConcurrentQueue<T> queue, Action<T, CancellationToken> work, Action<T> skipped)
        {
            // The pause wait comes before dequeuing, so a cancelled run leaves the rest of the
            // queue untouched.
            while (WaitWhilePaused() && queue.TryDequeue(out var item))
            {
                // Linking to _cancel lets one token carry both a cancel of the whole run and a
                // Skip of this item.
                var hand = CancellationTokenSource.CreateLinkedTokenSource(_cancel.Token);
                lock (_lock)
                {
                    _inHand.Add(hand);
                }
                try
                {
                    work(item, hand.Token);
                }
                catch (OperationCanceledException) when (_cancel.IsCancellationRequested)
                {
                    // This filter is tested first because a cancelled run also cancels the linked
                    // token; the worker then stops without marking the item or counting progress.
                    return;
                }
                catch (OperationCanceledException) when (hand.IsCancellationRequested)
                {
                    // A Skip marks the item skipped, and the loop then counts it as done and moves
                    // on.
                    skipped(item);
                }
                finally
                {
                    lock (_lock)
                    {
                        _inHand.Remove(hand);
                    }
                    hand.Dispose();
                }
                int done = Interlocked.Increment(ref _done);
                // Progress counts finished items across both passes; 13 done of 52 reports 25%.
                UpdateCurrentProgress?.Invoke($"Profiling {done} of {_total}", done * 100m / _total);
            }
        }

        private bool WaitWhilePaused()
        {
            try
            {
                // Returns false only when the run is cancelled, either before the wait or during
                // it.
                _running.Wait(_cancel.Token);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        private void ProfileUrl(IList<Check> checks, UrlContext context)
        {
            for (int i = 0; i < checks.Count; i++)
            {
                var check = checks[i];
                StepInHand(check.Name + ": " + context.Row.Url, i, checks.Count, context.Token);
                try
                {
                    check.CheckUrl(context);
                }
                catch (Exception e) when (!(e is OperationCanceledException && context.Token.IsCancellationRequested))
                {
                    // Any failure other than this item's cancellation fills the check's unfilled
                    // columns with the error message, and the loop goes on to the next check; a
                    // cancellation goes up to Work.
                    Fail(context.Row.Values, check.UrlColumnsFor(_settings), e);
                }
            }
            UpdateProgress?.Invoke("Profiled: " + context.Row.Url, 100);
        }

        private void ProfileDomain(IList<Check> checks, DomainContext context)
        {
            for (int i = 0; i < checks.Count; i++)
            {
                var check = checks[i];
                StepInHand(check.Name + ": " + context.Domain.Name, i, checks.Count, context.Token);
                try
                {
                    check.CheckDomain(context);
                }
                catch (Exception e) when (!(e is OperationCanceledException && context.Token.IsCancellationRequested))
                {
                    // Same rule as in ProfileUrl, applied to the domain's columns.
                    Fail(context.Domain.Values, check.DomainColumnsFor(_settings), e);
                }
            }
            UpdateProgress?.Invoke("Profiled: " + context.Domain.Name, 100);
        }

        private void StepInHand(string text, int step, int steps, CancellationToken token)
        {
            // Pausing also takes effect between checks; a run cancelled while paused throws
            // OperationCanceledException, which Work catches and uses to stop the worker.
            if (!WaitWhilePaused())
            {
                throw new OperationCanceledException(_cancel.Token);
            }
            token.ThrowIfCancellationRequested();
            // The percent reflects the checks started before this one; step 2 of 5 reports 40%.
            UpdateProgress?.Invoke(text, step * 100m / steps);
        }

        /// <summary>A check that failed leaves its error text in each of its cells it did not fill.</summary>
        private static void Fail(Dictionary<string, object> values, string[] columns, Exception error)
        {
            // Cells a check filled before failing are kept, so a check that wrote 2 of its 4
            // columns gets the message in the other 2.
            foreach (var column in columns.Where(column => !values.ContainsKey(column)))
            {
                values[column] = error.Message;
            }
        }
    }
}
