/*
 * Runs LicensingHelper, AutoUpdateService, ErrorReportingClient and BugReporter against the
 * services reached in the test environment. The tests check that serials and trials are refused,
 * that an unreachable address gives NoConnection, and that reports end up as lines in
 * TestEnvironment.LogPath. The last test checks how CreateSettings limits user choices to what the
 * licence allows.
 */
using System;
using System.IO;
using AltaRio.Core;
using AltaRio.Core.Licensing;
using AltaRio.Core.User;
using AltaRio.Core.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AltaRio.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void CheckOfAStoredSerialIsRefusedByTheServer()
        {
            TestEnvironment.Start();
            // A 40-character serial with the owner's details is saved first, so Check has a stored
            // record to send.
            new LicenseRecord { SerialNumber = new string('A', 40), FirstName = "Ann", LastName = "Lee", Email = "ann@example.com" }.Save();
            var helper = new LicensingHelper();

            License license = helper.Check(true, false);

            Assert.False(license.IsValid);
            Assert.Equal(LicensingResponse.NoSerial, license.LicensingResponse);
            // Even when the licence is refused, the returned License keeps the stored serial.
            Assert.Equal(new string('A', 40), license.SerialNumber);
            Assert.False(helper.AllowUi());
            // A refused licence allows no UI and zero URLs.
            Assert.Equal(0, helper.MaximumUrls());
        }

        [Fact]
        public void ActivationIsRefusedAsAnInvalidSerialAndNothingIsStored()
        {
            TestEnvironment.Start();
            var helper = new LicensingHelper();

            var response = helper.ActivateSerial(new string('B', 40), "Ann", "Lee", "ann@example.com");

            Assert.Equal(LicensingResponse.NoSerial, response);
            Assert.False(helper.AllowUi());
            // A refused activation must not leave a licence record on disk.
            Assert.False(File.Exists(LicenseRecord.FilePath));
        }

        [Fact]
        public void TrialRegistrationIsRefusedWithTitleAndMessage()
        {
            TestEnvironment.Start();

            string response = new LicensingHelper().RegisterTrial("Ann", "Lee", "ann@example.com", false);

            // RegisterTrial returns the server's answer as JSON text with Title and Message
            // fields.
            var answer = JObject.Parse(response);
            Assert.Equal("Registration Refused", (string)answer["Title"]);
            Assert.Contains("ann@example.com", (string)answer["Message"]);
        }

        [Fact]
        public void UnreachableServerGivesNoConnectionAndNoTrialAnswer()
        {
            TestEnvironment.Start();
            // The services address is read from this environment variable, so it is saved here and
            // restored in finally; without the restore, later tests would keep using the dead
            // port.
            string services = Environment.GetEnvironmentVariable(ServicesUrl.Variable);
            // FreePort gives a port that nothing listens on, so every request to it fails to
            // connect.
            Environment.SetEnvironmentVariable(ServicesUrl.Variable, "http://127.0.0.1:" + TestEnvironment.FreePort());
            try
            {
                var helper = new LicensingHelper();
                Assert.Equal(LicensingResponse.NoConnection, helper.Check(true, false).LicensingResponse);
                // A refusal comes back as JSON, but a connection failure gives null.
                Assert.Null(helper.RegisterTrial("Ann", "Lee", "ann@example.com", false));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ServicesUrl.Variable, services);
            }
        }

        [Theory]
        [InlineData("1.0.0.0", true)]
        [InlineData("1.1", false)]
        public void UpdateIsOfferedOnlyToAnOlderVersion(string running, bool offered)
        {
            TestEnvironment.Start();
            var service = new AutoUpdateService { RunningVersion = Version.Parse(running) };
            string html = null, updateUrl = null;
            // The handler receives the update HTML, the download URL and a third value that the
            // test ignores.
            service.UpdateAvailable += (h, u, i) => { html = h; updateUrl = u; };

            service.Check();

            Assert.Equal(offered, html != null);
            if (offered)
            {
                Assert.Contains("AltaRio 1.1", html);
                Assert.Equal("https://vendor.example/update/mac-osx-download/", updateUrl);
            }
        }

        [Fact]
        public void ErrorReportReachesTheVendorLog()
        {
            TestEnvironment.Start();
            // A fresh GUID in "N" form makes this run's log line unique among earlier entries.
            string marker = Guid.NewGuid().ToString("N");

            ErrorReportingClient.SendError(new InvalidOperationException("boom " + marker), null, null, null);

            // Log lines are tab-separated, and the report kind, here error, is one of the fields.
            Assert.Contains(File.ReadAllLines(TestEnvironment.LogPath), l => l.Contains("\terror\t") && l.Contains(marker));
        }

        [Fact]
        public void BugReportReachesTheVendorLogWithTheSettings()
        {
            TestEnvironment.Start();
            string marker = Guid.NewGuid().ToString("N");
            var settings = new UserSettings { CheckAlexa = true };

            BugReporter.Report("Ann", "ann@example.com", "Crash " + marker, settings);

            // Assert.Single requires exactly one bug line with this marker, so a report logged
            // twice would fail.
            string line = Assert.Single(File.ReadAllLines(TestEnvironment.LogPath), l => l.Contains("\tbug\t") && l.Contains("Crash " + marker));
            // The settings are sent as JSON, so a chosen option shows up as "CheckAlexa":true.
            Assert.Contains("\"CheckAlexa\":true", line);
        }

        [Fact]
        public void CreateSettingsCopiesChoicesWithinTheLicenceLimits()
        {
            TestEnvironment.Start();
            // A valid trial licence is set directly, so no server call is needed.
            var helper = new LicensingHelper { License = new License { IsValid = true, LicenseType = LicenseType.Trial } };
            var user = new UserSettings { OverrideThreadCount = true, Threads = 40, CheckAlexa = true, AhrefsMode = "exact", MaximumUrlsPerDomain = 7 };

            DataCollectorSettings settings = helper.CreateSettings(user, 5000);

            // Under a trial, the requested 5000 URLs and 40 threads are both above the limits, so
            // each is cut to the helper's maximum; MaximumConnections takes the same thread count,
            // and the other choices are copied unchanged.
            Assert.Equal(helper.MaximumUrls(), settings.MaximumUrls);
            Assert.True(settings.MaximumUrls < 5000);
            Assert.Equal(helper.MaximumConnections(), settings.Threads);
            Assert.True(settings.Threads < 40);
            Assert.Equal(settings.Threads, settings.MaximumConnections);
            Assert.True(settings.OverrideThreadCount && settings.CheckAlexa);
            Assert.Equal("exact", settings.AhrefsMode);
            Assert.Equal(7, settings.MaximumUrlsPerDomain);
            Assert.Equal(user.CustomScrapeItems.Count, settings.CustomScrapeItems.Count);
        }
    }
}
