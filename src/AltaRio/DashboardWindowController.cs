/*
 * Drives the main dashboard window. On load it checks the license, and only a valid license
 * enables the controls and menus and runs the one-time setup of the feature panels; otherwise the
 * registration sheet opens for trial registration or serial activation. The registration and
 * activation handlers check the form fields in a fixed order, show a modal alert for the first
 * failure, and only then call the licensing helper. Once the dashboard is running, the buttons
 * start, pause, resume, skip or cancel a data-collector run. The button handlers and the progress
 * callbacks share `_paused`, `_finished` and `_locker`, and they move UI changes onto the main
 * thread.
 */
namespace AltaRio {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;

    using AppKit;
    using CoreFoundation;
    using Foundation;

    using Newtonsoft.Json;

    using CaldeLix.Mac;

    using AltaRio;

    using AltaRio.Core;
    using AltaRio.Core.Google;
    using AltaRio.Core.Licensing;
    using AltaRio.Core.User;
    using AltaRio.Core.Utilities;

    [Register("DashboardWindowController")]
    public partial class DashboardWindowController : NSWindowController
    {
        /// <summary>
        /// Guards the read of `_finished` in UpdateCurrentProgress so a late progress callback sees
        /// a consistent value.
        /// </summary>
        private object _locker = new object();
        private NSApplication NSApp = NSApplication.SharedApplication;

        private bool _deactivating;
        private NSSavePanel _savePanel;
        private string _screamingFrogFile;

        /// <summary>
        /// Set the first time LoadAndEnable runs its setup; every later call only re-enables
        /// controls, so button handlers and panels are not wired a second time.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// When true, OpenFileButton opens the saved file instead of skipping, and
        /// UpdateCurrentProgress drops any further updates.
        /// </summary>
        private bool _finished;
        private DateTime _start;
        private UserSettings _userSettings;
        
        private UrlTableViewDataSource _data;

        private GaAccountsDataSource _accountsDataSource;
        private GaProfilesDataSource _propertyDataSource;
        private GaProfilesDataSource _profileDataSource;
        private SaSitesDataSource _sitesDataSource;

        private LicensingHelper licensingHelper;
        private DataCollector _dataCollector;
        private DataCollectorSettings _dataCollectorSettings;
        private IList<string> _urls;
        /// <summary>
        /// File that OpenFileButton hands to Process.Start once a run has finished.
        /// </summary>
        private string _savePath;

        private GoogleAnalyticsClient _gaClient;
        private GoogleWebmasterTools _gwtClient;

        /// <summary>
        /// Only PauseOrResume toggles this flag, and the flag picks which branch PauseOrResume
        /// takes.
        /// </summary>
        private bool _paused;
        
        private UrlWhiteListWindowController _urlWhitelistController;
        private UrlBlackListWindowController _urlBlacklistController;
        private bool _gaLoaded;
        private CountriesDataSource _countriesDataSource;

        private bool _saLoaded;

        private ProxyCheckerController _proxyCheckerController;

        public UserSettings UserSettings
        {
            get
            {
                return _userSettings;
            }
        }

        #region Constructors

        public DashboardWindowController(IntPtr handle) : base(handle) {
            Initialize();
        }

        [Export("initWithCoder:")]
        public DashboardWindowController(NSCoder coder) : base(coder) {
            Initialize();
        }

        /// <summary>
        /// Loads the "DashboardWindow" nib and keeps the licensing helper that the license check,
        /// serial activation and error reports below use.
        /// </summary>
        public DashboardWindowController(LicensingHelper licensingHelper) : base("DashboardWindow") {
            this.licensingHelper = licensingHelper;
            Initialize();
        }

        void Initialize() {
        }

        #endregion

        /// <summary>
        /// Exposes the nib's window as DashboardWindow; the cast throws InvalidCastException if the
        /// window is of another class.
        /// </summary>
        public new DashboardWindow Window {
            get { return (DashboardWindow)base.Window; }
        }

        /// <summary>
        /// Licensing starts only after the window has loaded, so the controls and the registration
        /// panel outlets already exist.
        /// </summary>
        public override void WindowDidLoad()
        {
            base.WindowDidLoad();
            DoLicensing();
        }

        public override bool AcceptsFirstResponder() {
            return true;
        }

        public override void AwakeFromNib() {
            this.Window.WeakDelegate = this;
            this.RegistrationPanel.Delegate = new KeyPanelDelegate();
            base.AwakeFromNib();
            this.BuyLicenseButton.Hidden = true;
            Version assemblyVersion = Assembly.GetAssembly(typeof(License)).GetName().Version;
            Window.Title = $"AltaRio v{assemblyVersion.Major}.{assemblyVersion.Minor} | Checking License";
            Window.Center();
            this.EnableOrDisableControls(false);
            this.EnableOrDisableMenuItems(false, false);
        }

        private void CheckForUpdates() {
            var updateChecker = new AutoUpdateService();
            // The callback may not run on the main thread, so the button change is marshalled
            // there; OpenUpdatePanel does its own marshalling.
            updateChecker.UpdateAvailable += (html, updateUrl, imformationUrl) => {
                InvokeOnMainThread(
                    () => {
                        if (this.BuyLicenseButton.IsHiddenOrHasHiddenAncestor) {
                            this.BuyLicenseButton.Hidden = false;
                        }
                    });
                this.OpenUpdatePanel(html, updateUrl, imformationUrl);
            };
            updateChecker.Check();
        }

        /// <summary>
        /// The form handlers must be wired before the check, because the check can open the
        /// registration sheet straight away.
        /// </summary>
        private void DoLicensing() {
            InitRegistrationForm();
            StartCheckLicenseIsValid();
        }

        private void InitRegistrationForm()
        {
            const string agree = "I Agree to AltaRio's <a href='https://vendor.example/privacy-policy/'>Privacy Policy</a> and <a href='https://vendor.example/eula/'>EULA</a>.";

            ActivateAgreeLabel.SetHtml(agree);
            RegistrationAgreeLabel.SetHtml(agree);

            // If the helper still allows the UI, the sheet is only dismissed; otherwise the
            // application closes and exits with code 1, so an unlicensed user cannot reach the
            // dashboard by closing the sheet.
            RegistrationCloseButton.Activated += (sender, e) => {
                if (licensingHelper.AllowUi()) {
                    this.CloseSheet();
                } else {
                    // Exit the application
                    AppDelegate.Close();
                    Environment.Exit(1);
                }
            };

            // Checks run in order: agreement box, first name, last name, email present, email
            // format, serial present, then serial length. The first failure shows an alert and
            // stops the handler.
            this.RegistrationActivateButton.Activated += (sender, e) => {
                if (!this.ActivateAgreeCheckbox.IsChecked()) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please agree to our Privacy Policy and EULA!").RunModal();
                    return;
                }
                string firstName = this.ActivationFirstNameTextField.StringValue;
                string lastName = this.ActivationLastNameTextField.StringValue;
                string email = this.ActivationEmailTextField.StringValue.ToLower();

                if (string.IsNullOrEmpty(firstName)) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter a first name!").RunModal();
                    return;
                }

                if (string.IsNullOrEmpty(lastName)) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter a last name!").RunModal();
                    return;
                }

                if (string.IsNullOrEmpty(email)) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter you email address!").RunModal();
                    return;
                }

                // Regex taken from http://thedailywtf.com/Articles/Validating_Email_Addresses.aspx
                Regex regexEmail = new Regex(@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z");

                if (!regexEmail.IsMatch(email)) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter a valid Email Address!").RunModal();
                    return;
                }

                if (string.IsNullOrEmpty(RegistrationSerialNumberTextField.StringValue)) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter a serial number!").RunModal();
                    return;
                }

                string serialNumber = RegistrationSerialNumberTextField.StringValue;

                // Both bounds are inclusive: a serial of 40 or 60 characters passes, while one of
                // 39 or 61 is rejected before any server call.
                if (serialNumber.Length < 40 || serialNumber.Length > 60) {
                    NSAlert.WithMessage("Activation Error", "ok", string.Empty, string.Empty, "Please enter a valid serial number!").RunModal();
                    return;
                }

                try {
                    var response = licensingHelper.ActivateSerial(serialNumber, firstName, lastName, email);
                    string title = null;
                    string message = null;

                    // Maps the response to an alert title. Only the machine-limit and no-serial
                    // cases get a built-in message; every other response takes its text from the
                    // helper's ResponseMessage just below.
                    switch (response) {
                        case LicensingResponse.Valid:
                        case LicensingResponse.Trialware:
                        case LicensingResponse.Activated:
                            title = "Activation Success";
                            break;
                        case LicensingResponse.MaxMachinesActivated:
                        case LicensingResponse.IssueWithLicenseKey:
                            title = "Activation Error";
                            message = "You have reached the maximum number of active machines for your license.\n\n" +
                                      "In order to use AltaRio on this machine, click 'OK' below, and you will be taken to a page in your browser where you can deactivate 1 or more of your machines.\n\n" +
                                      "Once you have deactivated at least one machine, you will be able to activate AltaRio on this machine, using your serial number.";
                            break;
                        case LicensingResponse.NoSerial:
                            title = "Activation Error";
                            message = "The serial number you have entered is invalid. Please check it and try again.";
                            break;
                        default:
                            title = "Activation Error";
                            break;
                    }

                    if (string.IsNullOrEmpty(message)) {
                        message = licensingHelper.ResponseMessage();
                    }

                    NSAlert.WithMessage(title, "ok", string.Empty, string.Empty, message).RunModal();

                    // The sheet closes only for the three success responses, and only after the
                    // user has dismissed the alert.
                    if (response == LicensingResponse.Valid ||
                        response == LicensingResponse.Trialware ||
                        response == LicensingResponse.Activated) {
                        CloseSheet();
                    }

                    // For the machine-limit responses, the deactivation page is passed to
                    // Process.Start after the alert so the user can free up a machine.
                    if (response == LicensingResponse.MaxMachinesActivated ||
                        response == LicensingResponse.IssueWithLicenseKey) {
                        using (Process helperProcess = new Process()) {
                            helperProcess.StartInfo.FileName = "https://deactivate.vendor.example";
                            helperProcess.Start();
                        }
                    }
                } catch (Exception exc) {
                    Dictionary<string, string> extraInfo = new Dictionary<string, string> { { "FirstName", firstName }, { "LastName", lastName }, { "Email", email }, { "Serial Number", serialNumber } };
                    ErrorReportingClient.SendError(exc, null, null, extraInfo);
                }
            };

            // Runs the same checks as activation, without the serial, then asks the server to
            // register a trial.
            this.RegistrationRegisterButton.Activated += (sender, e) => {
                if (!this.RegistrationAgreeCheckbox.IsChecked()) {
                    NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Please agree to our Privacy Policy and EULA!").RunModal();
                    return;
                }
                string firstName = this.RegistrationFirstNameTextField.StringValue;
                string lastName = this.RegistrationLastNameTextField.StringValue;
                string email = this.RegistrationEmailTextField.StringValue.ToLower();

                if (string.IsNullOrEmpty(firstName)) {
                    NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Please enter a first name!").RunModal();
                    return;
                }

                if (string.IsNullOrEmpty(lastName)) {
                    NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Please enter a last name!").RunModal();
                    return;
                }

                if (string.IsNullOrEmpty(email)) {
                    NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Please enter you email address!").RunModal();
                    return;
                }

                // Regex taken from http://thedailywtf.com/Articles/Validating_Email_Addresses.aspx
                Regex regexEmail = new Regex(@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z");

                if (!regexEmail.IsMatch(email)) {
                    NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Please enter a valid Email Address!").RunModal();
                    return;
                }

                // Copies the validated values into the activation form so the user only has to add
                // a serial there.
                this.ActivationFirstNameTextField.StringValue = firstName;
                this.ActivationLastNameTextField.StringValue = lastName;
                this.ActivationEmailTextField.StringValue = email;

                try {
                    // This uses a new LicensingHelper, not the controller's field.
                    var helper = new LicensingHelper();
                    string response = helper.RegisterTrial(firstName, lastName, email, false);

                    // A null reply is treated as a failure to reach the registration server.
                    if (response == null) {
                        NSAlert.WithMessage("Registration Error", "ok", string.Empty, string.Empty, "Registration Server Connection Error").RunModal();
                        return;
                    }

                    // The server's JSON reply is read dynamically, and its Title and Message
                    // become the alert's title and text.
                    dynamic responseObj = JsonConvert.DeserializeObject(response);
                    NSAlert.WithMessage(responseObj.Title.ToString(), "ok", string.Empty, string.Empty, responseObj.Message.ToString()).RunModal();
                } catch (Exception exc) {
                    Dictionary<string, string> extraInfo = new Dictionary<string, string> { { "FirstName", firstName }, { "LastName", lastName }, { "Email", email } };
                    ErrorReportingClient.SendError(exc, null, null, extraInfo);
                }
            };

            // Sends the pricing page to Process.Start.
            this.RegistrationPurchaseButton.Activated += (sender, e) => {
                using (Process helperProcess = new Process()) {
                    helperProcess.StartInfo.FileName = "https://vendor.example/pricing/";
                    helperProcess.Start();
                }
            };
        }

        /// <summary>
        /// Shows the sheet first and then checks again; if the license is still not valid,
        /// StartCheckLicenseIsValid calls back here.
        /// </summary>
        private void OpenRegistrationPanel() {
            this.OpenSheet(this.RegistrationPanel);
            this.StartCheckLicenseIsValid();
        }

        private void StartCheckLicenseIsValid()
        {
            License license = null;
            try {
                license = licensingHelper.Check(true, false);

                // These responses need no message at this point. Any other response warns the user
                // only when a serial number is stored, and the text comes from ResponseMessage for
                // that response and trial state.
                switch (license.LicensingResponse) {
                    case LicensingResponse.None:
                    case LicensingResponse.Valid:
                    case LicensingResponse.Trialware:
                    case LicensingResponse.Activated:
                    case LicensingResponse.NoConnection:
                    case LicensingResponse.SerialDisabled:
                    case LicensingResponse.TrialExpired:
                        break;
                    default:
                        if (!string.IsNullOrEmpty(license.SerialNumber)) {
                            bool handleIssue = false;
                            // A server timeout while the machine is offline shows a connection
                            // error, then closes the application and exits with code 1.
                            if (license.LicensingResponse == LicensingResponse.LicenceServerTimeout && !Utilities.IsOnline()) {
                                string message = licensingHelper.ResponseMessage(license.LicensingResponse, license.IsTrial);
                                this.WarningAlert("Connection Error", message);
                                AppDelegate.Close();
                                Environment.Exit(1);
                            }

                            if (!handleIssue) {
                                string message = licensingHelper.ResponseMessage(license.LicensingResponse, license.IsTrial);
                                this.WarningAlert("License Message", message);
                            }
                        }
                        break;
                }
            } catch (Exception exc) {
                // The full exception text is shown to the user and reported along with the machine
                // id.
                this.WarningAlert("Connection Error", exc.ToString());
                Dictionary<string, string> extraInfo = new Dictionary<string, string> { { "MachineId", licensingHelper.MachineId } };
                ErrorReportingClient.SendError(exc, null, null, extraInfo);
            }

            // Controls follow license validity, while menu items also depend on whether the
            // license is a trial.
            this.EnableOrDisableControls(license.IsValid);
            this.EnableOrDisableMenuItems(license.IsValid, license.IsTrial);

            // Usage metrics are updated after every check, whether it passed or not.
            UsageMetrics.Update(licensingHelper);

            // Continue trial/licence actions.
            if (license.IsValid) {
                // A valid license loads the dashboard, syncs the license controls and starts the
                // update check; an invalid one reopens the registration sheet.
                this.LoadAndEnable();
                this.ResyncLicenseControls();
                this.CheckForUpdates();
            } else {
                this.OpenRegistrationPanel();
            }
        }

        /// <summary>
        /// Controls are re-enabled on every call, but the handlers and panels below are set up only
        /// on the first call, guarded by `_loaded`.
        /// </summary>
        private void LoadAndEnable()
        {
            this.EnableOrDisableControls(true);

            if (_loaded) {
                return;
            }

            BuyLicenseButton.Activated += (sender, e) => {
                using (Process helperProcess = new Process()) {
                    helperProcess.StartInfo.FileName = "https://vendor.example/pricing/";
                    helperProcess.Start();
                }
            };



            this._loaded = true;
            // Settings must be loaded before PreviouslyInstalled is read below.
            this.LoadSettings();

            // On the first run, the getting-started page is opened once and the flag is saved, so
            // later launches skip it.
            if (!this.UserSettings.PreviouslyInstalled) {
                using (Process helperProcess = new Process()) {
                    helperProcess.StartInfo.FileName = "https://vendor.example/getting-started/";
                    helperProcess.Start();
                }

                this.UserSettings.PreviouslyInstalled = true;
                this.SaveUserSettings();
            }

            // Each Init method wires one area of the window; they run only once because of the
            // `_loaded` guard above.
            this.InitDataCollector();
            this.InitToolbar();
            this.InitSettingsControls();
            this.InitSettingsPanel();
            this.InitUpdatePanel();
            this.InitSubmitPanel();
            this.InitTableView();
            this.InitDuplicateContentCheck();
            this.InitGoogleAnalytics();
            this.InitGoogleSearchAnalytics();
            this.InitBacklinkChecker();
            this.InitSpeedWindow();
            this.InitSpeedPanel();
            this.InitImportXmlSitemapPanel();
            this.InitDisavowed();
            this.URLCountLabel.StringValue = "";
            this.InitSemRush();
            this.InitSerialNumberPanel();
        }

        private void CheckForUpdate()
        {
            
        }

        private void InitUpdatePanel() {
            // Sends the download page to Process.Start and then closes the current sheet.
            UpdateButton.Activated += (sender, e) => {
                using (Process helperProcess = new Process()) {
                    helperProcess.StartInfo.FileName = "https://vendor.example/update/mac-osx-download/";
                    helperProcess.Start();
                }

                this.CloseSheet();
            };
        }

        /// <summary>
        /// Runs a modal session by hand rather than RunModal, so the loop also ends when the update
        /// controller's Running turns false. Each pass runs the session once and makes one pass
        /// through the default run loop, inside its own autorelease pool, and the session is always
        /// ended afterwards.
        /// </summary>
        private void OpenUpdatePanel(string html, string updateUrl, string imformationUrl) {
            this.InvokeOnMainThread(() => {
                var updateInformationWindow = new VersionUpdateWindowController(html, updateUrl);
                updateInformationWindow.Window.Center();

                var session = NSApplication.SharedApplication.BeginModalSession(updateInformationWindow.Window);
                NSRunResponse modalResult = NSRunResponse.Continues;
                while (updateInformationWindow.Running && modalResult == NSRunResponse.Continues) {
                    using (new NSAutoreleasePool()) {
                        // RunModalSession returns a native integer, which is narrowed to int
                        // before being compared with NSRunResponse.Continues.
                        modalResult = (NSRunResponse)(int)NSApplication.SharedApplication.RunModalSession(session);
                        NSRunLoop.Current.LimitDateForMode(NSRunLoopMode.Default);
                    }
                }
                NSApplication.SharedApplication.EndModalSession(session);
                return;
            });
        }

        private void InitSpeedWindow()
        {
        }

        /// <summary>
        /// Each NSBox found among the content view's children triggers the recursive enable or
        /// disable of the whole content view. The table's context menu is removed when controls are
        /// disabled and added back when they are enabled.
        /// </summary>
        private void EnableOrDisableControls(bool enabled)
        {
            foreach (NSView box in this.Window.ContentView.Subviews) {
                if (box is NSBox) {
                    this.SetObjectEnabled(this.Window.ContentView, enabled);    
                }
            }

            if (!enabled) {
                this.RemoveTableViewContextMenu();
            } else {
                this.AddTableViewContextMenu();
            }
        }

        /// <summary>
        /// The recursion stops at the first NSControl on each branch, so that control's own
        /// subviews are not visited; any other view passes the state down to all of its subviews.
        /// </summary>
        private void SetObjectEnabled(NSView view, bool enabled) {
            if (view is NSControl) {
                (view as NSControl).Enabled = enabled;
            } else if (view != null) {
                foreach (NSView subview in view.Subviews) {
                    SetObjectEnabled(subview, enabled);
                }
            }
        }


        /// <summary>
        /// Follows the same pattern as EnableOrDisableControls, colouring buttons instead of
        /// enabling them.
        /// </summary>
        private void SetForegroundColor()
        {
            foreach (NSView box in this.Window.ContentView.Subviews) {
                if (box is NSBox) {
                    this.SetForegroundColor(this.Window.ContentView);
                }
            }
        }

        private void SetForegroundColor(NSView view)
        {
            if (view is NSButton) {
                // Buttons are given white at 0.9 alpha; recursion stops at each button in the same
                // way as in SetObjectEnabled.
                CheckBoxExtentions.SetColor(view as NSButton, NSColor.FromCalibratedWhite(1, 0.9f));
            } else if (view != null) {
                foreach (NSView subview in view.Subviews) {
                    this.SetForegroundColor(subview);
                }
            }
        }

        private void InitDataCollector()
        {
            // A run cannot start with an empty URL list; the user is told to add URLs through the
            // list's right-click menu.
            this.ProcessButton.Activated += (sender, e) => {
                if (_data.Urls.Count == 0) {
                    this.WarningAlert("No URLs!", "You need to add some URLs before you can start to profile. Right click on the URL List to add some.");
                    return;
                }

                this.Process();
            };

            this.PauseButton.Activated += (sender, e) => {
                this.PauseOrResume(false);
            };

            // The button has two roles. While it is titled "Cancel" it stops the run: a paused
            // collector is first resumed, Cancel is called, and the pause and open buttons are
            // hidden. Under any other title it ends the application's modal session and resets the
            // title to "Cancel".
            this.ProgressCancelButton.Activated += (sender, e) => {
                if (this.ProgressCancelButton.Title == "Cancel") {
                    this.PauseOrResume(true);
                    this._dataCollector.Cancel();
                    this.ProgressCancelButton.Enabled = false;
                    this.PauseButton.Hidden = true;
                    this.OpenFileButton.Hidden = true;
                } else {
                    this.NSApp.StopModal();
                    this.ProgressCancelButton.Title = "Cancel";
                }

            };

            // After a run finishes, this button opens the saved file. During a run it acts as
            // skip: both buttons are disabled, a paused collector is resumed, and the collector is
            // told to skip.
            this.OpenFileButton.Activated += (sender, e) => {
                if (this._finished) {
                    using (Process helperProcess = new Process()) {
                        helperProcess.StartInfo.FileName = System.IO.Path.Combine(this._savePath);

                        helperProcess.Start();
                    }
                } else {
                    this.OpenFileButton.Enabled = false;
                    this.PauseButton.Enabled = false;
                    this.PauseOrResume(true);
                    this._dataCollector.Skip();
                }
            };
        }

        /// <summary>
        /// With skipOrCancel true, the method acts only when the collector is paused, and then only
        /// to resume it; a plain button press toggles between pause and resume. Nothing happens if
        /// no collector exists.
        /// </summary>
        private void PauseOrResume(bool skipOrCancel)
        {
            if ((skipOrCancel && !this._paused) || this._dataCollector == null) return;

            this.InvokeOnMainThread(() => {
                string oldText = this.ProgressCurrentHeaderLabel.StringValue;
                this.PauseButton.Enabled = false;
                if (this._paused) {
                    // On resume the header goes from "Paused - Scanning" through "Resuming -
                    // Scanning" back to "Scanning", with Resume called in between, and the open
                    // and cancel buttons are enabled again.
                    string newText = oldText.Replace("Paused - ", string.Empty);
                    newText = "Resuming - " + newText;
                    this.ProgressCurrentHeaderLabel.StringValue = newText;
                    this._dataCollector.Resume();
                    string resumed = newText.Replace("Resuming - ", string.Empty);
                    this.ProgressCurrentHeaderLabel.StringValue = resumed;
                    this._paused = false;
                    this.PauseButton.Title = "Pause";
                    this.OpenFileButton.Enabled = true;
                    this.ProgressCancelButton.Enabled = true;
                } else {
                    // On pause the header goes from "Scanning" through "Pausing - Scanning" to
                    // "Paused - Scanning". The open and cancel buttons stay disabled while the
                    // collector is paused.
                    string newText = "Pausing - " + oldText;
                    this.ProgressCurrentHeaderLabel.StringValue = newText;
                    this._dataCollector.Pause();
                    string paused = newText.Replace("Pausing - ", string.Empty);
                    this.ProgressCurrentHeaderLabel.StringValue = "Paused - " + paused;
                    this._paused = true;
                    this.PauseButton.Title = "Resume";
                    this.OpenFileButton.Enabled = false;
                    this.ProgressCancelButton.Enabled = false;
                }
                // The pause button is disabled at the start of either change and enabled again
                // only once the state, title and label have been updated.
                this.PauseButton.Enabled = true;
            });
        }

        private void UpdateCurrentProgress(string message, decimal completed)
        {
            // Updates that arrive after the run has finished are dropped; the flag is read under
            // the lock, and the UI change is then queued on the main thread.
            lock (this._locker) {
                if (this._finished) {
                    return;
                }
            }
            this.InvokeOnMainThread(() => {
                // Each progress update enables the open and pause buttons again. The decimal
                // progress value is converted to double for the progress indicator.
                this.OpenFileButton.Enabled = true;
                this.PauseButton.Enabled = true;
                this.ProgressOverallProgessIndicator.DoubleValue = (double)completed;
                this.ProgressCurrentHeaderLabel.StringValue = message;
            });
        }
    }
}
