/*
 * Shows a window where the user enters API credentials for several metrics services, loads them
 * from a UserSettings object into the controls and writes them back when Done is pressed.
 * AwakeFromNib drives setup: it fills help labels and fields, wires the buttons, then starts a
 * background thread that quietly fetches remaining credits for each service. The
 * Get...SubscriptionInfo methods serve two callers. From a test button on the main thread (test
 * true) they report through alerts. From that background thread (test false) they only update
 * labels. The MyAddr connect button fetches two keys on a worker thread under a progress sheet,
 * and a shared TextFieldDelegate pushes username and password edits into the settings as they are
 * typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppKit;
using Foundation;
using AltaRio.Core.ThirdPartyMetrics;
using AltaRio.Core.ThirdPartyMetrics.MajesticSeo;
using AltaRio.Core.User;

namespace CaldeLix.Mac
{
    [Register("AccountsController")]
    public partial class AccountsController : NSWindowController
    {
        /// <summary>
        /// The settings object every control is loaded from and saved to; only the UserSettings
        /// constructor sets it, so a controller made from a handle or coder keeps null here and
        /// AwakeFromNib closes the window at once.
        /// </summary>
        private UserSettings _userSettings;

        /// <summary>
        /// Shared by both MyAddr text fields and held in a field so the controller keeps a
        /// reference to it while it is attached as their delegate.
        /// </summary>
        private TextFieldDelegate _myAddrTextFieldDelegate;
        /// <summary>
        /// Built in LoadSettings with a handler that copies both Copyscape fields into the settings
        /// whenever its Changed fires.
        /// </summary>
        private TextFieldDelegate _copscapeTextFieldDelegate;

        /// <summary>
        /// Set to true on the main thread when a MyAddr key lookup finishes, whether it succeeded
        /// or failed.
        /// </summary>
        private bool _myAddrSynced;

        public AccountsController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public AccountsController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        /// <summary>
        /// Loads the window from the nib named Accounts and is the only constructor that supplies
        /// settings.
        /// </summary>
        public AccountsController(UserSettings userSettings) : base("Accounts")
        {
            _userSettings = userSettings;

            Initialize();
        }

        void Initialize()
        {
        }

        /// <summary>
        /// Casts the base window to the Accounts window type; the cast throws if the nib's window
        /// is of another type.
        /// </summary>
        public new Accounts Window => (Accounts) base.Window;

        /// <summary>
        /// Selects the tab whose identifier equals the given string; null or empty leaves the
        /// current tab selected.
        /// </summary>
        public void SetTab(string identifier)
        {
            if (String.IsNullOrEmpty(identifier))
                return;

            AccountsTabView.Select(NSObject.FromObject(identifier));
        }

        /// <summary>
        /// Runs once the nib's outlets are connected, so the controls used below are available here
        /// and not in the constructors.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            NSMenu menu = Window.Menu;

            // With no settings there is nothing to load or save, so the window is closed and the
            // application's modal loop is stopped before any control is touched.
            if (_userSettings == null)
            {
                Close();

                NSApplication.SharedApplication.StopModal();

                return;
            }

            Window.Center();

            InitMajesticView();

            InitDescriptions();

            // Done is the path that saves the text fields and checkboxes; closing the window
            // another way calls no save here, though TestMoz saves the whole settings object,
            // including any values already written into it.
            DoneButton.Activated += (sender, e) =>
            {
                SaveUserSettings();

                Close();

                NSApplication.SharedApplication.StopModal();
            };

            InitMyAddr();

            // LoadSettings runs before the background thread starts, so the thread reads the
            // loaded credentials rather than empty fields.
            LoadSettings();

            MajesticTestButton.Activated += (sender, e) =>
            {
                GetMajesticSubscriptionInfo(true);
            };

            AhrefsTestButton.Activated += (sender, e) =>
            {
                GetAhrefsSubscriptionInfo(true);
            };

            CopyscapeTestButton.Activated += (sender, e) =>
            {
                GetCopyscapeSubscriptionInfo(true);
            };

            MozTestButton.Activated += (sender, e) =>
            {
                TestMoz();
            };

            UClassifyTestButton.Activated += (sender, e) =>
            {
                TestUClassify();
            };

            // The initial credit lookups run off the main thread with test left false, so they
            // show no alerts and only fill the credits labels; each method reads fields and writes
            // labels through InvokeOnMainThread.
            new Thread(() =>
            {
                GetSubscriptionInfo();
            }).Start();
        }

        /// <summary>
        /// Copies each text field and checkbox into the settings and saves them; a checkbox counts
        /// as true only in the On state. The MyAddr username, password and keys are not read here
        /// because the delegate and the connect button already write them into the settings.
        /// </summary>
        private void SaveUserSettings()
        {
            _userSettings.SafeBrowsingApi = SafeBrowsingApiKeyTextbox.StringValue;
            _userSettings.MozscapeAccessId = MozAccessIdTextField.StringValue;
            _userSettings.MozscapeSecretKey = MozSecretKeyTextField.StringValue;
            _userSettings.MajesticSEOAccessToken = MajesticAccessTokenTextField.StringValue;
            _userSettings.GoogleApiKey = GoogleApiKeyTextField.StringValue;
            _userSettings.CopyscapeApiKey = CopyscapeApiKeyTextField.StringValue;
            _userSettings.CopyscapeUsername = CopyscapeUsernameTextField.StringValue;
            _userSettings.AhrefsToken = AhrefsAccessTokenTextField.StringValue;
            _userSettings.UClassifyReadApiKey = UClassifyApiKeyTextField.StringValue;
            _userSettings.SEMRushApiKey = SemRushApiToken.StringValue;

            _userSettings.UClassifyAge = UClassifyAgeCheckBox.State == NSCellStateValue.On;
            _userSettings.UClassifyLanguage = UClassifyLanugageCheckBox.State == NSCellStateValue.On;
            _userSettings.UClassifyMood = UClassifyMoodCheckBox.State == NSCellStateValue.On;
            _userSettings.UClassifySentiment = UClassifySentimentCheckBox.State == NSCellStateValue.On;
            _userSettings.UClassifyTonality = UClassifyTonalityCheckBox.State == NSCellStateValue.On;
            _userSettings.UClassifyTopics = UClassifyTopicsCheckBox.State == NSCellStateValue.On;

            UserSettings.Save(_userSettings);
        }

        /// <summary>
        /// Fills the controls from the settings, showing a null string as an empty field, and sets
        /// each UClassify checkbox through CheckBoxExtentions.Checked.
        /// </summary>
        private void LoadSettings()
        {
            SafeBrowsingApiKeyTextbox.StringValue = _userSettings.SafeBrowsingApi ?? string.Empty;
            AhrefsAccessTokenTextField.StringValue = _userSettings.AhrefsToken ?? string.Empty;
            GoogleApiKeyTextField.StringValue = _userSettings.GoogleApiKey ?? string.Empty;
            MozAccessIdTextField.StringValue = _userSettings.MozscapeAccessId ?? string.Empty;
            MozSecretKeyTextField.StringValue = _userSettings.MozscapeSecretKey ?? string.Empty;
            MajesticAccessTokenTextField.StringValue = _userSettings.MajesticSEOAccessToken ?? string.Empty;
            CopyscapeApiKeyTextField.StringValue = _userSettings.CopyscapeApiKey ?? string.Empty;
            CopyscapeUsernameTextField.StringValue = _userSettings.CopyscapeUsername ?? string.Empty;
            UClassifyApiKeyTextField.StringValue = _userSettings.UClassifyReadApiKey ?? string.Empty;

            CheckBoxExtentions.Checked(UClassifyAgeCheckBox, _userSettings.UClassifyAge);
            CheckBoxExtentions.Checked(UClassifyLanugageCheckBox, _userSettings.UClassifyLanguage);
            CheckBoxExtentions.Checked(UClassifyMoodCheckBox, _userSettings.UClassifyMood);
            CheckBoxExtentions.Checked(UClassifySentimentCheckBox, _userSettings.UClassifySentiment);
            CheckBoxExtentions.Checked(UClassifyTonalityCheckBox, _userSettings.UClassifyTonality);
            CheckBoxExtentions.Checked(UClassifyTopicsCheckBox, _userSettings.UClassifyTopics);
            SemRushApiToken.StringValue = _userSettings.SEMRushApiKey ?? string.Empty;

            // The SemRush credits label starts empty; SemRushSubscriptionInfo also only clears it.
            SemRushCredits.StringValue = string.Empty;

            _copscapeTextFieldDelegate = new TextFieldDelegate();
            _copscapeTextFieldDelegate.HasChanged += () =>
            {
                _userSettings.CopyscapeApiKey = CopyscapeApiKeyTextField.StringValue;
                _userSettings.CopyscapeUsername = CopyscapeUsernameTextField.StringValue;
            };
        }

        /// <summary>
        /// Fills the MyAddr fields and sets the connect button's state before attaching the
        /// delegate, so the button is right before the user types anything.
        /// </summary>
        private void InitMyAddr()
        {
            MyAddrUsernameTexField.StringValue = _userSettings.MyAddrUsername ?? string.Empty;
            MyAddrPasswordTexField.StringValue = _userSettings.MyAddrPassword ?? string.Empty;

            EnableMyAddrButton();

            _myAddrTextFieldDelegate = new TextFieldDelegate();
            // Every edit in either field writes both values into the settings, then re-checks
            // whether connect may be pressed.
            _myAddrTextFieldDelegate.HasChanged += () =>
            {
                _userSettings.MyAddrUsername = MyAddrUsernameTexField.StringValue;
                _userSettings.MyAddrPassword = MyAddrPasswordTexField.StringValue;

                EnableMyAddrButton();
            };

            MyAddrUsernameTexField.Delegate = _myAddrTextFieldDelegate;
            MyAddrPasswordTexField.Delegate = _myAddrTextFieldDelegate;

            MyAddrConnectButton.Activated += (sender, e) =>
            {
                // The sheet and the progress indicator are shown on the main thread, the keys are
                // looked up on a background thread so the window keeps responding, and the
                // cleanup runs back on the main thread once the lookup ends.
                InvokeOnMainThread(() =>
                {
                    MainProgressIndicator.UsesThreadedAnimation = true;
                    MainProgressIndicator.ControlTint = NSControlTint.Blue;
                    MainProgressIndicator.StartAnimation(this);
                    MainProgressIndicator.Hidden = false;

                    ProgressLabel.StringValue = "Please waiting...connecting to MY-Addr.com to retrieve your API keys.";

                    NSApplication.SharedApplication.BeginSheet(ProgressPanel, Window);

                    // Both values are read here on the main thread and captured, so the worker
                    // thread never reads the controls.
                    string username = MyAddrUsernameTexField.StringValue, password = MyAddrPasswordTexField.StringValue;
                    new Thread(() =>
                    {
                        MyAddrClientResponse response = null;

                        // Any exception from the lookup is caught and leaves response null, which
                        // the main-thread block below handles the same as a failed response.
                        try
                        {
                            response = MyAddrClient.GetKeys(username, password);
                        }
                        catch (Exception)
                        {
                        }

                        InvokeOnMainThread(() =>
                        {
                            _myAddrSynced = true;

                            // On a null or failed response both keys are set to empty strings
                            // rather than left as they were, so a failed attempt clears keys
                            // stored by an earlier successful one.
                            if (response == null || response.Failed)
                            {
                                _userSettings.AlexaKey = string.Empty;
                                _userSettings.WhoisKey = string.Empty;
                            }
                            else
                            {
                                _userSettings.AlexaKey = response.AlexaKey;
                                _userSettings.WhoisKey = response.WhoisKey;
                            }

                            // EndSheet ends the sheet session but leaves the panel on screen, so
                            // OrderOut is what hides it.
                            NSApplication.SharedApplication.EndSheet(ProgressPanel);

                            ProgressPanel.OrderOut(this);

                            ProgressLabel.StringValue = "";

                            MainProgressIndicator.StopAnimation(this);
                            MainProgressIndicator.Hidden = true;

                            // Rebuilds the description so its status line reflects the keys just
                            // stored.
                            LoadMyAddrDescriptionTextField();
                        });
                    }).Start();

                    return;
                });
            };

        }

        /// <summary>
        /// Connect is enabled only when both stored values are non-empty; for example, username "a"
        /// with an empty password leaves it disabled. It reads the settings, not the fields, so it
        /// relies on the delegate having copied the text first.
        /// </summary>
        void EnableMyAddrButton()
        {
            MyAddrConnectButton.Enabled = !String.IsNullOrEmpty(_userSettings.MyAddrUsername) && !String.IsNullOrEmpty(_userSettings.MyAddrPassword);
        }

        private void InitMajesticView()
        {
        }

        /// <summary>
        /// Fills the help labels with HTML through SetHtml and ends with the MyAddr description,
        /// whose status line depends on the current keys.
        /// </summary>
        private void InitDescriptions()
        {
            MozDescriptionTextField.SetHtml("As part of your AltaRio subscription, you have 500 free requests for Mozscape data every single day." + "<br><br>" + "To get more, you will need sign up for a <a href='https://moz.com/community/join'>free moz.com account here</a>.");
            MozAccessLink.SetHtml("<a href='http://moz.com/products/api/keys'>Get your API credentials</a>");
            GooglePageSpeedDescriptionTextField.SetHtml("<strong>Google PageSpeed</strong> - To retrieve Google PageSpeed data you need to add your public API key for server applications - <a href='http://support.vendor.example/knowledge_base/topics/google-pagespeed-api/?utm_campaign=settings&utm_medium=app&utm_source=gpagespeed'>full step by step guide</a>.");
            SafeBrowsingDescriptionLabel.SetHtml("<strong>Google Safe Browsing</strong> - To check against Google's blacklist of phishing and malware sites, you need to add a Safe Browsing API key - <a href='http://support.vendor.example/knowledge_base/topics/google-safe-browsing-api/?utm_campaign=settings&utm_medium=app&utm_source=gsafebrowsing'>full step by step guide</a>.");
            MajesticDescriptionTextField.SetHtml("As part of your AltaRio subscription, you have 500 free requests for Majestic data every single day." + "<br><br>" + "For unrestricted access and lightning quick speeds, sign up for a <a href='http://www.majesticseo.com'>paid account</a>." + "<br><br>" + "Paid users will need to generate an Open Apps access token and enter it into the box below - <a href='http://support.vendor.example/knowledge_base/topics/majestic-api/?utm_campaign=settings&utm_medium=app&utm_source=majestic'>full step by step guide</a>.");
            MajesticTokenLink.SetHtml("<a href='http://www.majesticseo.com/apps/YOUR_MAJESTIC_APP_ID'>Get your own access token here</a>");
            AhrefsDescriptionTextField.SetHtml("Ahrefs API is available to all paid subscribers, to retrieve all available link metrics. You cannot simply use your API key, you need to <a href='http://ahrefs.com/oauth2/authorize.php?response_type=token&client_id=YOUR_AHREFS_CLIENT_ID&scope=api&state=YOUR_AHREFS_STATE&redirect_uri=http%3A%2F%2Fahrefs.vendor.example%2F'>generate an OpenApp access token</a> and enter this in the box below - <a href='http://support.vendor.example/knowledge_base/topics/ahrefs-api/?utm_campaign=settings&utm_medium=app&utm_source=ahrefs'>full step by step guide</a>.");
            UClassifyDescription1.SetHtml("To use uClassify's content analysis data, sign up for their free API (up to 500 requests a day) and <a href='https://www.uclassify.com/account/register'>enter your Read API key</a> below - <a href='http://support.vendor.example/knowledge_base/topics/uclassify-api/?utm_campaign=settings&utm_medium=app&utm_source=uclassify'>full step by step guide</a>.");
            UClassifyDescription2.SetHtml("Select the Public Classifiers you would like to retrieve for each URL. Each classifier is counted as a separate request from your daily quota.");
            CopyScapeDescriptionTextField.SetHtml("To use Copyscape data you will need to have a premium subscription, and enter your API credentials below - <a href='http://support.vendor.example/knowledge_base/topics/copyscape-api/?utm_campaign=settings&utm_medium=app&utm_source=copyscape'>full step by step guide</a>.");
            SemRushDescription.SetHtml("To get SEMrush domain data you will need a paid subscription plan or API plan. Enter your API key below and select the database to query - <a href='http://support.vendor.example/knowledge_base/topics/semrush-api/?utm_campaign=settings&utm_medium=app&utm_source=semrush'>full step by step guide</a>.<br><br><a href='http://www.semrush.com/prices/?ref=YOUR_REFERRAL_ID'>Don't have a SEMrush account? You can sign up for an account here.</a>");

            LoadMyAddrDescriptionTextField();
        }

        private void LoadMyAddrDescriptionTextField()
        {
            string keysMessage;

            // AreMyAddrKeysValid on the settings chooses between the green valid line and the red
            // not-synced line, which is appended after the fixed paragraph.
            if (_userSettings.AreMyAddrKeysValid())
                keysMessage = "<p><strong style='color:#009900;'>API Keys are valid</strong></p>";
            else
                keysMessage = "<p><strong style='color:rgba(255, 0, 0);'>API Keys are not currently synced</strong></p>";

            MyAddrDescriptionTextField.SetHtml("<p>The My-Addr API is used to retrieve Alexa and Whois data. You will need to sign up for API access and add some credits - <a href='http://support.vendor.example/knowledge_base/topics/my-addr-api/?utm_campaign=settings&utm_medium=app&utm_source=myaddr'>full step by step guide</a>." + keysMessage);
        }

        /// <summary>
        /// Runs on the main thread from the Moz test button, using the current field values rather
        /// than the saved ones.
        /// </summary>
        private void TestMoz()
        {
            try
            {
                string errorMessage;

                var result = new MozApi.Client(MozAccessIdTextField.StringValue, MozSecretKeyTextField.StringValue).IsPaidAccount(out errorMessage);

                // Only an error message containing the authentication-failed text stops here; any
                // other error message falls through and the rate is still set from result.
                if (!string.IsNullOrEmpty(errorMessage) && errorMessage.IndexOf("Your authentication failed") > -1)
                {
                    WarningAlert("Oops, there was an error!", errorMessage);

                    return;
                }

                // A paid account sets MozRate to 3 and any other result sets it to 1; the whole
                // settings object is then saved at once, without waiting for Done.
                if (result)
                    _userSettings.MozRate = 3;
                else
                    _userSettings.MozRate = 1;

                UserSettings.Save(_userSettings);

                WarningAlert("Success", "Moz connected successfully!");
            }
            catch(Exception ex)
            {
                WarningAlert("Oops, there was an error!", ex.Message);
            }
        }

        /// <summary>
        /// Checks the key in the field against a fixed URL and reports the outcome in an alert;
        /// nothing is stored.
        /// </summary>
        private void TestUClassify()
        {
            try
            {
                string errorMessage;

                var result = UClassifyClient.Test(UClassifyApiKeyTextField.StringValue, "http://www.uclassify.com/", out errorMessage);

                if (result)
                    WarningAlert("Success", "UClassify connected successfully!");
                else
                    WarningAlert("Oops, there was an error!", errorMessage);
            }
            catch (Exception ex)
            {
                WarningAlert("Oops, there was an error!", ex.Message);
            }
        }

        /// <summary>
        /// Runs on the background thread; the calls run one after another and each of the first
        /// three catches its own exceptions, so a failing service does not stop the later ones.
        /// </summary>
        private void GetSubscriptionInfo()
        {
            GetMajesticSubscriptionInfo();
            GetAhrefsSubscriptionInfo();
            GetCopyscapeSubscriptionInfo();
            SemRushSubscriptionInfo();
        }

        /// <summary>
        /// With test true it is called from the button on the main thread and reports every outcome
        /// in an alert; with test false it only updates the credits label. For example, an empty
        /// token with test false returns silently and the label keeps its text.
        /// </summary>
        private void GetAhrefsSubscriptionInfo(bool test = false)
        {
            string token;

            try
            {
                token = string.Empty;

                // InvokeOnMainThread waits for the block to finish, so token holds the field's
                // value before the check below, whichever thread runs this method.
                AhrefsAccessTokenTextField.InvokeOnMainThread(() =>
                {
                    token = (AhrefsAccessTokenTextField.StringValue ?? string.Empty);
                });

                if (String.IsNullOrEmpty(token))
                {
                    if (test)
                        WarningAlert("Oops, there was an error!", "Please add your Access Token.");

                    return;
                }

                var client = new AhrefsClient(token);

                string errorMessage;
                // The token is first checked against a fixed domain; the credits request is sent
                // only when that check passes.
                var result = client.Test("ahrefs.com", out errorMessage);

                if (result)
                {
                    var subResult = client.SubscriptionInfo(out errorMessage);

                    AhrefsCredits.InvokeOnMainThread(() =>
                    {
                        AhrefsCredits.StringValue = String.Format("Credits Remaining: {0}", subResult);
                    });

                    if (test)
                        WarningAlert("Success", "Ahrefs connected successfully!");
                }
                else if (test)
                    WarningAlert("Oops, there was an error!", errorMessage);
            }
            catch
            {
                if (test)
                    WarningAlert("Oops, there was an error!", "Please check your access token is correct.");
            }
        }

        private void GetMajesticSubscriptionInfo(bool test = false)
        {
            string token;

            try
            {
                token = string.Empty;

                MajesticAccessTokenTextField.InvokeOnMainThread(() =>
                {
                    token = (MajesticAccessTokenTextField.StringValue ?? string.Empty);
                });

                if (String.IsNullOrEmpty(token))
                {
                    if (test)
                        WarningAlert("Oops, there was an error!", "Please add your Access Token.");

                    return;
                }

                // The service object takes a fixed application key and endpoint; the user's token
                // is sent with the request itself as the OpenApp token.
                var api = new APIService("YOUR_MAJESTIC_API_KEY",
"http://enterprise.majesticseo.com/api_command");

                var options = new Dictionary<string, string>();

                options.Add("datasource", "fresh");

                var response = api.ExecuteOpenAppRequest(
                    "GetSubscriptionInfo",
                    options,
                    token);

                // On success the TotalIndexItemInfoResUnits parameter is shown as the remaining
                // credits; otherwise the response's error message is shown, and only when test is
                // true.
                if (response.IsOK())
                {
                    var result = response.GetParamForName("TotalIndexItemInfoResUnits");

                    MajesticsCredits.InvokeOnMainThread(() =>
                    {
                        MajesticsCredits.StringValue = String.Format("Credits Remaining: {0}", result);
                    });

                    if (test)
                        WarningAlert("Success", "Majestic connected successfully!");
                }
                else
                {
                    var errorMessage = response.GetErrorMessage();

                    if (test)
                        WarningAlert("Oops, there was an error!", errorMessage);
                }
            }
            catch
            {
                if (test)
                    WarningAlert("Oops, there was an error!", "Please check your access token is correct.");
            }
        }

        private void GetCopyscapeSubscriptionInfo(bool test = false)
        {
            string username;
            string apiKey;

            try
            {
                username = string.Empty;
                apiKey = string.Empty;

                // The return statements inside these blocks leave only the block, not this method,
                // so the combined check below is what stops the request; with test true each
                // missing value raises its own alert.
                CopyscapeUsernameTextField.InvokeOnMainThread(() =>
                {
                    username = CopyscapeUsernameTextField.StringValue;

                    if (String.IsNullOrEmpty(username))
                    {
                        if (test)
                            WarningAlert("Oops, there was an error!", "Please add your username.");

                        return;
                    }
                });
                CopyscapeApiKeyTextField.InvokeOnMainThread(() =>
                {
                    apiKey = CopyscapeApiKeyTextField.StringValue;

                    if (String.IsNullOrEmpty(apiKey))
                    {
                        if (test)
                            WarningAlert("Oops, there was an error!", "Please add your API key.");

                        return;
                    }
                });

                if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(apiKey))
                    return;

                // Surrounding whitespace is trimmed from both values before the client is built;
                // the emptiness checks above run on the untrimmed text.
                var client = new CopyscapeClient(username.Trim(), apiKey.Trim());

                string errorMessage;

                var result = client.SubscriptionInfo(out errorMessage);

                // An empty error message is taken as success, whatever result holds.
                if (String.IsNullOrEmpty(errorMessage))
                {
                    CopyscapeCredits.InvokeOnMainThread(() =>
                    {
                        CopyscapeCredits.StringValue = String.Format("Credits Remaining: {0}", result);
                    });

                    if (test)
                        WarningAlert("Success!", "Copyscape connected successfully!");
                }
                else
                {
                    if (test)
                        WarningAlert("Oops, there was an error! ", errorMessage);
                }
            }
            catch
            {
                if (test)
                    WarningAlert("Oops, there was an error connecting.", "Please check your username and API key are correct.");
            }
        }

        /// <summary>
        /// Makes no request; it only clears the SemRush credits label on the main thread, whatever
        /// test is.
        /// </summary>
        private void SemRushSubscriptionInfo(bool test = false)
        {
            SemRushApiToken.InvokeOnMainThread(() =>
            {
                SemRushCredits.StringValue = string.Empty;
            });
        }

        /// <summary>
        /// Shows a warning alert with a single OK button on the main thread; because
        /// InvokeOnMainThread waits, a caller on another thread stays blocked until the alert is
        /// dismissed. The alert is disposed once RunModal returns.
        /// </summary>
        private void WarningAlert(string message, string information)
        {
            InvokeOnMainThread(() =>
            {
                using (var alert = new NSAlert
                {
                    Icon = NSImage.ImageNamed(NSImageName.Computer),
                    MessageText = message,
                    InformativeText = information
                })
                {
                    alert.AddButton("OK");
                    alert.AlertStyle = NSAlertStyle.Warning;

                    alert.RunModal();
                }
            });
        }

        /// <summary>
        /// Lets an NSTextField report each text change through the HasChanged action.
        /// </summary>
        class TextFieldDelegate : NSTextFieldDelegate
        {
            public Action HasChanged;

            /// <summary>
            /// AppKit calls this after each edit in a field using this delegate; HasChanged must be
            /// set before the delegate is attached, because a null action would throw here.
            /// </summary>
            public override void Changed(NSNotification notification)
            {
                HasChanged();
            }
        }
    }
}
