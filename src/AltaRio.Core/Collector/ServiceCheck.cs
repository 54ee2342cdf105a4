using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Collector
{
    /// <summary>
    /// A check that asks an outside service about the domain (domain sheet) or the URL (URL sheet).
    /// Each level and column set (basic or full, a classifier) is its own instance in Check.All;
    /// a refusal throws with the service's message, which the run leaves in the check's cells.
    /// </summary>
    internal abstract class ServiceCheck : Check
    {
        private static readonly string[] None = new string[0];
        private readonly string[] _columns;

        protected ServiceCheck(bool domain, string[] columns)
        {
            IsDomain = domain;
            _columns = columns;
        }

        protected bool IsDomain { get; }

        public override string[] UrlColumns => IsDomain ? None : _columns;

        public override string[] DomainColumns => IsDomain ? _columns : None;

        public override void CheckUrl(UrlContext context)
        {
            Fill(context.Settings, context.Row.Url, context.Row.Values);
        }

        public override void CheckDomain(DomainContext context)
        {
            Fill(context.Settings, context.Domain.Name, context.Domain.Values);
        }

        /// <summary>Asks the service about target (a domain name or a URL) and fills values.</summary>
        protected abstract void Fill(DataCollectorSettings settings, string target, Dictionary<string, object> values);

        /// <summary>The answer, or the service's error message thrown.</summary>
        protected static T Answer<T>(T answer, string errorMessage)
        {
            if (errorMessage != null || answer == null)
            {
                throw new InvalidOperationException(errorMessage ?? "No answer");
            }
            return answer;
        }

        /// <summary>A JSON value as a cell: its number or text, or empty.</summary>
        protected static object Cell(JToken token)
        {
            return (token as JValue)?.Value ?? string.Empty;
        }
    }

    /// <summary>Spaces the requests of all workers to one service at least the given interval apart.</summary>
    internal class Throttle
    {
        private readonly object _lock = new object();
        private DateTime _next = DateTime.MinValue;

        public void Wait(TimeSpan interval)
        {
            lock (_lock)
            {
                TimeSpan wait = _next - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                _next = DateTime.UtcNow + interval;
            }
        }
    }
}
