/*
 * Keeps the licence state of this machine. Every state comes from posting the stored or new
 * licence record, plus a hashed machine id and the assembly version, to the licence server. Ask
 * turns the server's JSON status into a LicensingResponse and a License. Network and format
 * failures become unlicensed results with their own responses. Check, ActivateSerial and
 * Deactiviate replace License, which AllowUi, the URL and connection limits, and CreateSettings
 * all read. So those limits stay at 0 until a check or activation has returned a valid answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using AltaRio.Core.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Licensing
{
    /// <summary>
    /// Asks the licence server about this machine's licence and keeps its last answer. Only the
    /// server's answer makes a licence valid; the local record only says what to ask about.
    /// </summary>
    public class LicensingHelper
    {
        const string Server = "https://licensing.vendor.example";

        /// <summary>URLs per run and connections allowed by each licence type.</summary>
        static readonly Dictionary<LicenseType, int[]> Limits = new Dictionary<LicenseType, int[]>
        {
            { LicenseType.Trial, new[] { 100, 5 } },
            { LicenseType.Standard, new[] { 10000, 20 } },
            { LicenseType.Professional, new[] { 50000, 50 } },
            { LicenseType.Agency, new[] { 250000, 100 } },
        };

        /// <summary>
        /// Maps the server's status, or the reason of a refusal, to a response. no_serial and
        /// unknown_serial both give NoSerial; Ask turns any status not listed here into
        /// IssueWithLicenseKey.
        /// </summary>
        static readonly Dictionary<string, LicensingResponse> Answers = new Dictionary<string, LicensingResponse>
        {
            { "valid", LicensingResponse.Valid },
            { "trial", LicensingResponse.Trialware },
            { "activated", LicensingResponse.Activated },
            { "no_serial", LicensingResponse.NoSerial },
            { "unknown_serial", LicensingResponse.NoSerial },
            { "serial_disabled", LicensingResponse.SerialDisabled },
            { "trial_expired", LicensingResponse.TrialExpired },
            { "max_machines", LicensingResponse.MaxMachinesActivated },
        };

        private LicensingResponse _lastResponse;
        /// <summary>
        /// Set only by an online Check or an accepted activation, so useLastResult has no effect
        /// until the server has been asked once.
        /// </summary>
        private bool _checked;

        public LicensingHelper()
        {
            // Starts unlicensed with response None, so AllowUi is false and both limits are 0
            // before the first check.
            License = Unlicensed(LicenseRecord.Load(), LicensingResponse.None);
        }

        /// <summary>The licence the server last described (unlicensed until a check says otherwise).</summary>
        public License License { get; set; }

        /// <summary>A stable id for this machine, sent with every licence request.</summary>
        public string MachineId
        {
            get
            {
                // The machine name alone is the seed when /etc/machine-id is absent; renaming the
                // machine changes the id.
                string seed = Environment.MachineName;
                if (File.Exists("/etc/machine-id"))
                {
                    seed += "|" + File.ReadAllText("/etc/machine-id").Trim();
                }
                using (var sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                    // Only the first 16 of the 32 hash bytes are kept, giving 32 uppercase hex
                    // characters with the dashes removed.
                    return BitConverter.ToString(hash, 0, 16).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// Asks the licence server about the stored serial (or this machine's trial). With
        /// useLastResult, an earlier answer in this session is returned without asking again;
        /// without online nothing is asked and the licence is not valid.
        /// </summary>
        public License Check(bool online, bool useLastResult)
        {
            if (useLastResult && _checked)
            {
                return License;
            }

            var record = LicenseRecord.Load();
            if (!online)
            {
                // Offline, the result is unlicensed but _checked stays false, so a later call with
                // useLastResult still asks the server.
                License = Unlicensed(record, LicensingResponse.NoConnection);
                return License;
            }

            // The record may hold no serial; the server's answer then decides between a trial and
            // NoSerial.
            License = Ask("/check", record, new Dictionary<string, string>());
            _lastResponse = License.LicensingResponse;
            _checked = true;
            return License;
        }

        public bool AllowUi()
        {
            return License != null && License.IsValid;
        }

        /// <summary>Activates a serial for this person on this machine; the record is kept only when the server accepts it.</summary>
        public LicensingResponse ActivateSerial(string serialNumber, string firstName, string lastName, string email)
        {
            // The record is built fresh, not loaded, so a serial that is refused never overwrites
            // the stored one.
            var record = new LicenseRecord
            {
                SerialNumber = serialNumber.Trim(),
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                MachineId = MachineId,
            };
            License answer = Ask("/activate", record, new Dictionary<string, string>());
            _lastResponse = answer.LicensingResponse;
            // Only a valid answer replaces License and the record; after a refusal the earlier
            // licence stays in force, though _lastResponse and ResponseMessage report the refusal.
            if (answer.IsValid)
            {
                record.Save();
                License = answer;
                _checked = true;
            }
            return _lastResponse;
        }

        /// <summary>Asks for a trial; returns the server's JSON (Title, Message), or null when it cannot be reached.</summary>
        public string RegisterTrial(string firstName, string lastName, string email, bool subscribe)
        {
            var fields = new Dictionary<string, string>
            {
                { "firstName", firstName },
                { "lastName", lastName },
                { "email", email },
                { "subscribe", subscribe ? "1" : "0" },
                { "machineId", MachineId },
                { "version", Version() },
            };
            try
            {
                string text = VendorHttp.Post(Server + "/trial", fields);
                // The text is parsed only to check that it is JSON; the caller gets the raw text.
                // Non-JSON text also gives null.
                JObject.Parse(text);
                return text;
            }
            catch (Exception exc) when (exc is WebException || exc is JsonException)
            {
                return null;
            }
        }

        /// <summary>Releases this machine's activation and forgets the local record.</summary>
        public LicensingResponse Deactiviate()
        {
            var record = LicenseRecord.Load();
            License answer = Ask("/deactivate", record, new Dictionary<string, string>());
            _lastResponse = answer.LicensingResponse;
            // The record is deleted and License reset whatever the server answered, including
            // NoConnection.
            LicenseRecord.Delete();
            // A blank record has no name, so the licence shows the name Unlicensed.
            License = Unlicensed(new LicenseRecord(), _lastResponse);
            return _lastResponse;
        }

        public int MaximumUrls()
        {
            // Index 0 of a Limits entry is URLs per run; MaximumConnections uses index 1.
            return Limit(0);
        }

        public int MaximumConnections()
        {
            return Limit(1);
        }

        /// <summary>
        /// The run's settings: every choice of the user settings (each property DataCollectorSettings
        /// shares by name and type; lists are copied), within the licence's URL and connection limits.
        /// </summary>
        public DataCollectorSettings CreateSettings(UserSettings userSettings, int urlCount)
        {
            var settings = new DataCollectorSettings();
            foreach (PropertyInfo source in typeof(UserSettings).GetProperties())
            {
                PropertyInfo target = typeof(DataCollectorSettings).GetProperty(source.Name);
                // A property is skipped when DataCollectorSettings has no writable property of the
                // same name and the same type.
                if (target == null || !target.CanWrite || target.PropertyType != source.PropertyType)
                {
                    continue;
                }
                object value = source.GetValue(userSettings);
                if (value is IList list)
                {
                    // A list is replaced by a new object of the same type, built from its items,
                    // so the run cannot change the user's list.
                    value = Activator.CreateInstance(source.PropertyType, list);
                }
                target.SetValue(settings, value);
            }

            // For example, 20000 URLs under Standard gives 10000; an invalid licence gives 0.
            settings.MaximumUrls = Math.Min(urlCount, MaximumUrls());
            settings.MaximumConnections = MaximumConnections();
            // For example, 30 threads under Trial gives min(30, 5) = 5.
            settings.Threads = Math.Min(userSettings.Threads, settings.MaximumConnections);
            return settings;
        }

        /// <summary>The text for the last answer of the server.</summary>
        public string ResponseMessage()
        {
            return ResponseMessage(_lastResponse, License != null && License.IsTrial);
        }

        public string ResponseMessage(LicensingResponse response, bool isTrial)
        {
            // Picks the word used in the shared messages, for example "Your trial is valid." or
            // "Your license is valid."
            string what = isTrial ? "trial" : "license";
            switch (response)
            {
                case LicensingResponse.Valid:
                    return $"Your {what} is valid.";
                case LicensingResponse.Trialware:
                    return "Your trial is active. Enjoy AltaRio!";
                case LicensingResponse.Activated:
                    return "AltaRio is now activated on this machine. Thank you!";
                case LicensingResponse.NoConnection:
                    return "AltaRio could not reach the license server. Please check your internet connection and try again.";
                case LicensingResponse.LicenceServerTimeout:
                    return "The license server did not answer in time. Please check your internet connection and try again.";
                case LicensingResponse.SerialDisabled:
                    return $"Your {what} has been disabled. Please contact support.";
                case LicensingResponse.TrialExpired:
                    return "Your trial has expired. Please purchase a license to keep using AltaRio.";
                case LicensingResponse.MaxMachinesActivated:
                    return "Your license is already active on the maximum number of machines. Deactivate it on another machine first.";
                case LicensingResponse.IssueWithLicenseKey:
                    return "There is an issue with your license key. Please contact support.";
                case LicensingResponse.NoSerial:
                    // A trial session reads this as a machine with no trial, and a licensed one as
                    // a serial the server does not know.
                    return isTrial
                        ? "No trial is registered for this machine. Please register for a trial or enter a serial number."
                        : "The license server does not recognize your serial number. Please check it and activate again.";
                default:
                    // Covers None, which holds before any server answer.
                    return "Your license has not been checked yet.";
            }
        }

        int Limit(int index)
        {
            int[] limits;
            // Gives 0 when the licence is invalid or its type has no Limits entry, as with None.
            return AllowUi() && Limits.TryGetValue(License.LicenseType, out limits) ? limits[index] : 0;
        }

        /// <summary>Sends the record to the licence server and turns its answer into a License.</summary>
        License Ask(string path, LicenseRecord record, Dictionary<string, string> fields)
        {
            // These shared fields overwrite any entries of the same name the caller put in fields.
            fields["serial"] = record.SerialNumber;
            fields["firstName"] = record.FirstName;
            fields["lastName"] = record.LastName;
            fields["email"] = record.Email;
            // The id is computed again on each call, not taken from record.MachineId.
            fields["machineId"] = MachineId;
            fields["version"] = Version();

            JObject answer;
            try
            {
                answer = JObject.Parse(VendorHttp.Post(Server + path, fields));
            }
            catch (WebException exc)
            {
                // Only a timeout gets LicenceServerTimeout; every other transport failure counts
                // as NoConnection.
                return Unlicensed(record, exc.Status == WebExceptionStatus.Timeout
                    ? LicensingResponse.LicenceServerTimeout
                    : LicensingResponse.NoConnection);
            }
            catch (JsonException)
            {
                // A body that is not JSON is reported as a key problem.
                return Unlicensed(record, LicensingResponse.IssueWithLicenseKey);
            }

            // For a refusal the reason carries the meaning:
            // {"status":"refused","reason":"max_machines"} gives MaxMachinesActivated. A missing
            // status reads as null, becomes the empty string and gives IssueWithLicenseKey.
            string status = (string)answer["status"] == "refused" ? (string)answer["reason"] : (string)answer["status"];
            LicensingResponse response;
            if (!Answers.TryGetValue(status ?? string.Empty, out response))
            {
                response = LicensingResponse.IssueWithLicenseKey;
            }

            License license = Unlicensed(record, response);
            // Only these three answers make a licence valid; every other answer stays unlicensed.
            if (response == LicensingResponse.Valid || response == LicensingResponse.Trialware || response == LicensingResponse.Activated)
            {
                LicenseType type;
                license.IsValid = true;
                license.IsTrial = response == LicensingResponse.Trialware;
                // Parsing ignores case, so "professional" gives Professional. An unknown type
                // gives None, which leaves the licence valid but with both limits at 0.
                license.LicenseType = Enum.TryParse((string)answer["licenseType"], true, out type) ? type : LicenseType.None;
                license.Expires = (DateTime?)answer["expires"] ?? DateTime.MaxValue;
                // Without a name from the server, the name from the record, or Unlicensed, is
                // kept.
                license.Name = (string)answer["name"] ?? license.Name;
            }
            else
            {
                // An expired trial stays marked as a trial, so its messages speak of a trial.
                license.IsTrial = response == LicensingResponse.TrialExpired;
            }
            return license;
        }

        static License Unlicensed(LicenseRecord record, LicensingResponse response)
        {
            // IsValid stays false and LicenseType stays None; only Ask raises them for a valid
            // answer.
            return new License
            {
                LicensingResponse = response,
                SerialNumber = record.SerialNumber,
                Name = record.Name.Length > 0 ? record.Name : "Unlicensed",
            };
        }

        internal static string Version()
        {
            return typeof(License).Assembly.GetName().Version.ToString();
        }
    }
}
