/*
 * Runs a DataCollector over a list of URLs on a background task, sends any failure to
 * ErrorReportingClient, and raises Started as soon as the work is queued.
 */
using System;
using System.Collections.Generic;
using CaldeLix.Mac;
using AltaRio.Core;
using System.Threading.Tasks;
using System.Threading;
using AltaRio.Core.User;

namespace AltaRio
{
    public class DataCollectorService
    {
        public Action Started;

        public DataCollectorService()
        {
        }

        public void Start(DataCollector collector, IList<string> urls)
        {
            Task.Factory.StartNew(() =>
            {
                // Processing starts only after a 250 ms pause on the worker thread.
                Thread.Sleep(250);

                collector.Process(urls);
            }).ContinueWith(task =>
            {
                // Each inner exception is sent as an error report, then marked handled.
                task.Exception.Flatten().Handle(ex =>
                {
                    ErrorReportingClient.SendError(ex, null, null, null);
                    return true;
                });
            }, TaskContinuationOptions.OnlyOnFaulted);

            // Fires right after the task is scheduled, not when processing ends.
            Started?.Invoke();
        }
    }
}
